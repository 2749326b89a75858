/*
 * Wraps one food item for a detail page and titles the page with its name, or null without an
 * item.
 */
using ValsaNo.Models;

namespace ValsaNo.ViewModels
{
    public class FoodDetailViewModel : BaseViewModel
    {
        public FoodItem FoodItem { get; set; }

        public FoodDetailViewModel(FoodItem food = null)

        {
            FoodItem = food;
            Title = FoodItem?.foodName;
        }
    }
}

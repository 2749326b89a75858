/*
 * Shows one food item's details bound to a FoodDetailViewModel, either supplied by the caller or
 * built around an empty FoodItem, and hides the nutrition grid when there is nothing to show.
 */
using ValsaNo.ViewModels;
using ValsaNo.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Food
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FoodDetailPage : ZENVARIXContentPage
    {
        FoodDetailViewModel viewModel;

        public FoodDetailPage(FoodDetailViewModel viewModel)
        {
            InitializeComponent();

            BindingContext = this.viewModel = viewModel;

            var nutrition = viewModel.FoodItem?.nutrition;
            // Hidden only when nutrition is missing or calories, fat and carbs are all blank; any
            // one filled total keeps the grid visible.
            if (nutrition == null || (string.IsNullOrWhiteSpace(nutrition.caloriesTotal) && string.IsNullOrWhiteSpace(nutrition.fatTotal) && string.IsNullOrWhiteSpace(nutrition.carbsTotal)))
            {
                gridNutritionInformation.IsVisible = false;
            }
        }

        public FoodDetailPage()
        {
            InitializeComponent();

            // The parameterless path skips the nutrition check, so the grid keeps its XAML
            // visibility.
            var item = new FoodItem();

            viewModel = new FoodDetailViewModel(item);
            BindingContext = viewModel;
        }
    }
}

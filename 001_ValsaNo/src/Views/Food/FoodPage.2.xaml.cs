using ValsaNo.BusinessLogic;
using ValsaNo.Helpers;
using ValsaNo.Helpers.Controls;
using ValsaNo.Models;
using ValsaNo.Services.WOBAPI;
using ValsaNo.Services.WOBAPI.Food;
using ValsaNo.TimerPage;
using ValsaNo.ViewModels;
using Xamarin.Essentials;



namespace ValsaNo.Views.Food
{
    public partial class FoodPage : ZENVARIXLocationContentPage<FoodViewModel, FoodItem, FoodItem>
    {
        

        

    }
}

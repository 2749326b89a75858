using System;
using ValsaNo.ViewModels;
using ValsaNo.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Food
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FoodPage : ZENVARIXLocationContentPage<FoodViewModel, FoodItem, FoodItem>
    {
        void OnTapGestureRecognizerTapped()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (Navigation.NavigationStack.Count > 1)
                {
                    await Navigation.PopAsync();
                }
            });
        }
		
		private void OnViewModelSucceeded()
        {
            if (viewModel.listEmpty)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    noResultsPane.ScrollToAsync(0, 0, false);
                });
            }
        }
    }
}

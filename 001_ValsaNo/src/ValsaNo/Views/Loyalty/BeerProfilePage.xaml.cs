using ValsaNo.Helpers;
using ValsaNo.Models;
using ValsaNo.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Loyalty
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BeerProfilePage : ZENVARIXLoyaltyContentPage<BeerProfileViewModel>
    {
        protected async override void OnBindingContextChanged()
        {
        }

        protected async override void OnAppearing()
        {
        }
    }
}

using FFImageLoading.Svg.Forms;
using Syncfusion.SfGauge.XForms;
using ValsaNo.Models;
using ValsaNo.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Loyalty
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BeerCoupleProfilePage : ZENVARIXLoyaltyContentPage<BeerCoupleProfileViewModel>
    {
    }
}

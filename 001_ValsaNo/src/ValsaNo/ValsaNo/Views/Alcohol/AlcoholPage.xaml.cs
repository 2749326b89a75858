using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValsaNo.Models;
using ValsaNo.ViewModels;
using Xamarin.Essentials;
using Syncfusion.ListView.XForms;
using Xamarin.Forms.GoogleMaps;

namespace ValsaNo.Views.Alcohol
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlcoholPage : ZENVARIXLocationContentPage<AlcoholViewModel, AlcoholItem, AlcoholItem>
    {
    }
}

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using ValsaNo.Converters;
using FFImageLoading.Forms;
using ValsaNo.ViewModels;
using ValsaNo.Models;

namespace ValsaNo.Views.Alcohol
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlcoholPage : ZENVARIXLocationContentPage<AlcoholViewModel, AlcoholItem, AlcoholItem>
    {
    }
}

using Syncfusion.SfGauge.XForms;
using ValsaNo.ViewModels.Loyalty;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Loyalty
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BadgeDetailPage : ZENVARIXContentPage
    {
        public BadgeDetailPage()
        {
            InitializeComponent();

            Title = Translate("Badge Details");
            Shell.SetTabBarIsVisible(this, false);
        }
    }
}

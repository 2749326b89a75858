#if DEBUG
#endif
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValsaNo.Models;
using ValsaNo.ViewModels;
using ValsaNo.PageBases;

using ValsaNo.Framework.Converters;

using FFImageLoading.Forms;
using ValsaNo.Views.Beers;
using Syncfusion.SfGauge.XForms;
using ValsaNo.Views.Food;
using ValsaNo.Views.Shared;
using ValsaNo.Views.Shared.Modals;

namespace ValsaNo.Views.Loyalty
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BadgeDetailPage : ZENVARIXContentPage
    {
        private void __InitComponentRuntime()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::ValsaNo.Views.Loyalty.BadgeDetailPage));

            this.badgeProgress = Xamarin.Forms.NameScopeExtensions.FindByName<global::Syncfusion.SfGauge.XForms.SfCircularGauge>((global::Xamarin.Forms.Element)this, "badgeProgress");
        }

    }
}

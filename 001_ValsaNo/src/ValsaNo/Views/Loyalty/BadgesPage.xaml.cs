/*
 * Lists the member's loyalty badges from a BadgesViewModel and opens a badge's detail page when
 * one is tapped.
 */
using ValsaNo.Models;
using ValsaNo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Loyalty
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BadgesPage : ZENVARIXContentPage
    {
        public BadgesPage()
        {
            InitializeComponent();
            BindingContext = new BadgesViewModel();
        }

        void listViewBadges_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps on anything but a LoyaltyBadge are ignored; the tapped badge also becomes the
            // highlighted list item.
            if (e.Item is LoyaltyBadge badge)
            {
                PresentPage(new BadgeDetailPage(new BadgeDetailViewModel(badge)), false, new HighlightableElementModel() { listItem = badge });
            }
        }
    }
}

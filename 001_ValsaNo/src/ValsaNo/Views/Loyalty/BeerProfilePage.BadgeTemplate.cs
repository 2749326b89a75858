/*
 * Builds the row template for the badges list and forwards several page actions to other handlers.
 * Each badge row is a cached image bound to badgeImageUrl, with a tap recognizer wired to
 * viewAllBadges_Tapped. Scroll reset and leaderboard viewing run on the main thread and pass
 * panLeaderboard a synthetic canceled pan.
 */
using System.Linq;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValsaNo.Converters;
using ValsaNo.Models;
using ValsaNo.ViewModels;

namespace ValsaNo.Views.Loyalty
{
    public partial class BeerProfilePage : ZENVARIXLoyaltyContentPage<BeerProfileViewModel>
    {
        private void LoadDataTemplate()
        {
            //
            // Badges Data Template
            //
            listViewBadges.ItemTemplate = new DataTemplate(() =>
            {
                var cell = new ViewCell();
                var image = new FFImageLoading.Forms.CachedImage
                {
                    LoadingPlaceholder = "blankBadge.png",
                    ErrorPlaceholder = "blankBadge.png",
                    HeightRequest = (double)Application.Current.Resources["IconM"],
                    WidthRequest = (double)Application.Current.Resources["IconM"],
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                //Use Binding to specify ImagePath to fill the data inside the image controls from ViewModel
                image.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "badgeImageUrl");

                var tap = new TapGestureRecognizer();
                // Every badge goes to the same handler, whichever badge is tapped.
                tap.Tapped += viewAllBadges_Tapped;
                image.GestureRecognizers.Add(tap);

                cell.View = image;
                return cell;
            });
        }

        private void styleSelected(ValsaNo.Models.BeerMetadata.StyleString style)
        {
            listViewStyles_onItemSelected(style);
        }

        private void challengeSelected(ValsaNo.Models.LoyaltyChallenge challenge)
        {
            viewChallenge_Tapped(challenge);
        }

        private void resetProfileScroll()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The scroll is not awaited, so the pan reset below may run before scrolling ends.
                profileScrollArea.ScrollToAsync(0.0f, 0.0f, false);
                // Null sender and zero offset.
                panLeaderboard(null, new PanUpdatedEventArgs(GestureStatus.Canceled, 0));
            });
        }

        void viewAllLeaderboards_Tapped()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                panLeaderboard(null, new PanUpdatedEventArgs(GestureStatus.Canceled, 0));
            });
        }
    }
}

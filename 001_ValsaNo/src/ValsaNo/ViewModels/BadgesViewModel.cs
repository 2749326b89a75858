/*
 * Builds the badge list by loading the member's loyalty profile and the badge catalogue, attaching
 * each badge's member record, and showing the badges sorted by title. Hidden badges are left out
 * until their current level is above zero. A second view model shows one badge and, when that
 * badge has a list type, starts loading the items that count toward it as soon as it is
 * constructed. Those items are fetched once and kept in items. Failures are reported through
 * popups on the main thread, and unexpected ones are also sent to crash tracking with the location
 * and the card number. An enum and an error property describe the detail view's load state.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using ValsaNo.Models;
using ValsaNo.Services;
using Xamarin.Forms;

namespace ValsaNo.ViewModels
{
    public class BadgesViewModel : BaseCollectionViewModel<LoyaltyBadge, LoyaltyBadge>
    {
        public BadgesViewModel()
        {
            this.Title = "Badges";
            // Passes false as bool?, so the first load does not force a refresh; the base command
            // ignores the call if a load is already running after initialization.
            LoadCollectionCommand.Execute(false);

        }

        protected async override Task<IEnumerable<LoyaltyBadge>> ExecuteLoadCollectionCommand(bool forceRefresh = false)
        {
            //Get Profile

            LoyaltyProfile profile = await loyaltyService.GetProfileAsync(false);
            //Get badges
            IEnumerable<LoyaltyBadge> badges = await loyaltyMetadataService.GetBadgesAsync(false);
            List<LoyaltyBadge> activeBadges = new List<LoyaltyBadge>();

            //Iterate through badges and asssociate badges.
            foreach (var loyaltyBadge in badges)
            {
                // Every catalogue badge is kept, earned or not. SingleOrDefault yields null when
                // the profile has no badges list or no record for this badge, and throws if two
                // records share the badgeId. setMemberData receives that record or null.
                LoyaltyMemberBadge memberBadge = profile.badges?.SingleOrDefault(l => l.badgeId.Equals(loyaltyBadge.badgeId));
                loyaltyBadge.setMemberData(memberBadge);
                activeBadges.Add(loyaltyBadge);
            }

            // The base class stores this result and calls filterCollection, which ends in
            // buildDisplayList below.
            return activeBadges.AsEnumerable<LoyaltyBadge>();
        }

        protected override void buildDisplayList(IEnumerable<LoyaltyBadge> badges)
        {
            if (badges != null)
            {
                // For a hidden badge the test reduces to currentLevel > 0: a hidden badge at level
                // 0 is dropped, a hidden one at level 2 is kept, and every visible badge is kept.
                List<LoyaltyBadge> badgeList = badges.Where(b => !b.hidden || (b.hidden && b.currentLevel > 0)).OrderBy(b => b.badgeTitle).ToList();

                // A null input leaves the current display collection in place.
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.displayCollection = new System.Collections.ObjectModel.ObservableCollection<LoyaltyBadge>(badgeList);
                    this.OnPropertyChanged(nameof(this.displayCollection));
                });

            }
        }
    }

    /// <summary>
    /// What the badge detail shows after loading its contributing items
    /// </summary>
    public enum BadgeProfileWidgetState
    {
        Loaded,
        NoNetwork,
        Error
    }

    /// <summary>
    /// Class to display a badge with progress and badge item details.
    /// </summary>
    public class BadgeDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Loyalty badge to display with memeber data.
        /// </summary>
        public LoyaltyBadge badge { get; set; }
        /// <summary>
        /// Badge items to display
        /// </summary>
        public dynamic items { get; set; }

        /// <summary>
        /// Starts as Loaded, so a detail view that never loads items reports no error.
        /// </summary>
        private BadgeProfileWidgetState state = BadgeProfileWidgetState.Loaded;
        private ApiResponseException error;

        /// <summary>
        /// Load state of the contributing items
        /// </summary>
        public BadgeProfileWidgetState widgetState
        {
            get { return state; }
            set { SetProperty(ref state, value); }
        }

        /// <summary>
        /// The server's answer when the contributing items could not be loaded
        /// </summary>
        internal ApiResponseException errorModel
        {
            get { return error; }
            // A non-null error switches widgetState to Error and clearing it switches back to
            // Loaded, each through SetProperty so bindings are notified.
            set { SetProperty(ref error, value); widgetState = value == null ? BadgeProfileWidgetState.Loaded : BadgeProfileWidgetState.Error; }
        }

        public BadgeDetailViewModel(LoyaltyBadge badge = null)
        {
            this.badge = badge;
            this.Title = badge?.badgeTitle;
            // Only badges with a non-blank listType preload; a null badge has a null listType and
            // skips the load.
            if (!string.IsNullOrWhiteSpace(badge?.listType))
            {
                preloadItems();
            }
        }

        /// <summary>
        /// async void lets the constructor start the load without awaiting it; the result is kept
        /// in items.
        /// </summary>
        public async void preloadItems()
        {
            await getBadgeItems();
        }

        /// <summary>
        /// Method to ge tthe items that complete a particualar loyalty badge.
        /// </summary>
        /// <returns></returns>
        public async Task<dynamic> getBadgeItems()
        {
            // Once items is non-null, later calls return it without a request. A failed load
            // leaves items null, so the next call tries again.
            if (items == null)
            {
                try
                {
                    items = await loyaltyService.GetBadgeItemsAsync(badge.badgeId);
                }
                catch (WebException)
                {
                    // A popup appears only when the app reports no connection; otherwise the
                    // WebException ends the load silently.
                    if (!App.currentNetworkState)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await DisplayPopup("Unable to load contributing badge items, please check your internet connection.");
                        });
                    }

                }
                catch (ApiResponseException e)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // Shows the server's userMessage when it is non-blank, otherwise a generic
                        // message.
                        await DisplayPopup(string.IsNullOrWhiteSpace(e.ErrorResponse.userMessage) ? "Unable to load contributing badge items at this time, please try again later." : e.ErrorResponse.userMessage);
                    });

                }
                catch (ApiServiceException ex)
                {
                    // The card number is null when there is no current user or token.
                    Crashes.TrackError(ex, new Dictionary<string, string>
                        {
                                { "ErrorLocation", "ValsaNo.ViewModels.BadgesViewModel.getBadgeItems() -> Error Loading Badge Items" },
                                {"CardNumber", UserAuthority.Current?.Token?.cardNumber }
                        });
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayPopup("Unable to load contributing badge items at this time due to an unexpected network error, please try again later.");
                    });
                }
                catch (Exception e)
                {
                    // Catches anything the earlier handlers did not, tagged the same way, with a
                    // generic popup.
                    Crashes.TrackError(e, new Dictionary<string, string>
                        {
                                { "ErrorLocation", "ValsaNo.ViewModels.BadgesViewModel.getBadgeItems() -> Error Loading Badge Items" },
                                {"CardNumber", UserAuthority.Current?.Token?.cardNumber }
                        });
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayPopup("An unexpected error occured while trying to load contributing badge items, please try again later.");
                    });
                }
            }
            // Returns the cached items, or null after a failed load.
            return items;
        }

    }
}

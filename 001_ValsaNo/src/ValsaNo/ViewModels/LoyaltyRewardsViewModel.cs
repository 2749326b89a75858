/*
 * Loads the signed-in member's loyalty profile and rewards from the loyalty service and exposes
 * them as bindable properties for the rewards page. Refreshes start from RefreshListCommand or a
 * login message and all go through listViewRewards_refresh, which fetches the profile, rebuilds
 * the grouped rewards list and rebuilds the profile only on first load or when the card changes.
 * IsBusy keeps refreshes from overlapping, and IsInitialized records whether the profile has been
 * shown since the last logout. Messages from the store service keep the location-specific reward
 * limits text current. Failures are reported to AppCenter Crashes and shown in popups, some of
 * which send the user back to Home.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using ValsaNo.Services;
using ValsaNo.Views;
using ValsaNo;
using ValsaNo.Models;
using System.Net;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace ValsaNo.ViewModels
{
	public class LoyaltyRewardsViewModel : BaseViewModel
	{
        /// <summary>
        /// Placeholder values shown until a profile loads; BuildProfile falls back to the same
        /// strings when the profile is null.
        /// </summary>
        private string fullName = "Rewards Member";
        private string cardNumber = "00000 0000 00000";
        private int tokens = 0;
        private int beers = 0;

        /// <summary>
        /// Set by the page; BuildProfile dereferences it on the first load, so it must be assigned
        /// before a refresh completes.
        /// </summary>
        public StackLayout MainLayout { get; set; }
        /// <summary>
        /// Replaced as a whole rather than edited in place, so the view is told through
        /// OnPropertyChanged("rewards").
        /// </summary>
        public ObservableCollection<GroupedLoyaltyRewards> rewards { get; set; }

        public Command RefreshListCommand { get; private set; }

        public string FullName
        {
            get => fullName; set
            {
                SetProperty(ref fullName, value);
            }
        }
        public string CardNumber
        {
            get => cardNumber; set
            {
                SetProperty(ref cardNumber, value);
            }
        }

        public int Tokens
        {
            get => tokens; set
            {
                SetProperty(ref tokens, value);
            }
        }
        public int Beers
        {
            get => beers;
            set
            {
                SetProperty(ref beers, value);
            }
        }
        /// <summary>
        /// Legal text of the current store, or null when no store is selected.
        /// </summary>
        private string rewardsLimits;
        public string RewardsLimits
        {
            get => rewardsLimits; set
            {
                SetProperty(ref rewardsLimits, value);
            }
        }

        public LoyaltyRewardsViewModel()
		{
			Title = "ZENVARIX Rewards";

            // The command parameter is an untyped object: a null parameter forces a network
            // refresh, and anything else must be a bool or the cast throws.
            RefreshListCommand = new Command(async forceUpdate => {
                if (forceUpdate == null)
                    await listViewRewards_refresh(true);
                else 
                await listViewRewards_refresh((bool)forceUpdate); } );

            rewards = new ObservableCollection<GroupedLoyaltyRewards>();

            // A login starts a cached (non-forced) load, skipped if a refresh is already running.
            MessagingCenter.Subscribe<UserAuthority>(this, "LoyaltyUserLoggedIn", async (sender) => {
                if (IsBusy == false)
                {
                    await listViewRewards_refresh(false);
                }
            });

            // Clearing IsInitialized makes the next refresh rebuild the profile and fade the page
            // in again, even if the card number matches.
            MessagingCenter.Subscribe<UserAuthority>(this, "LoyaltyUserLoggedOut", (sender) => {
                IsInitialized = false;
            });

            //Keep the Location limitations up to date using evnet driven store location data
            MessagingCenter.Subscribe<StoreService, Store>(this, "LocationChanged", (sender, store) => {

                // A null store means no location is selected, so the limits text is cleared.
                if (store != null)
                {
                    RewardsLimits = store.legalText;
                }
                else
                {
                    RewardsLimits = null;
                }
            });

            //Load initial rewards settings if location is set, otherwise await a load after location is selected
            if (App.currentStoreId != -1)
                RewardsLimits = App.currentStoreLegalText;
        }

        /// <summary>
        /// Copies the profile into the bindable properties, using the placeholder defaults when the
        /// profile is null. On the first call after construction or logout, it hides MainLayout and
        /// fades it to full opacity over 200 ms.
        /// </summary>
        void BuildProfile(LoyaltyProfile p)
        {
            FullName = p?.fullName ?? "Rewards Member";
            CardNumber = p?.cardFormatted ?? "00000 0000 00000";
            Tokens = p?.tokens ?? 0;

            //Only fade the page in when this function is called for the first time when the api integration is completed
            if (IsInitialized == false)
            {
                MainLayout.Opacity = 0;
                IsInitialized = true;
                MainLayout.FadeTo(1, 200, Easing.CubicIn);
            }
        }

        /// <summary>
        /// Builds "Upcoming Rewards" before "Available Rewards" and leaves out empty groups. A null
        /// loyaltyRewards gives an empty list, because the null-conditional comparison is false. A
        /// null group list inside it throws and goes to the catch.
        /// </summary>
        void BuildRewardsList(LoyaltyRewards loyaltyRewards)
        {
            
            var rewardsList = new List<GroupedLoyaltyRewards>();

            try
            {
                if (loyaltyRewards?.upcoming.Count > 0)
                {
                    // Upcoming rewards are flagged so the item template can show them differently
                    // from available ones.
                    loyaltyRewards.upcoming.ForEach(r => r.isUpcoming = true);
                    rewardsList.Add(new GroupedLoyaltyRewards(loyaltyRewards.upcoming) { category = "Upcoming Rewards" });
                }
                if (loyaltyRewards?.available.Count > 0)
                {
                    rewardsList.Add(new GroupedLoyaltyRewards(loyaltyRewards.available) { category = "Available Rewards" });
                }


                // The collection is swapped on the UI thread because this method is called from
                // the async refresh.
                Device.BeginInvokeOnMainThread(() => {
                    rewards = new ObservableCollection<GroupedLoyaltyRewards>(rewardsList);
                    OnPropertyChanged("rewards");
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> {
                    {"ErrorLocation", "ValsaNo.ViewModels.LoyaltyRewardsViewModel.BuildRewardsList()"},
                    {"CardNumber", UserAuthority.Current?.Token?.cardNumber },
                });

                Device.BeginInvokeOnMainThread(async () => {
                    await DisplayPopup("Unable to Update your loyalty rewards list at this time, please try again later", " OK ");
                });
            }
        }

        /// <summary>
        /// The offline popup does not stop the refresh; it continues and any WebException is
        /// handled below.
        /// </summary>
        async Task listViewRewards_refresh(bool forceUpdate = true)
        {
            if (forceUpdate && !App.currentNetworkState)
            {
                Device.BeginInvokeOnMainThread(async () => {
                    await DisplayPopup("An internet connection is required to refresh the rewards status.");
                });
            }
            //Try to prevent overlapping calls
            if (IsBusy && IsInitialized) return;

            IsBusy = true;

            try
            {
                //Grab and update the user profile info both in the database and our ui bindings
                var profile = await loyaltyService.GetProfileAsync(forceUpdate);

                BuildRewardsList(await loyaltyService.GetRewardsAsync(forceUpdate));

                // The profile is rebuilt only on first load or when the card changes. For example,
                // if a cached profile still shows card "11111 1111 11111" but the service returns
                // "22222 2222 22222", the display is rebuilt.
                if (IsInitialized == false || CardNumber != profile?.cardFormatted)
                {
                    BuildProfile(profile);

                    if (App.currentNetworkState)
                    {
                        //Don't queue up a preload of the transactions that gets cut off when we switch screens
                        try { loyaltyService.PreloadTransactionsAsync(); }
                        catch (ApiResponseException ex)
                        {
                            Crashes.TrackError(ex, new Dictionary<string, string> {
                                { "ErrorLocation", "ValsaNo.ViewModels.LoyaltyRewardsViewModel.listViewRewards_refresh()" },
                                { "CardNumber", UserAuthority.Current?.Token?.cardNumber}
                            });
                        }
                        catch (Exception ex)
                        {
                            //Give up preloading the transactions, it should preload when the view is opened later if it fails now
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                // A WebException while online is ignored; while offline the popup's callback sends
                // the user to Home.
                if (!App.currentNetworkState)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayPopup("An internet connection is required to load in your rewards.", () =>
                        {
                            Device.BeginInvokeOnMainThread(async () => await ((MainPage)Application.Current.MainPage).NavigateFromMenu(MenuItemType.Home));
                        });
                    });
                }
            }
            catch (ApiResponseException ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The server-supplied userMessage is shown as it is, without tracking the
                    // error.
                    await DisplayPopup(ex.ErrorResponse.userMessage);
                });
            }
            catch (ApiServiceException ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { "ErrorLocation", "ValsaNo.ViewModels.LoyaltyRewardsViewModel.listViewRewards_refresh() -> Error Loading Rewards data" }, { "CardNumber", UserAuthority.Current?.Token?.cardNumber } });
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayPopup("Unable to load your rewards at this time due to an unexpected network error, please try again later.", () => {
                        // Goes Home only when the shown card differs from the logged-in token's
                        // card, for example when the page still shows the placeholder because no
                        // profile ever loaded.
                        if (cardNumber != UserAuthority.Current?.Token?.cardFormatted)
                            Device.BeginInvokeOnMainThread(async () => await ((MainPage)Application.Current.MainPage).NavigateFromMenu(MenuItemType.Home));
                    });
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { "ErrorLocation", "ValsaNo.ViewModels.LoyaltyRewardsViewModel.listViewRewards_refresh() -> Error Loading Rewards data" }, { "CardNumber", UserAuthority.Current?.Token?.cardNumber } });
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayPopup("An unexpected error occured while trying to load your rewards, please try again later.", () =>
                    {
                        if (cardNumber != UserAuthority.Current?.Token?.cardFormatted)
                            Device.BeginInvokeOnMainThread(async () => await ((MainPage)Application.Current.MainPage).NavigateFromMenu(MenuItemType.Home));
                    });
                });
            }
            finally { IsBusy = false; }
        }

        
    }
    /// <summary>
    /// One list section: the rewards plus the category heading the grouped list view binds to.
    /// </summary>
    public class GroupedLoyaltyRewards : ObservableCollection<LoyaltyReward>
    {

        public GroupedLoyaltyRewards(IEnumerable<LoyaltyReward> collection) : base(collection)
        {
        }

        public GroupedLoyaltyRewards() : base()
        {
        }

        public string category { get; set; }
    }
}

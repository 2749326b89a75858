/*
 * Loads a signed-in member's loyalty profile and turns it into bindable text, counters and lists
 * for a beer profile screen: recent badges, challenges, recent beers, favourite styles and store
 * leaderboards. refreshProfileData fetches the profile, and setProfile fills the summary fields
 * and then runs the four list builders at the same time. Each builder raises its own refreshing
 * flag and replaces its empty-list text with an error message when its service call fails. UI
 * collections are mostly changed through Device.BeginInvokeOnMainThread. MessagingCenter login,
 * logout and location messages trigger a reload, force the next load to fade the layout in again,
 * or rebuild only the leaderboards.
 */
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ValsaNo.Models;
using ValsaNo.Views;
using Xamarin.Forms;

namespace ValsaNo.ViewModels
{
	public class BeerProfileViewModel : BaseViewModel
	{
        /// <summary>
        /// Zero-based index of the leaderboard page the user is viewing. BuildLeaderboardLists
        /// reads it to mark the matching page indicator, and resets it to 0 when it points past the
        /// rebuilt pages.
        /// </summary>
        public int currentLeaderboard = 0;

        /// <summary>
        /// Per-section busy flags. Each builder sets its flag before its service call and clears it
        /// when the section's data has been applied or has failed.
        /// </summary>
        private bool beersRefreshing = false;
        private bool badgesRefreshing = false;
        private bool challengesRefreshing = false;
        private bool leaderboardsRefreshing = false;
        private bool stylesRefreshing = false;

        /// <summary>
        /// Defaults shown before any profile has loaded; setProfile overwrites them.
        /// </summary>
        private string fullName = "Rewards Member";
        private string homeStore = string.Empty;
        private string anniversary = "";
        private string beers = "0";
        private string visitedStores = "0";
        private string challenges = "0";
        private string badges = "0";
        private string activeLeaderboard = "Leaderboards";

        /// <summary>
        /// Text shown when a section's list is empty. The builders swap in an "Unable to load"
        /// wording when a fetch throws, and restore these defaults on success.
        /// </summary>
        private string noBadges = "No badges earned yet";
        private string noChallenges = "No challenges found";
        private string noBeers = "No recent beers found";
        private string noStyles = "No styles ordered";

        /// <summary>
        /// The last profile passed to setProfile, kept so the LocationChanged handler can rebuild
        /// leaderboards without fetching the profile again.
        /// </summary>
        protected LoyaltyProfile profile;
        /// <summary>
        /// Card number of the loaded profile. The error popups compare it with the current token's
        /// card number to decide whether to leave this page.
        /// </summary>
        private string cardNumber;

        public Command<bool> RefreshDataCommand { get; private set; }
        public Command ForceRefreshDataCommand { get; private set; }
        public Command ViewStyleCommand { get; set; }
        public Command ViewChallengeCommand { get; set; }
        public Command ResetLeaderboardsCommand { get; set; }

        /// <summary>
        /// Root layout of the page. setProfile fades it in the first time data loads after
        /// initialization.
        /// </summary>
        public StackLayout MainLayout { get; set; }

        public ObservableCollection<LoyaltyBadge> badgeCollection { get; set; }
        public ObservableCollection<LoyaltyChallenge> challengeCollection { get; set; }
        public ObservableCollection<LoyaltyHistoryBeer> beerCollection { get; set; }

        public ObservableCollection<Models.BeerMetadata.StyleString> styleCollection { get; set; }
        public ObservableCollection<LoyaltyLeaderboard> leaderboardCollection { get; set; }
        /// <summary>
        /// One entry per leaderboard page, in the same order as leaderboardCollection, with
        /// IsSelected marking the page at currentLeaderboard.
        /// </summary>
        public ObservableCollection<LeaderboardPageIndicator> pageIndicators { get; set; }

        #region "Profile Properties"
        /// <summary>
        /// Profile summary values bound by the page. Each setter passes through the base
        /// SetProperty with its backing field.
        /// </summary>
        public string FullName
        {
            get { return fullName; }
            set { SetProperty(ref fullName, value); }
        }

        public string HomeStore
        {
            get { return homeStore; }
            set { SetProperty(ref homeStore, value); }
        }

        public string MemberSince
        {
            get { return anniversary; }
            set { SetProperty(ref anniversary, value); }
        }

        public string Beers
        {
            get { return beers; }
            set { SetProperty(ref beers, value); }
        }

        public string VisitedStores
        {
            get { return visitedStores; }
            set { SetProperty(ref visitedStores, value); }
        }

        public string Challenges
        {
            get { return challenges; }
            set { SetProperty(ref challenges, value); }
        }

        public string Badges
        {
            get { return badges; }
            set { SetProperty(ref badges, value); }
        }

        public string ActiveLeaderboard
        {
            get { return activeLeaderboard; }
            set { SetProperty(ref activeLeaderboard, value); }
        }
        #endregion

        #region "Section Refresh Properties"
        public bool BeersRefreshing
        {
            get
            {
                return beersRefreshing;
            }
            set
            {
                SetProperty(ref beersRefreshing, value);
            }
        }

        public bool BadgesRefreshing
        {
            get
            {
                return badgesRefreshing;
            }
            set
            {
                SetProperty(ref badgesRefreshing, value);
            }
        }

        public bool ChallengesRefreshing
        {
            get
            {
                return challengesRefreshing;
            }
            set
            {
                SetProperty(ref challengesRefreshing, value);
            }
        }

        public bool LeaderboardsRefreshing
        {
            get
            {
                return leaderboardsRefreshing;
            }
            set
            {
                SetProperty(ref leaderboardsRefreshing, value);
            }
        }

        public bool StylesRefreshing
        {
            get
            {
                return stylesRefreshing;
            }
            set
            {
                SetProperty(ref stylesRefreshing, value);
            }
        }
        #endregion

        #region "Empty Content Text Properties"
        public string NoBadges
        {
            get { return noBadges;  }
            set { SetProperty(ref noBadges, value); }
        }
        public string NoChallenges
        {
            get { return noChallenges; }
            set { SetProperty(ref noChallenges, value); }
        }
        public string NoBeers
        {
            get { return noBeers; }
            set { SetProperty(ref noBeers, value); }
        }
        public string NoStyles
        {
            get { return noStyles; }
            set { SetProperty(ref noStyles, value); }
        }
        #endregion

        /// <summary>
        /// Names of the member's visited stores sorted alphabetically, or null when the profile has
        /// no visited-store list.
        /// </summary>
        public IEnumerable<string> visitedStoreList;

        /// <summary>
        /// The layout is kept for the first-load fade. The commands and list collections are
        /// created here so bindings have non-null targets before any data arrives.
        /// </summary>
        public BeerProfileViewModel(StackLayout layout)
        {
            Title = "Beer Profile";

            // The bool argument decides whether services may answer from cache (false) or must
            // fetch again (true).
            RefreshDataCommand = new Command<bool>(async (forceUpdate) =>
            {
                await refreshProfileData(forceUpdate);
            });

            // Always forces a fresh fetch, whatever parameter the binding passes.
            ForceRefreshDataCommand = new Command(async (forceUpdate) =>
            {
                await refreshProfileData(true);
            });

            badgeCollection = new ObservableCollection<LoyaltyBadge>();
            challengeCollection = new ObservableCollection<LoyaltyChallenge>();
            beerCollection = new ObservableCollection<LoyaltyHistoryBeer>();
            styleCollection = new ObservableCollection<Models.BeerMetadata.StyleString>();

            MainLayout = layout;

            // A new login reloads the profile without forcing, so cached service data may be
            // reused.
            MessagingCenter.Subscribe<UserAuthority>(this, "LoyaltyUserLoggedIn", (UserAuthority sender) =>
            {
                RefreshDataCommand?.Execute(false);
            });

            // Clearing IsInitialized makes the next successful load fade the layout in again, and
            // lets a busy check pass while no profile is shown.
            MessagingCenter.Subscribe<UserAuthority>(this, "LoyaltyUserLoggedOut", (UserAuthority sender) =>
            {
                IsInitialized = false;
            });

            // A store change only affects which current-store leaderboard is shown, so only the
            // leaderboards are rebuilt, using the cached profile.
            MessagingCenter.Subscribe<Services.StoreService, Store>(this, "LocationChanged", async (Services.StoreService sender, Store store) =>
            {
                await BuildLeaderboardLists(profile, false);
            });
        }

        #region "Table Data Methods"
        /// <summary>
        /// Copies profile values into the bound properties, then builds the four lists in parallel.
        /// A null profile leaves the summary empty or "0" and still runs the builders.
        /// </summary>
        private async Task setProfile(LoyaltyProfile p, bool forceRefresh)
        {
            this.profile = p;
            FullName = p?.fullName;
            // Keeps the text before the first '|', so "12|x" shows "12". With no value it shows
            // "0".
            Beers = p?.zenvarixBeers?.Split('|')[0] ?? "0";
            HomeStore = p?.homeStoreName;
            VisitedStores = p?.visitedStores?.Count.ToString() ?? "0";
            // With a null profile this reads "Member Since: " with nothing after it.
            MemberSince = $"Member Since: {p?.anniversary.ToString("MM/dd/yyyy")}";
            // Counts only member badges with at least one earned level, matching the badges
            // BuildBadgeList can show.
            Badges = p?.badges?.Where(b => b.levels?.Count() > 0)?.Count().ToString() ?? "0";
            cardNumber = p?.cardNumber;
            visitedStoreList = p?.visitedStores?.OrderBy(s => s.storeName)?.Select(s => s.storeName);

            // The builders run on the thread pool at the same time. homeStore is already set
            // above, which BuildLeaderboardLists needs to add the home-store page.
            var methodList = new List<Task>()
            {
                Task.Run(() => BuildBadgeList(p?.badges, forceRefresh)),
                Task.Run(() => BuildChallengeList(forceRefresh)),
                Task.Run(() => BuildBeerLists(forceRefresh)),
                Task.Run(() => BuildLeaderboardLists(p, forceRefresh))
            };

            try
            {
                // A WebException from any builder surfaces here. Only BuildBeerLists rethrows one,
                // and only when the device is offline.
                await Task.WhenAll(methodList);

                // The first successful load after initialization hides the layout, marks the view
                // initialized, then fades it in over 200 ms. Later loads skip this step.
                if (!IsInitialized && MainLayout != null)
                {
                    MainLayout.Opacity = 0;
                    IsInitialized = true;
                    await MainLayout.FadeTo(1, 200, Easing.CubicIn);
                }
            }
            catch (System.Net.WebException)
            {
                // The popup is shown only when the app reports no network. Other web failures are
                // dropped silently.
                if (!App.currentNetworkState)
                {
                    Device.BeginInvokeOnMainThread(ShowConnectionRequiredPopup);
                }
            }
        }

        /// <summary>
        /// Matches the member's badges with badge metadata and publishes up to ten, most recently
        /// earned first. A metadata failure yields an empty list with an error message.
        /// </summary>
        private async Task BuildBadgeList(List<LoyaltyMemberBadge> memberBadges, bool forceRefresh)
        {
            BadgesRefreshing = true;

            System.Collections.Generic.IEnumerable<LoyaltyBadge> loyaltyBadges = null;

            try
            {
                loyaltyBadges = await loyaltyMetadataService.GetBadgesAsync(forceRefresh);
                NoBadges = "No badges earned yet";
            }
            catch
            {
                NoBadges = "Unable to load your badges";
            }

            List<LoyaltyBadge> badges = new List<LoyaltyBadge>();

            if (loyaltyBadges?.Count() > 0)
            {
                // Each badge is ranked by the latest achievedOn among its levels. Badges with no
                // levels are removed first, so FirstOrDefault always finds a level.
                var sortedBadges = memberBadges?.Where(b => b.levels?.Count() > 0)?.OrderByDescending(b => b.levels.OrderByDescending(l => l.achievedOn).FirstOrDefault().achievedOn).Take(10);

                if (sortedBadges?.Count() > 0)
                {
                    foreach (var memberBadge in sortedBadges)
                    {
                        // SingleOrDefault requires at most one metadata entry per badgeId. Member
                        // badges with no metadata match are left out of the list.
                        var loyaltyBadge = loyaltyBadges.SingleOrDefault(l => l.badgeId.Equals(memberBadge.badgeId));
                        if (loyaltyBadge != null)
                        {
                            // Copies the member's level data onto the shared metadata object
                            // before it is listed.
                            loyaltyBadge.setMemberData(memberBadge);
                            badges.Add(loyaltyBadge);
                        }
                    }
                }
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                // A new collection instance replaces the old one when there are badges. Otherwise
                // the existing one is cleared. The explicit property-changed call below covers
                // both cases.
                if (badges.Count > 0)
                {
                    badgeCollection = new ObservableCollection<LoyaltyBadge>(badges);
                }
                else
                {
                    badgeCollection.Clear();
                }

                OnPropertyChanged(nameof(badgeCollection));
                BadgesRefreshing = false;
            });
        }

        /// <summary>
        /// Loads all challenges, counts the completed ones for the Challenges counter, and mirrors
        /// every challenge into challengeCollection on the main thread.
        /// </summary>
        private async Task BuildChallengeList(bool forceRefresh)
        {
            ChallengesRefreshing = true;

            System.Collections.Generic.IEnumerable<Challenge> loyaltyChallenges = null;

            try
            {
                loyaltyChallenges = await loyaltyService.GetChallengesAsync(forceRefresh);
                NoChallenges = "No challenges found";
            }
            catch
            {
                NoChallenges = "Unable to load challenges";
            }

            Device.BeginInvokeOnMainThread(() =>
            {
            if (loyaltyChallenges?.Count() > 0)
            {
                // The match is case-insensitive and on a substring: any state whose lowercase form
                // contains "completed" is counted.
                Challenges = loyaltyChallenges.Where(lc => lc.state.ToLower().Contains("completed"))
                        .Count()
                        .ToString();

                challengeCollection.Clear();

                foreach (var challenge in loyaltyChallenges)
                {
                    challengeCollection.Add(new LoyaltyChallenge(challenge));
                }
            }
            else
            {
                Challenges = "0";
                challengeCollection.Clear();
            }

            OnPropertyChanged(nameof(challengeCollection));
            ChallengesRefreshing = false;
            });
        }

        /// <summary>
        /// Builds the five most recently bought beers and the five most frequent styles from one
        /// beer list, with ratings applied first.
        /// </summary>
        private async Task BuildBeerLists(bool forceRefresh)
        {
            BeersRefreshing = true;
            StylesRefreshing = true;

            try
            {
                IEnumerable<Beer> beers = Enumerable.Empty<Beer>();

                if(forceRefresh)
                {
                    beers = await loyaltyService.GetBeersAsync(true);
                }
                else
                {
                    beers = await loyaltyService.GetBeersAsync(false);
                }

                // Ratings are fetched only when there are beers to apply them to.
                if (beers?.Count() > 0) beers = await ApplyBeerRatings(beers, forceRefresh);

                Device.BeginInvokeOnMainThread(() =>
                {
                // The empty-list texts are reset here because an earlier failed load may have
                // replaced them with error texts.
                NoBeers = "No recent beers found";
                NoStyles = "No styles ordered";
                beerCollection.Clear();
                styleCollection.Clear();

                if (beers?.Count() > 0)
                {
                    // Only beers with a loyalty purchase date are listed, newest first, at most
                    // five.
                    var lastBeers = beers?.Where(b => b.lastLoyaltyPurchase != null)?.OrderByDescending(b => b.lastLoyaltyPurchase)?.Take(5);

                    if (lastBeers?.Count() > 0)
                    {
                        foreach (var b in lastBeers)
                        {
                            beerCollection.Add(new LoyaltyHistoryBeer()
                            {
                                packageId = b.packages.OrderByDescending(p => p.datePurchased).Select(p => p.packageId).FirstOrDefault(),
                                beerId = b.beerId,
                                beerName = b.beerName,
                                datePurchased = b.lastLoyaltyPurchase.Value
                            });
                        }
                    }

                    // Beers are grouped by style and the five biggest groups are kept. For
                    // example, styles with 4, 3 and 1 beers appear in that order.
                    var groupedBeers = beers?.GroupBy(bd => bd.style)?.OrderByDescending(grouped => grouped.Count()).Take(5).Select(grouped => grouped.Key);

                    if (groupedBeers?.Count() > 0)
                    {
                        foreach (var style in groupedBeers)
                        {
                            styleCollection.Add(new Models.BeerMetadata.StyleString(style));
                        }
                    }
                }
                });
            }
            catch
            {
                // Both lists are emptied on the main thread, and the flags and error texts are set
                // from the calling thread.
                Device.BeginInvokeOnMainThread(() => { beerCollection.Clear(); styleCollection.Clear(); });
                NoBeers = "Unable to load recent beers";
                NoStyles = "Unable to load ordered styles";
                // Offline failures clear the flags and rethrow as WebException, so setProfile can
                // show the connection popup. Other failures fall through to the normal finish
                // below.
                if (!App.currentNetworkState)
                {
                    BeersRefreshing = false;
                    StylesRefreshing = false;
                    throw new System.Net.WebException();
                }
            }

            OnPropertyChanged(nameof(beerCollection));
            OnPropertyChanged(nameof(styleCollection));
            BeersRefreshing = false;
            StylesRefreshing = false;
        }

        /// <summary>
        /// Sets ratingState on each beer whose beerId appears as a key in the ratings map, then
        /// returns the same sequence. A failed ratings fetch leaves beers unchanged.
        /// </summary>
        private async Task<IEnumerable<Beer>> ApplyBeerRatings(IEnumerable<Beer> beers, bool forceRefresh = false)
        {
            if (beers != null && beers.Count() > 0)
            {
                IDictionary<int, int> ratings = null;

                try
                {
                    ratings = await loyaltyService.GetBeerRatings(forceRefresh);
                }
                catch { }

                if (ratings != null && ratings.Count > 0)
                {
                    foreach (var rating in ratings)
                    {
                        // When several beers share an id, only the first receives the rating.
                        var beer = beers.FirstOrDefault(b => b.beerId == rating.Key);
                        if (beer != null)
                        {
                            beer.ratingState = rating.Value;
                        }
                    }
                }
            }

            return beers;
        }

        /// <summary>
        /// Rebuilds the leaderboard pages in a fixed order: current store, then home store, then
        /// global. It keeps the selected page when it still exists and falls back to the first page
        /// otherwise.
        /// </summary>
        private async Task BuildLeaderboardLists(LoyaltyProfile p, bool forceRefresh)
        {
            LeaderboardsRefreshing = true;

            LoyaltyLeaderboards leaderboards = new LoyaltyLeaderboards();

            try
            {
                // A failed fetch is swallowed and leaves the empty LoyaltyLeaderboards created
                // above, which produces no pages. Only a null result takes the early exit below.
                leaderboards = await loyaltyService.GetLeaderboardsAsync(forceRefresh);
            }
            catch { }

            // Fresh collections are created each time, so both change notifications below must be
            // raised for the page to pick them up.
            leaderboardCollection = new ObservableCollection<LoyaltyLeaderboard>();
            pageIndicators = new ObservableCollection<LeaderboardPageIndicator>();

            if (leaderboards == null)
            {
                LeaderboardsRefreshing = false;
                ActiveLeaderboard = "Leaderboards";
                OnPropertyChanged(nameof(pageIndicators));
                OnPropertyChanged(nameof(leaderboardCollection));
                return;
            }

            // A negative store id means no current store, so no current-store page is added.
            if (App.currentStoreId > -1)
            {
                // The current store gets its own page only when it is not the home store and its
                // board has entries, so the home board is never listed twice.
                if (App.currentStoreId != p?.homeStoreId && leaderboards.current != null && leaderboards.current.Count() > 0)
                {
                    leaderboardCollection.Add(new LoyaltyLeaderboard($"{App.currentStoreName} Leaderboard", leaderboards.current));
                    // page and IsSelected are read before Add, so the first indicator gets page 1
                    // and is selected when currentLeaderboard is 0.
                    pageIndicators.Add(new LeaderboardPageIndicator()
                    {
                        page = pageIndicators.Count + 1,
                        IsSelected = (currentLeaderboard == pageIndicators.Count)
                    });
                }
            }

            // Uses the homeStore name set by setProfile. A profile without a home store name gets
            // no home page, even when a home board exists.
            if(!string.IsNullOrWhiteSpace(homeStore) && leaderboards.home != null)
            {
                leaderboardCollection.Add(new LoyaltyLeaderboard($"{homeStore} Leaderboard", leaderboards.home));
                pageIndicators.Add(new LeaderboardPageIndicator()
                {
                    page = pageIndicators.Count + 1,
                    IsSelected = (currentLeaderboard == pageIndicators.Count)
                });
            }

            if(leaderboards.global != null)
            {
                leaderboardCollection.Add(new LoyaltyLeaderboard("Global Leaderboard", leaderboards.global ));
                pageIndicators.Add(new LeaderboardPageIndicator()
                {
                    page = pageIndicators.Count + 1,
                    IsSelected = (currentLeaderboard == pageIndicators.Count)
                });
            }

            // Happens when the rebuilt list has fewer pages than before. For example, index 2 with
            // only two pages goes back to page 0.
            if(currentLeaderboard >= pageIndicators.Count || currentLeaderboard >= leaderboardCollection.Count)
            {
                currentLeaderboard = 0;

                var firstIndicator = pageIndicators.FirstOrDefault();
                if (firstIndicator != null)
                {
                    firstIndicator.IsSelected = true;
                }

                // Lets the page reset its own leaderboard view when the command has been assigned.
                ResetLeaderboardsCommand?.Execute(null);

                // With no pages at all, the title falls back to "Leaderboards" and the method
                // stops before indexing the empty list.
                if (leaderboardCollection.Count == 0)
                {
                    LeaderboardsRefreshing = false;
                    ActiveLeaderboard = "Leaderboards";
                    OnPropertyChanged(nameof(pageIndicators));
                    OnPropertyChanged(nameof(leaderboardCollection));
                    return;
                }
            }

            OnPropertyChanged(nameof(pageIndicators));
            OnPropertyChanged(nameof(leaderboardCollection));
            // Shows the selected page's title in the section header.
            ActiveLeaderboard = leaderboardCollection[currentLeaderboard]?.Title ?? "Leaderboards";
            LeaderboardsRefreshing = false;
        }
        #endregion

        #region "Popup Methods"
        /// <summary>
        /// Returns every beer the service reports, with ratings applied, using cached data when
        /// available.
        /// </summary>
        public async Task<IEnumerable<Beer>> GetUniqueBeers()
        {
            var data = await loyaltyService.GetBeersAsync(false);

            data = await ApplyBeerRatings(data);

            return data;
        }

        /// <summary>
        /// Same data as GetUniqueBeers, filtered to an exact style match. Returns null when the
        /// service returns null.
        /// </summary>
        public async Task<IEnumerable<Beer>> GetBeersByStyle(string style)
        {
            var data = await loyaltyService.GetBeersAsync(false);

            data = await ApplyBeerRatings(data);

            return data?.Where(b => b.style == style);
        }
        #endregion

        /// <summary>
        /// Entry point for all profile loads. It checks the guards, fetches the profile, hands it
        /// to setProfile, and turns each failure type into a popup.
        /// </summary>
        private async Task refreshProfileData(bool forceUpdate = true)
        {
            // A forced refresh while offline shows the popup and then still goes on to the checks
            // below.
            if (forceUpdate && !App.currentNetworkState)
            {
                await DisplayPopup("An internet connection is required to refresh beer profile data.");
            }

            // A forced refresh does nothing until a first normal load has initialized the view.
            if (forceUpdate && !IsInitialized)
            {
                return;
            }

            // Overlapping loads are dropped once the view is initialized. Before that, a second
            // load may run alongside the first.
            if (IsBusy && IsInitialized)
            {
                return;
            }

            IsBusy = true;

            try
            {
                // No profile is fetched when no one is logged in, but the finally block below
                // still runs.
                if (UserAuthority.Current.IsLoggedIn)
                {
                    var p = await loyaltyService.GetProfileAsync(forceUpdate);
                    await setProfile(p, forceUpdate);
                }
            }
            catch (System.Net.WebException)
            {
                if (!App.currentNetworkState)
                {
                    // Offline failures tell the user a connection is needed, then navigate back to
                    // the home menu page when the popup is dismissed.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayPopup($"An internet connection is required to load your beer profile.", 
                            () => 
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await ((MainPage)Application.Current.MainPage).NavigateFromMenu(MenuItemType.Home);
                                });
                            });
                    });
                }
            }
            catch(ApiResponseException ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Shows the server-supplied message for an API error response, without
                    // navigating away.
                    await DisplayPopup(ex.ErrorResponse.userMessage);
                });
            }
            catch(ApiServiceException ex)
            {
                // Service errors are reported to App Center with a fixed location tag before the
                // user is told.
                Crashes.TrackError(ex, new Dictionary<string, string>()
                {
                    {"ErrorLocation", "ValsaNo.ViewModels.BeerProfileViewModel.refreshProfileData() -> Error Loading Beer Profile" }
                });

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayPopup("Unable to load your beer profile at this time due to an unexpected network error, please try again later.",
                        () =>
                        {
                            // Leaves the page only when the loaded profile's card number no longer
                            // matches the logged-in token's, meaning the page does not show the
                            // current member's data.
                            if (cardNumber != UserAuthority.Current.Token.cardNumber)
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await ((MainPage)Application.Current.MainPage).NavigateFromMenu(MenuItemType.Home);
                                });
                            }
                        });
                });
            }
            catch(Exception ex)
            {
                // Any other exception is reported and handled the same way as a service error,
                // with a more general message.
                Crashes.TrackError(ex, new Dictionary<string, string>()
                {
                    {"ErrorLocation", "ValsaNo.ViewModels.BeerProfileViewModel.refreshProfileData() -> Error Loading Beer Profile" }
                });

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayPopup("An unexpected error occured while trying to load your beer profile, please try again later.",
                        () =>
                        {
                            if (cardNumber != UserAuthority.Current.Token.cardNumber)
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await ((MainPage)Application.Current.MainPage).NavigateFromMenu(MenuItemType.Home);
                                });
                            }
                        });
                });
            }
            finally
            {
                // IsBusy is cleared after a short delay and on every path, including early
                // failures, then viewUpdatedCommand is run if it has been assigned.
                await Task.Delay(100);
                IsBusy = false;
                viewUpdatedCommand?.Execute(null);
            }
        }

        /// <summary>
        /// Called when the user moves to another leaderboard page. It updates the header title and
        /// moves the selection to the indicator at the same index.
        /// </summary>
        public void SetActiveLeaderboard(int index)
        {
            if (leaderboardCollection != null && index >= 0 && index < leaderboardCollection?.Count)
            {
                ActiveLeaderboard = leaderboardCollection[index]?.Title ?? "Leaderboards";

                if(pageIndicators != null && pageIndicators.Count > 0)
                {
                    // Clears the old selection before setting the new one, so only one indicator
                    // is selected.
                    pageIndicators.FirstOrDefault(pi => pi.IsSelected)?.IsSelected = false;
                    pageIndicators[index].IsSelected = true;
                    // Wrapping the same items in a new collection gives the binding a new
                    // instance, along with the property-changed call below.
                    pageIndicators = new ObservableCollection<LeaderboardPageIndicator>(pageIndicators);

                    OnPropertyChanged(nameof(pageIndicators));
                }
                else
                {
                    // Leaderboards exist but no indicators do, so one selected indicator for page
                    // 1 is created.
                    pageIndicators = new ObservableCollection<LeaderboardPageIndicator>()
                    {
                        new LeaderboardPageIndicator() { page = 1, IsSelected = true }
                    };

                    OnPropertyChanged(nameof(pageIndicators));
                }
            }
            else
            {
                // An out-of-range index shows the generic title and leaves no indicator selected.
                ActiveLeaderboard = "Leaderboards";
                if (pageIndicators != null && pageIndicators.Count > 0)
                {
                    pageIndicators.FirstOrDefault(pi => pi.IsSelected)?.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// async void because it is queued with Device.BeginInvokeOnMainThread from setProfile.
        /// Dismissing the popup returns to the home menu page.
        /// </summary>
        private async void ShowConnectionRequiredPopup()
        {
            await DisplayPopup($"An internet connection is required to load your beer profile.",
                            () =>
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await ((MainPage)Application.Current.MainPage).NavigateFromMenu(MenuItemType.Home);
                                });
                            });
        }
    }
}

/*
 * Backs the beer detail screen in two modes: showing a beer passed to the constructor, or, when
 * none is given, picking a random beer from the current store once OnStartup runs. In random mode
 * a logged-in member is steered toward beers they have not tried, and each shake message swaps in
 * a fresh pick. Ratings come from the loyalty service and are written back by SetBeerRating, which
 * also runs UpdateBeerListDetails so a list view can refresh. Login and logout messages reapply or
 * clear the rating, and OnDestroy removes the shake subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Numerics;
using System.Threading.Tasks;

using Xamarin.Forms;

using FFImageLoading.Work;

using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using ValsaNo.Sensors;
using ValsaNo.Models;
using Refit;

namespace ValsaNo.ViewModels
{
	public class BeerDetailViewModel : BaseViewModel
	{
        /// <summary>
        /// Set by the constructor: NoPackages when the given beer has no packages, RandomBeer when
        /// no beer is given; otherwise it keeps its default value.
        /// </summary>
        public BeerDetailsMode Mode { get; set; }

        private bool displayPrices = true;
        public bool DisplayPrices
        {
            get { return this.displayPrices; }
            set { SetProperty(ref this.displayPrices, value, "DisplayPrices"); }
        }

        private bool displayPurchaseDates = true;
        public bool DisplayPurchaseDates
        {
            get { return this.displayPurchaseDates; }
            set { SetProperty(ref this.displayPurchaseDates, value, "DisplayPurchaseDates"); }
        }

        /// <summary>
        /// True only when the mode allows packages and the beer has a non-null package list and at
        /// least one store package; a null Beer or null StorePackages counts as zero.
        /// </summary>
        public bool HasPackages => this.Mode != BeerDetailsMode.NoPackages && (this.Beer?.packages != null && (this.Beer?.StorePackages?.Count ?? 0) > 0);

        private Beer beer;
        public Beer Beer
        {
            get { return this.beer; }
            // HasPackages is derived from Beer, so it is raised here to keep bindings on it
            // current.
            set { SetProperty(ref this.beer, value); OnPropertyChanged(nameof(HasPackages)); }
        }

        private string loadingText = "Loading Beer Details...";
        public string LoadingText
        {
            get { return this.loadingText; }
            set { SetProperty(ref this.loadingText, value); }
        }

        public Command UpdateBeerListDetails { get; set; }

        /// <summary>
        /// Passing null selects random mode; the beer is loaded later by OnStartup, so
        /// IsInitialized stays false until that succeeds.
        /// </summary>
        public BeerDetailViewModel(Beer beer = null)
        {
            if (beer != null)
            {
                this.Beer = beer;
                this.Title = "Beer Details";
                if (this.Beer.packages == null || this.Beer.packages.Count == 0)
                    Mode = BeerDetailsMode.NoPackages;

                PreloadTastingNote();
                IsInitialized = true;
            }
            else
            {
                this.Title = "Random Beer";
                LoadingText = "Getting Random Beer...";
                Mode = BeerDetailsMode.RandomBeer;
                DisplayPurchaseDates = false;
                // Random mode hides purchase dates and follows the current store's price display
                // setting.
                DisplayPrices = App.currentStoreDisplayPrices;
            }

            if (UserAuthority.Current.IsLoggedIn && App.currentNetworkState)
            {
                try { loyaltyService.PreloadBeerTastingNoteAsync(beer.beerId); } catch { }
            }

            // On login the rating is fetched again for the shown beer; on logout it is reset to 0
            // locally.
            MessagingCenter.Subscribe<UserAuthority>(this, "LoyaltyUserLoggedIn", async (sender) =>
            {
                await ApplyBeerRating();
            });

            MessagingCenter.Subscribe<UserAuthority>(this, "LoyaltyUserLoggedOut", (sender) =>
            {
                if (this.Beer == null) return;
                this.Beer.ratingState = 0;
                OnPropertyChanged("Beer");
            });
        }

        /// <summary>
        /// async void, so callers cannot await it. Only random mode does work here, and a Beer
        /// already set is kept rather than replaced.
        /// </summary>
        public async void OnStartup()
        {
            if (this.Mode == BeerDetailsMode.RandomBeer)
            {
                Beer = Beer ?? await getRandomBeer();

                if(Beer != null)
                {
                    PreloadTastingNote();
                    IsInitialized = true;
                }
                else
                    LoadingText = "Unable to load beer details at this time, please try again later.";

                // Each shake fetches a new random beer; if that returns null the current beer is
                // kept, so the popup appears only when there was no beer at all.
                MessagingCenter.Subscribe<ShakeDetector, Vector3>(this, "ShakeGestureTriggered", async (sender, accels) =>
                {
                    Beer = await getRandomBeer() ?? Beer;
                    if (Beer == null)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await DisplayPopup("Unable to random load beer details, please try again later.");
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Returns a random beer from the current store, or null after a popup when the list is
        /// empty or a call fails. For a logged-in member, a store beer is marked tried when any of
        /// its packages shares a packageId with a package of the matching beer in the member's
        /// tried list.
        /// </summary>
        public async Task<Beer> getRandomBeer()
        {
            try
            {
                var beerList = await storeService.GetBeersAsync(App.currentStoreId);

                var beers = beerList ?? new List<Beer>();

                if (UserAuthority.Current.IsLoggedIn)
                {
                    var triedList = await loyaltyService.GetBeersAsync();
                    if (triedList != null && triedList.Count() > 0)
                    {
                        foreach (var triedBeer in triedList)
                        {                           
                            if (triedBeer.packages?.Count > 0)
                            {                               
                                var beer = beers?.FirstOrDefault(b => b.beerId == triedBeer.beerId);
                                if (beer != null)
                                {
                                    if (beer.packages?.Count > 0) 
                                    {
                                        foreach (var triedPackage in triedBeer.packages)
                                        {
                                            var package = beer.packages.FirstOrDefault(p => p.packageId == triedPackage.packageId);

                                            if (package != null)
                                                beer.tried = true;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Untried beers replace the list only when at least one exists; otherwise the
                    // full store list stays, and the explanation popup shows only before the first
                    // successful load, so later shakes pick silently.
                    var notTriedBeers = beers.Where(b => !b.tried);

                    if (!IsInitialized && notTriedBeers.Count() == 0)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await DisplayPopup("We couldn't find any beers at this store that you havent already tried, impressive!" +
                                               "\n\n Instead here's a random beer from the whole inventory of the store.");
                        });
                    }
                    else if (notTriedBeers.Any())
                    {
                        beers = notTriedBeers;
                    }
                }

                Beer randomBeer = null;
                if (beers.Count() == 0)
                {
                    await DisplayPopup("We coudln't find any beers at this time, please try again later");
                }
                else
                {
                    // Random.Next has an exclusive upper bound, so with 5 beers the index is 0 to
                    // 4.
                    var random = new Random().Next(0, beers.Count());
                    randomBeer = beers.ElementAt(random);
                }
                    

                if (UserAuthority.Current.IsLoggedIn && randomBeer != null)
                {
                    var ratingDictionary = await loyaltyService.GetBeerRatings();

                    // A null result falls back to 0, meaning unrated.
                    randomBeer.ratingState = ratingDictionary?.FirstOrDefault(r => r.Key == randomBeer.beerId).Value ?? 0;
                }

                return randomBeer;
            }
            catch (WebException)
            {
                // Each failure kind gets its own popup and a null result; only unexpected
                // exceptions are also sent to crash tracking.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayPopup("We couldn't find any beers at this time, please try again later");
                });

                return null;
            }
            catch (ApiResponseException ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Prefers the server's user message when the error response carries one.
                    await DisplayPopup(ex.ErrorResponse?.userMessage ?? "Unable to load beers at this time. Please check your internet connection and try again.");
                });

                return null;
            }
            catch (ApiServiceException)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayPopup("Unable to load beers at this time. Please check your internet connection and try again.");
                });

                return null;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new Dictionary<string, string> { { "ErrorLocation", "ValsaNo.ViewModels.BeerDetailViewModel.getRAndomBeer() -> Unknown Error getting beer list" } });

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayPopup("Unable to load beers at this time. Please check your internet connection and try again.");
                });

                return null;
            }
        }

        /// <summary>
        /// Fetches all ratings and copies the one for the current beer; any failure is swallowed
        /// and leaves the old rating in place.
        /// </summary>
        private async Task ApplyBeerRating()
        {
            try
            {
                var ratingDictionary = await loyaltyService.GetBeerRatings();
                this.Beer.ratingState = ratingDictionary.FirstOrDefault(r => r.Key == this.Beer.beerId).Value;
                OnPropertyChanged("Beer");
            }
            catch { }
        }

        private void PreloadTastingNote()
        {
            // Runs only when logged in and online; the call is not awaited.
            if (UserAuthority.Current.IsLoggedIn && App.currentNetworkState)
            {
                try { loyaltyService.PreloadBeerTastingNoteAsync(Beer.beerId); } catch { }
            }
        }

        /// <summary>
        /// Only the shake subscription, which exists only in random mode, is removed here.
        /// </summary>
        public void OnDestroy()
        {
            if (this.Mode == BeerDetailsMode.RandomBeer)
                MessagingCenter.Unsubscribe<ShakeDetector, Vector3>(this, "ShakeGestureTriggered");
        }

        /// <summary>
        /// Choosing the rating already set clears it: with ratingState 3, rating 3 stores 0 while
        /// rating 4 stores 4. The server is updated first, so if PutBeerRating throws, the local
        /// rating and list stay unchanged.
        /// </summary>
        public async Task SetBeerRating(int rating)
        {
            int adjustedRating = this.Beer?.ratingState == rating ? 0 : rating;

            if(this.Beer != null)
            {
                await loyaltyService.PutBeerRating(this.Beer.beerId, adjustedRating);

                this.Beer.ratingState = adjustedRating;
                OnPropertyChanged("Beer");
                UpdateBeerListDetails?.Execute(this.Beer);
            }
        }
    }
}

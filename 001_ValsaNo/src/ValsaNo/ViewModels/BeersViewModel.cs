/*
 * Backs a beer list page: in find-a-beer mode it loads the current store's beers and merges in the
 * logged-in user's loyalty packages and ratings, and in other modes it shows the list it was
 * given. Loaded beers are run through a chain of filters and published as a name-sorted display
 * collection. MessagingCenter messages for store changes and loyalty login or logout reload the
 * collection. In find-a-beer mode filter state is restored from Preferences in the constructor and
 * saved again after each filter pass. Property change notices drive the filter toolbar icon and
 * the footer layout.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using ValsaNo.Models;
using ValsaNo.Models.BeerFilterDefinitions;
using ValsaNo.Services;
using ValsaNo.Views;
using ValsaNo.Views.Beers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ValsaNo.ViewModels
{
    public class BeersViewModel : BaseCollectionViewModel<Beer, ListBeer>
    {
        #region Properties

        public BeerFilterCollection FilterCollection { get; set; }

        /// <summary>
        /// Filters whose mode is Other are left out; the sequence is rebuilt on every read, so
        /// FilterCollection_CollectionChanged only needs to raise a change notice for it.
        /// </summary>
        public IEnumerable<BaseBeerFilter> RightSideFilters => FilterCollection.Where(f => f.selectionMode != BeerFilterMode.Other).AsEnumerable();

        public IEnumerable<BeerFilterOption> FilterOptionCollection { get; set; }

        public ToolbarItem FilterToolbarItem { get; set; }

        public Command ToggleTopFilter { get; set; }

        public Command FilterIconChanged { get; set; }

        public Command OpenSecondaryDrawer { get; set; }

        /// <summary>
        /// Counts only active filters not in mode Other; ModelState_Changed reacts to this
        /// property's change notice to swap the toolbar icon.
        /// </summary>
        public bool FiltersActive => FilterCollection.Any(f => f.isActive && f.selectionMode != BeerFilterMode.Other);

        public bool isFindABeer { get; set; }

        /// <summary>
        /// The footer shows only in find-a-beer mode with a non-empty list, and beerRows drops from
        /// 2 to 1 when it does; a listEmpty notice re-raises both.
        /// </summary>
        public bool showFooter => isFindABeer && !listEmpty;

        public int beerRows => showFooter ? 1 : 2;

        #endregion

        #region Constructors

        public BeersViewModel()
        {
            // needed for inheritance
        }

        public BeersViewModel(BeersPageMode pageMode, string title = null, IEnumerable<Beer> list = null, IEnumerable<BeerFilterType> availableFilters = null, ListView listView = null)
        {
            // An explicit title wins; otherwise "Find A Beer" is used when there is no store name,
            // and "<store> Beers" when there is one.
            Title = title ?? (string.IsNullOrWhiteSpace(App.currentStoreName) ? "Find A Beer" : App.currentStoreName + " Beers");
            isFindABeer = (pageMode == BeersPageMode.FindABeer);

            MessagingCenter.Subscribe<StoreService, Store>(this, "LocationChanged", (sender, store) =>
            {
                // A null store is ignored; here the title does not fall back to "Find A Beer" as
                // the constructor does.
                if (store != null)
                {
                    Title = title ?? App.currentStoreName + " Beers";
                    if (isFindABeer)
                    {
                        noItemsString = $"Unable to load beer data for ZENVARIX {App.currentStoreName} at this time.";
                        noNetworkString = $"A network connection is required to view beer at ZENVARIX {App.currentStoreName}.";
                    }
                    else
                    {
                        noItemsString = "No beers found at this time.";
                        noNetworkString = "A network connection is required to load current beer data.";
                    }
                    // The list is scrolled back to its first item before reloading, on the main
                    // thread because the ListView is a UI element; a null listView skips the
                    // scroll.
                    if (displayCollection.Count > 0)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            listView?.ScrollTo(displayCollection[0], ScrollToPosition.Start, false);
                        });
                    }
                    // Store changes execute the load with null, while the login and logout
                    // handlers below pass false.
                    LoadCollectionCommand.Execute(null);
                }
            });

            MessagingCenter.Subscribe<UserAuthority>(this, "LoyaltyUserLoggedIn", sender =>
            {
                LoadCollectionCommand.Execute(false);
            });

            MessagingCenter.Subscribe<UserAuthority>(this, "LoyaltyUserLoggedOut", sender =>
            {
                LoadCollectionCommand.Execute(false);
            });

            // Handed to the filter collection so that any filter change reruns the whole filter
            // chain.
            var toggleCommand = new Command(() =>
            {
                filterCollection();
            });

            // Filters pass their option list here; on the main thread it replaces
            // FilterOptionCollection, raises its notice and asks the view to open the secondary
            // drawer.
            var broadcastOptions = new Command<IEnumerable<BeerFilterOption>>(async (options) =>
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    FilterOptionCollection = options;
                    OnPropertyChanged(nameof(FilterOptionCollection));
                    OpenSecondaryDrawer?.Execute(null);
                });
            });

            // With no availableFilters given, every BeerFilterType enum value gets a filter.
            FilterCollection = new BeerFilterCollection(availableFilters ?? (IEnumerable<BeerFilterType>)Enum.GetValues(typeof(BeerFilterType)), toggleCommand, broadcastOptions);
            FilterOptionCollection = new ObservableCollection<BeerFilterOption>();

            if (pageMode == BeersPageMode.FindABeer)
            {
                // The default is a serialized empty array, so on a first run deserialization
                // yields an empty sequence rather than failing.
                FilterCollection.SetFilterData(JsonConvert.DeserializeObject<IEnumerable<SavedBeerFilter>>(Preferences.Get(PreferenceBeerFilters.Filters.ToString(), JsonConvert.SerializeObject(Enumerable.Empty<SavedBeerFilter>()), PreferenceKeyShareName.FindABeer.ToString())));
            }
            else
            {
                // In other modes the supplied list becomes the base collection, which
                // ExecuteLoadCollectionCommand returns unchanged, and filter options are built
                // from it right away.
                baseCollection = list;
                FilterCollection.RefreshFilterOptions(list);
            }

            FilterCollection.CollectionChanged += FilterCollection_CollectionChanged;
            PropertyChanged += ModelState_Changed;

            noMatchString = "No beers match the active filter settings.";
            // The counts are interpolated here, using the values they hold when the constructor
            // runs.
            itemsCountString = $"Displaying {displayCount} beers of {totalCount} total.";
            refreshDeniedString = "You cannot pull an updated list of beers without an internet connection";

            if (isFindABeer)
            {
                noItemsString = $"Unable to load beer data for ZENVARIX {App.currentStoreName} at this time.";
                noNetworkString = $"A network connection is required to view beer at ZENVARIX {App.currentStoreName}.";
            }
            else
            {
                noItemsString = "No beers found at this time.";
                noNetworkString = "A network connection is required to load current beer data.";
            }
        }

        #endregion

        #region Events

        public void FilterCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(RightSideFilters));
        }

        private void ModelState_Changed(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FiltersActive))
            {
                if (FiltersActive)
                {
                    // Sums the selected options across active non-Other filters. For example, 2
                    // selected in one filter and 3 in another gives 5 and the key
                    // "iconFilterActive5"; 12 gives "iconFilterActive9Plus"; 0 leaves
                    // "iconFilterActive".
                    Int32 filterCount = FilterCollection.Where(f => f.isActive && f.selectionMode != BeerFilterMode.Other).Sum(f => f.filterOptions.Where(fo => fo.IsSelected).Count());
                    string iconKey = "iconFilterActive";
                    if (filterCount > 9)
                    {
                        iconKey += "9Plus";
                    }
                    else if (filterCount > 0)
                    {
                        iconKey += filterCount;
                    }
                    // FilterToolbarItem must be assigned by the view before a FiltersActive notice
                    // arrives; the file name comes from the application resource dictionary.
                    FilterToolbarItem.IconImageSource = new FileImageSource
                    {
                        File = Application.Current.Resources[iconKey] as string
                    };
                }
                else
                {
                    FilterToolbarItem.IconImageSource = new FileImageSource
                    {
                        File = Application.Current.Resources[$"iconFilter"] as string
                    };
                }
                // Lets the view know the icon changed so it can refresh the toolbar.
                FilterIconChanged?.Execute(null);
            }
            else if (e.PropertyName == nameof(listEmpty))
            {
                // Both properties depend on listEmpty, so they are re-raised with it.
                OnPropertyChanged(nameof(showFooter));
                OnPropertyChanged(nameof(beerRows));
            }
        }

        #endregion

        #region Collection CRUD Methods

        protected override async Task<IEnumerable<Beer>> ExecuteLoadCollectionCommand(bool forceRefresh = false)
        {
            // Only find-a-beer mode fetches from services; other modes keep the list passed to the
            // constructor.
            if (!isFindABeer)
            {
                return baseCollection;
            }

            IEnumerable<Beer> beers = Enumerable.Empty<Beer>();

            if (UserAuthority.Current.IsLoggedIn)
            {
                try
                {
                    // get unfiltered beer list
                    beers = await storeService.GetBeersAsync(App.currentStoreId, forceRefresh);

                    // gets any packages extant for the loggedin user and merge them into the beer list
                    var tried = await loyaltyService.GetBeersAsync(forceRefresh);
                    // A beer from the loyalty list that is absent from the store list is skipped.
                    if (tried != null && tried.Count() > 0)
                    {
                        foreach (var triedBeer in tried)
                        {
                            var listBeer = beers?.FirstOrDefault(b => b.beerId == triedBeer.beerId);
                            if (listBeer != null)
                            {
                                // add the tried packages to the store packages
                                if (listBeer.packages == null)
                                {
                                    // A new list is created from the loyalty packages rather than
                                    // adopting the loyalty beer's list object.
                                    listBeer.packages = new List<Package>(triedBeer.packages);
                                }
                                else
                                {
                                    listBeer.packages.AddRange(triedBeer.packages);
                                }

                                // update the flags
                                listBeer.tried = listBeer.LoyaltyPackages?.Count > 0;
                                // complete is true when every store package id appears among the
                                // loyalty package ids, for example store packages A and B with
                                // loyalty packages A and B; loyalty A alone gives false, and null
                                // StorePackages gives false.
                                listBeer.complete = listBeer.StorePackages?.All(sp => listBeer.LoyaltyPackages?.Select(lp => lp.packageId).Contains(sp.packageId) == true) ?? false;
                            }
                        }
                    }

                    // get the authed user's ratings for the beers
                    var ratings = await loyaltyService.GetBeerRatings(forceRefresh);
                    // Ratings are keyed by beerId, and each value becomes the matching beer's
                    // ratingState.
                    if (ratings != null && ratings.Count > 0)
                    {
                        foreach (var rating in ratings)
                        {
                            var listBeer = beers?.FirstOrDefault(b => b.beerId == rating.Key);
                            if (listBeer != null)
                            {
                                listBeer.ratingState = rating.Value;
                            }
                        }
                    }
                }
                catch
                {
                    // Any failure in the store or loyalty calls lands here; beers keeps whatever
                    // was assigned before the failure (empty if the store call failed), and
                    // loading continues after the popup is queued.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayPopup("Unable to pull loyalty data at this time, beers shown will not include ratings or package purchase dates");
                    });
                }
            }
            else
            {
                beers = await storeService.GetBeersAsync(App.currentStoreId, forceRefresh);
            }
            // Filter options are rebuilt from the loaded beers in both the logged-in and
            // logged-out paths.
            await FilterCollection.RefreshFilterOptions(beers);
            return beers;
        }

        protected override void buildDisplayList(IEnumerable<Beer> beers)
        {
            if (beers != null)
            {
                bool displayPrices = isFindABeer && App.currentStoreDisplayPrices;
                // Prices are hidden when the active package filter's first selected option is
                // drafts, even in find-a-beer mode with store prices enabled.
                var packageFilter = FilterCollection.FirstOrDefault(f => f.type == BeerFilterType.Package && f.isActive);
                var activePackageFilter = (packageFilter?.filterOptions.FirstOrDefault(f => f.IsSelected) as PackageFilterOption);
                if (activePackageFilter?.value == BeerPackageGroup.drafts)
                {
                    displayPrices = false;
                }
                // Sorting and wrapping happen off the UI thread; only the collection swap is
                // posted to the main thread.
                var beerList = beers.OrderBy(b => b.beerName).Select(b => new ListBeer(b, displayPrices)).ToList();
                Device.BeginInvokeOnMainThread(() =>
                {
                    displayCollection = new ObservableCollection<ListBeer>(beerList); //reload with the newly-filtered beer list
                    OnPropertyChanged(nameof(displayCollection));
                });
            }
            // Count, empty-state and no-results notices are raised even when beers is null.
            Device.BeginInvokeOnMainThread(() =>
            {
                OnPropertyChanged(nameof(displayCount));
                OnPropertyChanged(nameof(listEmpty));
                OnPropertyChanged("NoResultsLanguage");
            });
        }

        protected override void filterCollection()
        {
            // Select is deferred, so ResetState runs on each beer as the filter chain enumerates
            // it, not here.
            var baseList = baseCollection?.AsEnumerable().Select(b => { b.ResetState(); return b; });

            /*
             * NOTE
             * the following conditionals DEPEND on this being done in the proper order:
             * the package filter runs first, then every available filter, then the search filter last
             */
            IEnumerable<Beer> filteredList = FilterCollection.SingleOrDefault(f => f.type == BeerFilterType.Package).FilterBeers(baseList);
            // The loop stops as soon as a filter leaves no beers, but the search filter below
            // still runs on the empty result.
            foreach (BaseBeerFilter f in FilterCollection.Where(f => f.IsAvailable))
            {
                filteredList = f.FilterBeers(filteredList);
                if (filteredList?.Count() == 0)
                {
                    break;
                }
            }

            filteredList = FilterCollection.SingleOrDefault(f => f.type == BeerFilterType.Search).FilterBeers(filteredList);

            // set or clear the filter button state
            Device.BeginInvokeOnMainThread(() =>
            {
                // Raising FiltersActive on the main thread triggers ModelState_Changed, which
                // updates the toolbar icon.
                OnPropertyChanged(nameof(FiltersActive));
            });

            // final message now to send the new collection to the list view
            buildDisplayList(filteredList);
            // Saves under the same key and share name the constructor reads, so filter settings
            // survive between find-a-beer sessions.
            if (isFindABeer) Preferences.Set(PreferenceBeerFilters.Filters.ToString(), JsonConvert.SerializeObject(FilterCollection.GetFilterData()), PreferenceKeyShareName.FindABeer.ToString());
        }

        /// <summary>
        /// Fetches ratings without forcing a refresh, copies them onto the base collection by
        /// beerId and reruns the filters; when no user is logged in it does nothing.
        /// </summary>
        public async Task UpdateBeerRatings()
        {
            if (UserAuthority.Current.IsLoggedIn)
            {
                var ratings = await loyaltyService.GetBeerRatings(false);
                if (ratings != null && ratings.Count > 0)
                {
                    foreach (var rating in ratings)
                    {
                        var listBeer = baseCollection.FirstOrDefault(b => b.beerId == rating.Key);
                        if (listBeer != null)
                        {
                            listBeer.ratingState = rating.Value;
                        }
                    }
                }
                filterCollection();
            }
        }

        public void UpdateBeerRecord(Beer beer)
        {
            // Matches on id rather than beerId, copies only ratingState, and reruns the filters
            // even when no beer matched.
            var listBeer = baseCollection.FirstOrDefault(b => b.id == beer.id);
            if (listBeer != null)
            {
                listBeer.ratingState = beer.ratingState;
            }
            filterCollection();
        }

        #endregion Collection CRUD Methods
    }
}

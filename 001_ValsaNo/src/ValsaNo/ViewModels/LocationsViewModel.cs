/*
 * Loads store locations through the base collection view model and turns them into a list sorted
 * by distance plus a set of map pins. ExecuteLoadCollectionCommand fetches the main store list. In
 * Browser mode only, it also appends international and coming-soon stores, and each of those
 * fetches can fail without affecting the other. buildDisplayList then reads the device position,
 * stamps each store with its distance in miles, and on the main thread replaces displayCollection
 * and refills pinCollection. Selecting a store runs SelectStoreCommand, which by default makes
 * that store the app's current store.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using ValsaNo.Models;
using ValsaNo.Sensors;
using ValsaNo.Services;
using ValsaNo.Views;
using ValsaNo.Views.Locations;

namespace ValsaNo.ViewModels
{
    public class LocationsViewModel : BaseCollectionViewModel<Store, Store>
    {
        /// <summary>
        /// Holds the last known device position, or a fixed point on a virtual device. It is null
        /// when permission is missing or the lookup fails, and then every store distance becomes 0.
        /// </summary>
        private Location deviceLocation;
        private bool locationAvailable;

        /// <summary>
        /// Browser is the only mode that adds international and coming-soon stores to the loaded
        /// list.
        /// </summary>
        private LocationsPageMode pageMode;

        /// <summary>
        /// Bound to the map. It is cleared and refilled in place on the main thread rather than
        /// replaced, so the binding keeps the same instance.
        /// </summary>
        public ObservableCollection<Pin> pinCollection { get; set; } = new ObservableCollection<Pin>();
        public string ButtonText { get; set; }

        public Command SelectStoreCommand { get; set; }

        public bool LocationAvailable
        {
            get { return locationAvailable; }

            set
            {
                SetProperty(ref locationAvailable, value);
            }
        }

        public LocationsViewModel(LocationsPageMode  locationsPageMode, string buttonText = "SET AS CURRENT STORE", Command<Store>  selectCommand = null)
        {
            ButtonText = buttonText;
            // A command passed in by the caller replaces this default, which makes the tapped
            // store the current store.
            SelectStoreCommand = selectCommand ?? new Command<Store>((store) =>
               {
                   SetCurrentStore(store);
               });

            pageMode = locationsPageMode;

            noItemsString = "No locations are available at this time.";
            noNetworkString = "A network connection is required to view ZENVARIX Locations.";
            noMatchString = "Search result returned no locations.";
            // This is interpolated once, with the counts as they are at construction time.
            // buildDisplayList rebuilds it after each load.
            itemsCountString = $"Displaying {displayCount} locations of {totalCount} total.";
            refreshDeniedString = "You cannot pull an updated list of locations without an internet connection";
        }

        protected override async Task<IEnumerable<Store>> ExecuteLoadCollectionCommand(bool forceRefresh = false)
        {
            IEnumerable<Store> stores = await storeService.GetStoresAsync(forceRefresh);
            
            if(pageMode == LocationsPageMode.Browser)
            {
                //Try to download international stores
                try
                {
                    // A failure here is logged and skipped, so the main store list still shows,
                    // and the coming-soon fetch below is tried either way.
                    IEnumerable<Store>  international = await storeService.GetInternationalStoresAsync(forceRefresh);
                    stores = stores.Concat(international);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex, new Dictionary<string, string> {
                        { "ErrorLocation", "ValsaNo.ViewModels.LocationsViewModel.ExecuteLoadCollectionCommand() -> Failed to download international stores."}
                    });
                }

                //Try to download Coming Soon stores
                try
                {
                    IEnumerable<Store> comingSoon = await storeService.GetComingSoonStoresAsync(forceRefresh);
                    stores = stores.Concat(comingSoon);
                }
                catch(Exception ex)
                {
                    Crashes.TrackError(ex, new Dictionary<string, string> {
                        { "ErrorLocation", "ValsaNo.ViewModels.LocationsViewModel.ExecuteLoadCollectionCommand() -> Failed to download coming soon stores."}
                    });
                }
            }

            return stores;
        }

        /// <summary>
        /// Runs as async void, so callers do not wait for it, and the list and pins are published
        /// later through BeginInvokeOnMainThread. A null input leaves both collections as they
        /// were.
        /// </summary>
        protected override async void buildDisplayList(IEnumerable<Store> stores)
        {
            if (stores == null)
            {
                return;
            }
            //Get Current Location
            PermissionStatus locationStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            // Restricted is treated like Granted. Any other status, or an exception from the
            // lookup, leaves the position null.
            if (locationStatus == PermissionStatus.Granted || locationStatus == PermissionStatus.Restricted)
            {
                try
                {
                    deviceLocation = await Geolocation.GetLastKnownLocationAsync();
                }
                catch (Exception)
                {
                    deviceLocation = null;
                }
            }
            else
            {
                deviceLocation = null;
            }

            //Set a dummy location on a simulator or emulator to make sure that locations aren't all 0.
            if (deviceLocation == null && DeviceInfo.DeviceType == DeviceType.Virtual)
            {
                deviceLocation = new Location { Latitude = 28.0480833, Longitude = -82.5857645 };
            }

            LocationAvailable = deviceLocation != null;

            //Get Distance from current location for each and order results
            foreach (Store store in stores)
            {
                // Without a position every store gets 0.0, so the ordering below falls back to
                // store name alone.
                store.storeDistance = deviceLocation != null ? Location.CalculateDistance(deviceLocation, store.latitude, store.longitude, DistanceUnits.Miles) : 0.0;
            }

            // Keeps only stores with storeId above 0 and sorts them by distance, then name. For
            // example, stores at 2.1 and 0.4 miles list the 0.4 one first. The count text is
            // rebuilt here so it matches the new collection.
            Device.BeginInvokeOnMainThread(() =>
            {
                //Set Display Collection
                displayCollection = new ObservableCollection<Store>(stores.Where(s => s.storeId > 0).OrderBy(s => s.storeDistance).ThenBy(s => s.storeName));
                itemsCountString = $"Displaying {displayCount} locations of {totalCount} total.";
                OnPropertyChanged("displayCollection");
                OnPropertyChanged("displayCount");
                OnPropertyChanged("listEmpty");
                OnPropertyChanged("NoResultsLanguage");
            });


            //Set Pin Collection
            List<int> visitedLocations = new List<int> { };
            // Visited stores come from the loyalty profile only when the user is logged in. Any
            // failure leaves the list empty, and pins then use the other icons.
            if (UserAuthority.Current.IsLoggedIn)
            {
                try
                {
                    LoyaltyProfile profile = await loyaltyService.GetProfileAsync();
                    if (profile != null)
                        visitedLocations = profile.visitedStores.Select(s => s.storeId).ToList();
                }
                catch { }
            }

            // A store gets a pin only if it has a location and is open, is marked coming soon, or
            // has a negative id. The icon choice ranks visited above coming soon above the plain
            // marker. This is a deferred LINQ query, so the filtering and Pin creation run inside
            // the main-thread loop below.
            IEnumerable<Pin> pins = stores.Where(s => s.hasLocation && (s.isOpen || s.displayComingSoon || s.id < 0)).Select(s => {
                string iconUrl;
                if (visitedLocations.Contains(s.storeId)) iconUrl = "marker_visited.png";
                else if (s.displayComingSoon) iconUrl = "marker_comingsoon.png";
                else iconUrl = "marker.png";

                // Stores with storeId above 0 show addressString, others show address, and Tag
                // carries storeId so a tapped pin can be matched to its store.
                return new Pin
                {
                    Type = PinType.Place,
                    Label = s.storeName,
                    Address = s.storeId > 0 ? s.addressString : s.address,
                    Position = new Position(s.latitude, s.longitude),
                    Icon = BitmapDescriptorFactory.FromBundle(iconUrl),
                    Tag = s.storeId
                };
            });

            Device.BeginInvokeOnMainThread(() =>
            {
                //Set Pin Collection on MapView
                pinCollection.Clear();
                foreach (Pin pin in pins)
                    pinCollection.Add(pin);
            });
        }

        public void UpdateLocation()
        {
            filterCollection();
        }

        internal Store GetStore(int storeId)
        {
            return GetElementById(storeId);
        }

        internal void SetCurrentStore(Store store)
        {
            App.SetCurrentStore(store);
        }
    }
}

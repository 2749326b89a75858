/*
 * Checks the device's last known location against the store list and, when some store lies within
 * a mile threshold while the current store does not, shows a popup offering to switch the current
 * store. CheckLocation is the entry point: it gates on the sensor flag and a 30-minute cooldown,
 * reads the location on the main thread, then runs CheckStoreDistances on a background task.
 * Static fields (enabled flag, last presentation time, pending popup) are shared by every call.
 * GetClosestLocation separately resolves to the nearest store, or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using ValsaNo.Models;
using ValsaNo.Services;
using ValsaNo.ViewModels;
using ValsaNo.Views.Shared.Modals;
using Xamarin.Forms;

namespace ValsaNo.Sensors
{
    public class LocationDetector
    {
        /// <summary>
        /// Resolved on every access, falling back to a new instance when no registered one is
        /// returned.
        /// </summary>
        protected static StoreService storeService
        {
            get
            {
                return DependencyService.Get<StoreService>() ?? new StoreService();
            }
        }

        private static bool sensorEnabled = true;

        /// <summary>
        /// Radius in miles, used both to keep the current store when it is still near and to choose
        /// a store to offer.
        /// </summary>
        private static double nearbyMileThreshold = 3;

        /// <summary>
        /// Non-null while a popup is pending; it stops further checks until one of that popup's
        /// callbacks clears it.
        /// </summary>
        private static PopupPage lastPopup = null;

        public LocationDetector()
        {
        }

        public void Init()
        {
        }

        public static void ToggleSensor(bool state)
        {
            sensorEnabled = state;
        }

        /// <summary>
        /// MinValue lets the very first check pass the cooldown.
        /// </summary>
        private static DateTime lastPresentation = DateTime.MinValue;

        public static void CheckLocation(int delay)
        {
            // Example: after a presentation at 10:00, a call at 10:20 does nothing, while one at
            // 10:31 proceeds.
            if (sensorEnabled && DateTime.Now - lastPresentation > TimeSpan.FromMinutes(30))
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        // Exceptions from this lookup or from the awaited store check end up in
                        // the empty catch below.
                        var deviceLocation = await Xamarin.Essentials.Geolocation.GetLastKnownLocationAsync();
                        if (deviceLocation != null)
                        {
                            await Task.Run(async () =>
                            {
                                await CheckStoreDistances(deviceLocation, delay);
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        // Unable to get location
                    }
                });
        }

        public static async Task<Store> GetClosestLocation()
        {
            // The result comes through the completion source because the real work runs in a
            // main-thread callback; awaiting StartNew only waits until that callback is queued.
            TaskCompletionSource<Store> tcs = new TaskCompletionSource<Store>();
            await Task.Factory.StartNew(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        var deviceLocation = await Xamarin.Essentials.Geolocation.GetLastKnownLocationAsync();
                        if (deviceLocation != null)
                        {
                            var stores = await storeService.GetStoresAsync(false);
                            Store closest = null;
                            // Starting at MaxValue makes the first store the closest; with no
                            // stores the result stays null.
                            var closestDistance = double.MaxValue;
                            foreach (var store in stores)
                            {
                                var distance = Xamarin.Essentials.Location.CalculateDistance(deviceLocation, store.latitude, store.longitude, Xamarin.Essentials.DistanceUnits.Miles);
                                // Strict less-than keeps the earlier store when distances tie.
                                if (distance < closestDistance)
                                {
                                    closestDistance = distance;
                                    closest = store;
                                }
                            }

                            tcs.SetResult(closest);
                        }
                        else
                        {
                            tcs.SetResult(null);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures resolve to null instead of faulting the returned task.
                        tcs.SetResult(null);
                    }
                });
            });
            return await tcs.Task;
        }

        private static async Task CheckStoreDistances(Xamarin.Essentials.Location currentLocation, int delay)
        {
            if (lastPopup != null)
                return;

            IEnumerable<Store> stores = new List<Store>();
            Store currentStore = null;
            try
            {
                stores = await storeService.GetStoresAsync(false);
            }
            catch
            {
                // If the stores cannot be loaded, the check ends without a popup.
                return;
            }

            if (App.currentStoreId > 0)
                currentStore = stores.FirstOrDefault(s => s.id == App.currentStoreId);
            // Example: with the 3-mile threshold, a current store 2.5 miles away ends the check
            // here and nothing is offered.
            if (currentStore != null && (Xamarin.Essentials.Location.CalculateDistance(currentLocation, currentStore.latitude, currentStore.longitude, Xamarin.Essentials.DistanceUnits.Miles) <= nearbyMileThreshold))
                return;

            foreach (var store in stores)
                if (Xamarin.Essentials.Location.CalculateDistance(currentLocation, store.latitude, store.longitude, Xamarin.Essentials.DistanceUnits.Miles) <= nearbyMileThreshold)
                {
                    // The cooldown is stamped before the claim below, so it is set even when the
                    // claim fails.
                    lastPresentation = DateTime.Now;
                    PopupPage page = new PopupPage(new PopupConfig(PopupType.ConfirmationDialog, null, "Welcome to ZENVARIX " + store.storeName + "!\n\n Would you like to change your current store to " + store.storeName + " now?", "NOT NOW", null, "CHANGE IT!",
                        () =>
                        {
                            lastPopup = null;
                        },
                        () =>
                        {
                            lastPopup = null;
                            App.SetCurrentStore(store);
                        },
                        true,
                        false));

                    // Sets lastPopup only if it is still null; if another check set it first, this
                    // one returns without showing its page.
                    if (Interlocked.CompareExchange(ref lastPopup, page, null) != null)
                        return;


                    // The delay is in milliseconds and runs before the page is pushed on the main
                    // thread.
                    await Task.Delay(delay);

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await PopupNavigation.Instance.PushAsync(page);
                    });
                    // Only the first store in list order that lies within the threshold is
                    // offered.
                    break;
                }
        }
    }
}

/*
 * Sets up the app: it scales font resources from the saved text size, loads config.json from the
 * app package, registers the services and sensors, imports legacy 3.x settings on the first launch
 * ever, and then shows the main page. OnStart starts App Center, preloads tile metadata, and
 * subscribes to "LocationChanged" so the tab tiles refresh when the store changes. The chosen
 * store lives in the "CurrentStore" Preferences share. SetCurrentStore and the legacy import write
 * it, and the static properties read it back. OnSleep and OnResume switch the shake and network
 * sensors off and on.
 */
using AdvancedTimer.Forms.Plugin.Abstractions;
using FFImageLoading.Forms;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MonkeyCache.SQLite;
using Newtonsoft.Json;
using Plugin.Calendars;
using Syncfusion.Licensing;
using Syncfusion.SfGauge.XForms;
using ValsaNo.Models;
using ValsaNo.Sensors;
using ValsaNo.Services;
using ValsaNo.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.GoogleMaps;

using LoyaltyAuthRefreshRequest = ValsaNo.Models.LoyaltyAuthRefreshRequest;
using Store = ValsaNo.Models.Store;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace ValsaNo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Xamarin.Forms.Application
    {
        #region(Fields)
        private const string _debugCategory = "App";
        #endregion

        #region(Objects)
        /// <summary>
        /// Read from the app package, not from app data, by the constructor's load task.
        /// </summary>
        private const string configFilename = "config.json";

        /// <summary>
        /// Stays null if opening or parsing config.json fails, and then the Syncfusion license is
        /// not registered.
        /// </summary>
        internal static AppConfiguration Configuration { get; set; }
        #endregion

        #region(Properties)
        /// <summary>
        /// -1 means no store has been chosen, and it is also the value when the key was never
        /// written.
        /// </summary>
        public static int currentStoreId
        {
            get
            {
                return Preferences.Get("CurrentStoreID", -1, "CurrentStore");
            }
        }

        /// <summary>
        /// Returns "" when no store is chosen, even if a name is stored. For example,
        /// SetCurrentStore(null) stores "PriveNo" with id -1, so this yields "".
        /// </summary>
        public static string currentStoreName
        {
            get
            {
                if (currentStoreId <= -1)
                {
                    return string.Empty;
                }
                return Preferences.Get("CurrentStoreName", string.Empty, "CurrentStore");
            }
        }

        /// <summary>
        /// Defaults to true when nothing has been saved.
        /// </summary>
        public static bool currentStoreDisplayPrices
        {
            get
            {
                return Preferences.Get("CurrentStorePrices", true, "CurrentStore");
            }
        }

        public static string currentStoreLegalText
        {
            get
            {
                return Preferences.Get("CurrentStoreLegal", string.Empty, "CurrentStore");
            }
        }

        /// <summary>
        /// Holds the store JSON written by SetCurrentStore or OnStart. A missing, blank or
        /// unparsable value returns null, and OnStart then fetches the store again on a version's
        /// first launch.
        /// </summary>
        public static Models.Store currentStoreCache
        {
            get
            {
                try
                {
                    string _cacheJson = Preferences.Get("CurrentStoreCache", null, "CurrentStore");
                    if (string.IsNullOrWhiteSpace(_cacheJson))
                    {
                        return null;
                    }
                    return JsonConvert.DeserializeObject<Store>(_cacheJson);
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// True only for full internet access, so local or constrained access counts as offline.
        /// </summary>
        public static bool currentNetworkState
        {
            get
            {
                return Connectivity.NetworkAccess == NetworkAccess.Internet;
            }
        }
        #endregion

        public App()
        {
            InitializeComponent();

            // the text size chosen in Settings: Automatic keeps the default sizes
            int uiSize = Preferences.Get(PreferenceKeySettings.UISize.ToString(), -1, PreferenceKeyShareName.Settings.ToString());
            // Unset (-1) or zero leaves the XAML sizes unchanged.
            if (uiSize > 0)
            {
                // Values 1, 2 and 3 pick 0.85, 1.0 and 1.2. For example, 3 turns a FontSize
                // resource of 14 into 16.8.
                double scale = new[] { 0.85, 1.0, 1.2 }[uiSize - 1];
                Resources["Scale"] = scale;
                // ToList copies the matching keys first, so Resources is not enumerated while it
                // is written, and each FontSize entry must be a boxed double for the cast to work.
                foreach (string key in Resources.Keys.Where(k => k.StartsWith("FontSize")).ToList())
                {
                    Resources[key] = (double)Resources[key] * scale;
                }
            }

            // The file is read on a pool thread, and the constructor polls every 100 ms until the
            // task finishes, so Configuration is set before the license and services below.
            Task<bool> _configLoadTask = Task.Run(async () =>
            {
                try
                {
                    using (Stream streamContent = await Xamarin.Essentials.FileSystem.OpenAppPackageFileAsync(App.configFilename))
                    using (StreamReader streamReader = new StreamReader(streamContent))
                    {
                        Configuration = Newtonsoft.Json.JsonConvert.DeserializeObject<AppConfiguration>(await streamReader.ReadToEndAsync());
                    }
                }
                catch (Exception)
                {
                    // couldn't update config...
                    return false;
                }

                return true;
            });

            // block while config load completes
            do { Thread.Sleep(100); } while (!_configLoadTask.IsCompleted);

            // False means the read or parse threw, so Configuration was not assigned.
            if (_configLoadTask.Result)
            {
                SyncfusionLicenseProvider.RegisterLicense(App.Configuration.SyncFusionLicenseKey);
            }

            // setup service layer
            DependencyService.Register<BeerMetadataService>();
            // Registered here so that the DependencyService.Get calls in OnStart and
            // SetCurrentStore find them; those calls also fall back to a new StoreService.
            DependencyService.Register<StoreService>();
            DependencyService.Register<LoyaltyService>();
            DependencyService.Register<LoyaltyMetadataService>();
            DependencyService.Register<ConfigurationService>();

            // create shake detector for new launcher beer feature
            ShakeDetector detector = new ShakeDetector();
            // The instance stays local; later on/off switching goes through the static
            // ToggleSensor in OnSleep and OnResume.
            detector.Init();

            // create network speed detector
            NetworkDetector networkDetector = new NetworkDetector();
            networkDetector.Init();

            // Track has to run before the IsFirstLaunch properties below are read.
            VersionTracking.Track();

            // check for legacy 3.x settings from a background
            if (VersionTracking.IsFirstLaunchForCurrentVersion && VersionTracking.IsFirstLaunchEver
                && Xamarin.Forms.Application.Current.Properties.ContainsKey("CurrentUserSettings"))
            {
                try
                {
                    // The legacy settings are a JSON string stored in Application.Properties under
                    // "CurrentUserSettings".
                    ImportedSettings fromThreeX = JsonConvert.DeserializeObject<ImportedSettings>(Xamarin.Forms.Application.Current.Properties["CurrentUserSettings"] as string);

                    if (fromThreeX.CurrentLocation != null)
                    {
                        int storeId = -1;
                        // If storeId does not parse, TryParse sets storeId to 0, so 0 is stored
                        // rather than -1.
                        int.TryParse(fromThreeX.CurrentLocation.storeId, out storeId);
                        Preferences.Set("CurrentStoreID", storeId, "CurrentStore");
                        Preferences.Set("CurrentStoreName", fromThreeX.CurrentLocation.storeName ?? string.Empty, "CurrentStore");
                        // A missing displayPrices imports as true, which matches the
                        // currentStoreDisplayPrices default.
                        Preferences.Set("CurrentStorePrices", fromThreeX.CurrentLocation.displayPrices ?? true, "CurrentStore");
                    }

                    if (fromThreeX.LoyaltyAccount != null && fromThreeX.LoyaltyAccount.AuthToken != null)
                    {
                        // Only the username and refresh token are carried over, and RefreshAsync
                        // uses them to sign in again.
                        LoyaltyAuthRefreshRequest request = new LoyaltyAuthRefreshRequest()
                        {
                            username = fromThreeX.LoyaltyAccount.AuthToken.username,
                            refreshToken = fromThreeX.LoyaltyAccount.AuthToken.refreshToken
                        };

                        // This task is not awaited, so MainPage is set at once, and
                        // "LoyaltyUserLoggedIn" is sent only after RefreshAsync returns.
                        Task.Run(async () =>
                        {
                            await UserAuthority.Current.RefreshAsync(request);
                            MessagingCenter.Send<UserAuthority>(UserAuthority.Current, "LoyaltyUserLoggedIn");
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the import is reported to App Center Crashes and does not
                    // stop startup.
                    Crashes.TrackError(ex, new Dictionary<string, string>() { { "ErrorLocation", "ValsaNo.App.Onstart();" }, { "ErrorName", "3.x data import process failed." } });
                }
            }

            // Set last, so the page sees the imported store preferences.
            MainPage = new ValsaNo.Views.MainPage();
        }

        /// <summary>
        /// async void, so the first await returns control to Xamarin.Forms before the subscription
        /// and store refresh below run.
        /// </summary>
        protected override async void OnStart()
        {
            AppCenter.Start("ios={ios-app-secret};" + "android={android-app-secret}",
                typeof(Analytics), typeof(Crashes));

            VersionTracking.Track();

            // speculative load of app tile data
            try
            {
                // this force-feeds the call to the local database, optionally bypassing the timer
                BeerMetadataService beerService = new BeerMetadataService();
                // Awaited before the "LocationChanged" subscription, and a failure only skips the
                // preload.
                await beerService.GetAllMedatataSpeculative();
            }
            catch
            {
                // no biggie. we'll get it next time
            }


            // setup default handler for when we change locations
            MessagingCenter.Subscribe<StoreService, Store>(this, "LocationChanged", (sender, store) =>
            {
                // user has changed store id, refresh the tile count for the new store
                // this will either make a network call (because a store has been set this install) or get it from the device cache
                MainTabBar tabBar = App.Current.MainPage as MainTabBar;
                // The handler does nothing unless the current main page is a MainTabBar.
                if (tabBar == null) return;
                TapTileService tileService = new TapTileService();

                // Refreshes the tile count before the three tabs are updated from it.
                tileService.GetTapTileCount(tileRefresh: true);

                tileService.SetTileOnUX(tabBar.TabDrafts, "Taps");
                tileService.SetTileOnUX(tabBar.TabPastGoods, "Popular");
                tileService.SetTileOnUX(tabBar.TabCurrentGoods, "");
            });

            // get store if there is one chosen, else do nothing
            StoreService ss = DependencyService.Get<StoreService>() ?? new StoreService();

            // Any stored id except -1 counts as chosen, including a 0 left by the legacy import.
            if (currentStoreId != -1)
            {
                // if user has a store, refresh location
                LocationDetector.CheckLocation(750);

                // refresh store data
                ss.RefreshCurrentStore();
            }

            // The cache is filled at most on the first launch of each version, and only when a
            // store is chosen and no readable cache exists.
            if (VersionTracking.IsFirstLaunchForCurrentVersion && currentStoreId != -1 && currentStoreCache == null)
            {
                try
                {
                    Store store = await ss.GetStoreAsync(currentStoreId, true);
                    // Its serialized form goes to the same key that currentStoreCache reads.
                    Preferences.Set("CurrentStoreCache", JsonConvert.SerializeObject(store), "CurrentStore");
                }
                catch
                {
                    // that's ok. we'll get it next time
                }
            }
        }

        protected override void OnSleep()
        {
            // Paired with the calls in OnResume that switch the sensors back on.
            ShakeDetector.ToggleSensor(false);
            NetworkDetector.ToggleSensor(false);
        }

        protected override void OnResume()
        {
            ShakeDetector.ToggleSensor();
            // Called with no argument to turn the sensors back on after OnSleep passed false.
            NetworkDetector.ToggleSensor();

            // check distance on physical devices only
            if (DeviceInfo.DeviceType != DeviceType.Virtual)
            {
                // Skipped on emulators and simulators.
                LocationDetector.CheckLocation(750);
            }
        }

        /// <summary>
        /// All five store preferences are rewritten on every call. A null store clears the id to
        /// -1, stores "PriveNo" as the name, defaults prices to true, and serializes the cache as
        /// JSON null, which currentStoreCache reads back as null.
        /// </summary>
        public static void SetCurrentStore(Store store)
        {
            // the sameness is checked during people setting the store: the same store only refreshes its saved details
            bool sameStore = store != null && store.isCurrentStore == true;

            Preferences.Set("CurrentStoreID", store?.storeId ?? -1, "CurrentStore");
            Preferences.Set("CurrentStoreName", store?.storeName ?? "PriveNo", "CurrentStore");
            Preferences.Set("CurrentStorePrices", store?.displayPrices ?? true, "CurrentStore");
            Preferences.Set("CurrentStoreLegal", store?.legalText, "CurrentStore");
            Preferences.Set("CurrentStoreCache", JsonConvert.SerializeObject(store), "CurrentStore");
            // Re-selecting the current store only updates its saved details, with no broadcast.
            if (sameStore) return;

            StoreService store_service = DependencyService.Get<StoreService>() ?? new StoreService();
            // Fires the OnStart subscription, which refreshes the tap tiles for the new store; a
            // null store is sent as-is.
            MessagingCenter.Send(store_service, "LocationChanged", store);
        }
    }
}

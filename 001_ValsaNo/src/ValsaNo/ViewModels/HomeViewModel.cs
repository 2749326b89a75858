/*
 * Feeds the home page its marketing tiles and its alerts, split by severity, and whether a loyalty
 * member is signed in. The constructor starts a load without awaiting it. It also subscribes to
 * the login and logout messages, so IsLoggedIn follows the member's state between loads.
 * UpdateLists replaces each list with a new instance so that bindings refresh, and it marks the
 * model initialized whether or not the load worked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using ValsaNo.Models;
using ValsaNo.Services;
using Xamarin.Forms;

namespace ValsaNo.ViewModels
{
    public class HomeViewModel : BaseViewModel
    {
        List<MarketingTile> marketingTiles = new List<MarketingTile>();
        List<MarketingTile> criticalTiles = new List<MarketingTile>();
        List<AppAlert> criticalAlerts = new List<AppAlert>();
        List<AppAlert> warningAlerts = new List<AppAlert>();
        List<AppAlert> infoAlerts = new List<AppAlert>();
        bool isLoggedIn;

        public ConfigurationService configurationService => DependencyService.Get<ConfigurationService>() ?? new ConfigurationService();

        public ICommand ShortcutCommand { get; set; }
        public ICommand ViewTileCommand { get; set; }
        public ICommand ViewAlertCommand { get; set; }

        public List<MarketingTile> MarketingTiles { get { return marketingTiles; } set { SetProperty(ref marketingTiles, value); } }
        public List<MarketingTile> CriticalTiles { get { return criticalTiles; } set { SetProperty(ref criticalTiles, value); } }
        public List<AppAlert> CriticalAlerts { get { return criticalAlerts; } set { SetProperty(ref criticalAlerts, value); } }
        public List<AppAlert> WarningAlerts { get { return warningAlerts; } set { SetProperty(ref warningAlerts, value); } }
        public List<AppAlert> InfoAlerts { get { return infoAlerts; } set { SetProperty(ref infoAlerts, value); } }
        public bool IsLoggedIn { get { return isLoggedIn; } set { SetProperty(ref isLoggedIn, value); } }

        public HomeViewModel()
        {
            Title = "Home";
            IsLoggedIn = UserAuthority.Current.IsLoggedIn;

            MessagingCenter.Subscribe<UserAuthority>(this, "LoyaltyUserLoggedIn", (sender) => IsLoggedIn = true);
            MessagingCenter.Subscribe<UserAuthority>(this, "LoyaltyUserLoggedOut", (sender) => IsLoggedIn = false);

            // Fire-and-forget: UpdateLists catches its own failures, so the discarded task does
            // not carry the load's exception.
            _ = UpdateLists();
        }

        /// <summary>
        /// Loads the marketing tiles (GET /Configuration/HomeTiles) and alerts (GET /Configuration/Alerts) and sorts them into the home page's blocks by severity
        /// </summary>
        public async Task UpdateLists(bool forceRefresh = false)
        {
            try
            {
                // A null result from either call becomes an empty list. Tiles are sorted by
                // ordinal before they are split, and Where and Except keep that order.
                var tiles = (await configurationService.GetMarketingTilesAsync(forceRefresh))?.OrderBy(t => t.ordinal).ToList() ?? new List<MarketingTile>();
                var alerts = (await configurationService.GetAlertsAsync(forceRefresh))?.ToList() ?? new List<AppAlert>();

                // The lists are assigned only after both loads succeed, so a failure in either one
                // leaves the previous lists on screen.
                CriticalTiles = tiles.Where(t => IsSeverity(t.severity, "critical")).ToList();
                MarketingTiles = tiles.Except(CriticalTiles).ToList();
                CriticalAlerts = alerts.Where(a => IsSeverity(a.severity, "critical")).ToList();
                WarningAlerts = alerts.Where(a => IsSeverity(a.severity, "warning")).ToList();
                // Info takes whatever is neither critical nor warning, including null or unknown
                // severities. For example, severities Critical, warning, info and null give lists
                // of one, one and two.
                InfoAlerts = alerts.Except(CriticalAlerts).Except(WarningAlerts).ToList();
                IsLoggedIn = UserAuthority.Current.IsLoggedIn;
                NetworkError = false;
            }
            catch (Exception ex)
            {
                // The lists keep their last values, and only the flag and the crash report change.
                NetworkError = true;
                Crashes.TrackError(ex, new Dictionary<string, string> {
                    { "ErrorLocation", "ValsaNo.ViewModels.HomeViewModel.UpdateLists()"}
                });
            }
            finally
            {
                IsInitialized = true;
            }
        }

        /// <summary>
        /// Gets the member's single sign-on ordering link for the current store (GET /Loyalty/OrderLink/{storeId}/olo)
        /// </summary>
        public Task<OrderLink> GetOloOrderingUrl()
        {
            return loyaltyService.GetOLOrOrderingUrlAsync(App.currentStoreId);
        }

        /// <summary>
        /// Uses a case-insensitive ordinal match, so "CRITICAL" counts as critical. A null severity
        /// matches no level.
        /// </summary>
        static bool IsSeverity(string severity, string level)
        {
            return string.Equals(severity, level, StringComparison.OrdinalIgnoreCase);
        }
    }
}

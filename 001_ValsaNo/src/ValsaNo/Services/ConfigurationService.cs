/*
 * Reads two short-lived lists from the configuration client, the marketing tiles and the app
 * alerts, each through ApiRequestAsync under its own key with a cacheMinutes value of 30.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ValsaNo.Models;
using Xamarin.Forms;

namespace ValsaNo.Services
{
    public class ConfigurationService : BaseService<IConfigurationService>
    {
        public ConfigurationService() : base(false)
        { }
        
        /// <summary>
        /// get list of Not so hidden marketing panels.
        /// </summary>
        /// <returns>async list of marketing panels.</returns>
        public async Task<IEnumerable<MarketingTile>> GetMarketingTilesAsync(bool forceRefresh = false)
        {
            return await ApiRequestAsync<IEnumerable<MarketingTile>>(serviceClient.GetService().GetMarketingTiles(), "MarketingTiles", cacheMinutes: 30, forceRefresh: forceRefresh);
        }
        public async Task<IEnumerable<AppAlert>> GetAlertsAsync(bool forceRefresh = false)
        {
            // This uses the same 30-minute setting as the tiles but its own key, AppAlerts, so
            // each list's forceRefresh applies only to that list.
            return await ApiRequestAsync<IEnumerable<AppAlert>>(serviceClient.GetService().GetAlerts(), "AppAlerts", cacheMinutes: 30, forceRefresh: forceRefresh);
        }
    }
}

using System.Collections.Generic;
using MonkeyCache.SQLite;
using ValsaNo.Models;
using Xamarin.Forms;

namespace ValsaNo.Services
{
    /// <summary>
    /// Labels the tabs of the main tab bar with the number of beers the current store has (from the cached beer list)
    /// </summary>
    public class TapTileService
    {
        public int TileCount { get; private set; }

        public int GetTapTileCount(bool tileRefresh = false)
        {
            string key = $"StoreBeers{App.currentStoreId}";
            if (tileRefresh || TileCount == 0)
                TileCount = Barrel.Current.Exists(key) ? Barrel.Current.Get<List<Beer>>(key)?.Count ?? 0 : 0;
            return TileCount;
        }

        public void SetTileOnUX(Page tab, string label)
        {
            if (tab != null)
                tab.Title = string.IsNullOrEmpty(label) || TileCount == 0 ? label : $"{label} ({TileCount})";
        }
    }
}

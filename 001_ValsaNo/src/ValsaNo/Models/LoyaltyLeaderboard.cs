using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ValsaNo.Models
{
    /// <summary>
    /// One leaderboard of the beer profile: the top three on the podium, the rest of the ranks after a break
    /// </summary>
    public class LoyaltyLeaderboard
    {
        public string Title { get; set; }
        public List<LoyaltyLeaderboardEntry> Podium { get; set; }
        public List<LoyaltyLeaderboardEntry> NearMe { get; set; }
        public bool ShowBreak => NearMe.Count > 0;

        public LoyaltyLeaderboard(string title, IEnumerable<LoyaltyLeaderboardEntry> entries)
        {
            Title = title;
            // Null entries give two empty lists, so ShowBreak is false. Seven ranked entries give
            // a podium of 3 and 4 near me.
            var ranked = entries?.OrderBy(e => e.rank).ToList() ?? new List<LoyaltyLeaderboardEntry>();
            Podium = ranked.Take(3).ToList();
            NearMe = ranked.Skip(3).ToList();
        }
    }

    /// <summary>
    /// A page dot under the leaderboards
    /// </summary>
    public class LeaderboardPageIndicator : SelectableListItem
    {
        public int page { get; set; }

        public LeaderboardPageIndicator()
        {
            // DotColor is computed, so its change must be announced whenever IsSelected changes.
            PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(IsSelected)) OnPropertyChanged(nameof(DotColor)); };
        }

        public Color DotColor => ResourceColor(IsSelected ? "Accent" : "BgOverlay2", Color.Default);
    }
}

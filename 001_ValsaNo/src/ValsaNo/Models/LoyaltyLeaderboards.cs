using System.Collections.Generic;

namespace ValsaNo.Models
{
    /// <summary>
    /// Points leaderboards of the current store, the member's home store and all stores
    /// </summary>
    public class LoyaltyLeaderboards
    {
        public List<LoyaltyLeaderboardEntry> current { get; set; }
        public List<LoyaltyLeaderboardEntry> home { get; set; }
        public List<LoyaltyLeaderboardEntry> global { get; set; }
    }

    public class LoyaltyLeaderboardEntry : SelectableListItem
    {
        public int rank { get; set; }
        public string name { get; set; }
        public int points { get; set; }
    }
}

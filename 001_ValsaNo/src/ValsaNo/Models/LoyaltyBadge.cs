/*
 * Models a loyalty badge with tiered levels and merges a member's progress into it. Each level
 * carries its threshold in progressMax, and the computed properties derive the current level, the
 * top threshold, the latest achievement and the image URL from those levels and currentProgress.
 * setMemberData copies a LoyaltyMemberBadge's progress and per-level achievement dates onto the
 * matching levels, so the derived values reflect the member only after it has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Forms;

namespace ValsaNo.Models
{
    public class LoyaltyBadge : SelectableListItem, ICollectionModel
    {
        public Guid badgeId { get; set; }
        public string badgeTitle { get; set; }
        public string description { get; set; }
        public bool hidden { get; set; }
        public int currentProgress { get; set; }
        public string progressUnit { get; set; }
        public string progressUnitPlural { get; set; }
        public string listType { get; set; }
        public IEnumerable<LoyaltyBadgeLevel> levels { get; set; }

        /// <summary>
        /// Takes the highest-threshold level that has an achievement date; gives an empty string
        /// when no level has one.
        /// </summary>
        public string currentLevelName { get { return levels?.OrderByDescending(l => l.progressMax)?.FirstOrDefault(l => l.achievedOn != null)?.levelTitle ?? ""; } }
        /// <summary>
        /// Counts the thresholds reached: progress 30 with thresholds 10, 25 and 50 gives 2.
        /// </summary>
        public int currentLevel { get { return levels?.Where(l => currentProgress >= l.progressMax)?.Count() ?? 0; } }
        /// <summary>
        /// The nullable cast makes an empty level list yield null instead of throwing, so the
        /// result falls back to 1.
        /// </summary>
        public int progressMax { get { return levels?.Max(l => (int?)l.progressMax) ?? 1; } }
        public DateTime? achievedOn { get { return levels?.OrderByDescending(l => l.progressMax)?.FirstOrDefault(l => l.achievedOn != null)?.achievedOn; } }
        public string achievementString { get { return achievedOn != null ? $"{currentLevelName} Achieved On: {achievedOn.Value.ToString("MM/dd/yyyy")}" : null; } }
        /// <summary>
        /// The image path is keyed by badge id and by the count of levels reached, so it changes as
        /// progress crosses a threshold.
        /// </summary>
        public string badgeImageUrl { get { return $"https://media.example/loyalty/badges/{badgeId}-{currentLevel}-1.png"; } }

        public LoyaltyBadge()
        {
            defaultBgColorRef = "Bg";
        }

        /// <summary>
        /// Always -1, whatever the badge.
        /// </summary>
        public int id { get { return -1; } }

        public void setMemberData(LoyaltyMemberBadge memberBadge)
        {
            // Data for a different badge, or no data at all, is ignored.
            if (memberBadge == null || memberBadge.badgeId != badgeId) return;
            currentProgress = memberBadge.currentProgress;
            foreach (LoyaltyMemberBadgeLevel badgeLevel in memberBadge.levels ?? Enumerable.Empty<LoyaltyMemberBadgeLevel>())
            {
                // Levels are matched by badgeLevel number; SingleOrDefault throws if two levels
                // share one, and levels with no match keep their dates.
                LoyaltyBadgeLevel level = levels?.SingleOrDefault(l => l.badgeLevel == badgeLevel.badgeLevel);
                if (level != null) level.achievedOn = badgeLevel.achievedOn;
            }
        }
    }

    public class LoyaltyBadgeLevel
    {
        public int badgeLevel { get; set; }
        public int progressMax { get; set; }
        public string levelTitle { get; set; }
        public DateTime? achievedOn { get; set; }
    }

    public class LoyaltyMemberBadge
    {
        public Guid badgeId { get; set; }
        public int currentProgress { get; set; }
        public IEnumerable<LoyaltyMemberBadgeLevel> levels { get; set; }
    }

    public class LoyaltyMemberBadgeLevel
    {
        public int badgeLevel { get; set; }
        public DateTime? achievedOn { get; set; }
    }
}

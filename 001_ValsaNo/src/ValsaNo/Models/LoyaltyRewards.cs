/*
 * A member's rewards, split into upcoming and available lists, each with its progress toward the
 * reward.
 */
using System;
using System.Collections.Generic;

namespace ValsaNo.Models
{
    public class LoyaltyRewards
    {
        public List<LoyaltyReward> upcoming { get; set; } = new List<LoyaltyReward>();
        public List<LoyaltyReward> available { get; set; } = new List<LoyaltyReward>();
    }

    public class LoyaltyReward
    {
        public string rewardName { get; set; }
        public string label { get; set; }
        public string description { get; set; }
        public string descriptionShort { get; set; }
        public string imageUrl { get; set; }
        public string redeemable { get; set; }
        public double progress { get; set; }
        public double progressMax { get; set; }
        public string uom { get; set; }
        public DateTime? expiration { get; set; }
        public bool isUpcoming { get; set; }

        /// <summary>
        /// Capped at 1 for a progress bar: 30 of 50 gives 0.6, and 60 of 50 gives 1. A max of 0 or
        /// less gives 0 instead of Infinity or NaN.
        /// </summary>
        public double progressFraction => progressMax > 0 ? Math.Min(1, progress / progressMax) : 0;
    }
}

/*
 * Describes a promotional tile with its dates, display text, ordering and a new-item callout
 * chosen by tile type.
 */
using Newtonsoft.Json;
using System;

namespace ValsaNo.Models
{
    public class MarketingTile : SelectableListItem
    {
        public MarketingTileType type { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string buttonText { get; set; }
        public string bannerURL { get; set; }
        public DateTime startDate { get; set; }
        public DateTime endDate { get; set; }
        public int restrictionFlags { get; set; }
        public int ordinal { get; set; }
        public Object referenceObject { get; set; }
        public string severity { get; set; }

        /// <summary>
        /// True within seven days of startDate by the local clock; a start date in the future gives
        /// a negative span, which also counts as new.
        /// </summary>
        public bool isNewTile { get { return (DateTime.Now - startDate) <= TimeSpan.FromDays(7); } }
        public string newCallout
        {
            get
            {
                // Challenge and Delivery tiles get their own wording; every other type falls
                // through to the generic one.
                switch (type)
                {
                    case MarketingTileType.Challenge:
                        return "New Challenge!";
                    case MarketingTileType.Delivery:
                        return "New!";
                    default:
                        return "New Item!";
                }
            }
        }
    }
}

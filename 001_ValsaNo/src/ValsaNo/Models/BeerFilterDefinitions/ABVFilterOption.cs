/*
 * Holds one ABV range option whose test and tag come from its bounds and display name.
 */
using System;
using Xamarin.Forms;

namespace ValsaNo.Models.BeerFilterDefinitions
{
    public class ABVFilterOption : BeerFilterOption
    {
        public double minABV { get; set; }
        public double maxABV { get; set; }

        /// <summary>
        /// Strips spaces and the less-than sign, so "&lt; 4%" becomes "4%" and "4% - 6%" becomes
        /// "4%-6%".
        /// </summary>
        public override string optionTag { get { return name.Replace(" ","").Replace("<",""); } }

        public ABVFilterOption(int index, Command updateCommand, double min, double max, string displayName) : base(updateCommand)
        {
            id = index;
            minABV = min;
            maxABV = max;
            name = displayName;
            hasImage = false;
            imageUrl = null;
            isMultiSelect = true;
        }

        public override bool passFail(Beer beer)
        {
            // The range is half-open: a 6.0 beer passes 6-8 but not 4-6.
            return minABV <= beer.abv && beer.abv < maxABV;
        }
    }
}

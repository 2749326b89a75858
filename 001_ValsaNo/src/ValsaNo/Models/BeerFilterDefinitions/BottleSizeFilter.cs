/*
 * Defines the bottle-size filter, a multi-select filter with a clear option and three package
 * groups. It also defines the option type that decides whether a beer has a package in its group,
 * matching on package name text only.
 */
using System;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Linq;

namespace ValsaNo.Models.BeerFilterDefinitions
{
    public class BottleSizeFilter : BaseBeerFilter
    {
        public BottleSizeFilter(Command updateCommand,
            Command expandCommand)
            : base(updateCommand, expandCommand)
        {
            type = BeerFilterType.BottleSize;
            selectionMode = BeerFilterMode.MultiSelect;
            // Starts unavailable through the field; the collection's constructor later sets
            // IsAvailable again from its allowed list.
            isAvailable = false;
            name = "Beer Bottle Sizes";

            filterOptions = new ObservableCollection<BeerFilterOption>()
            {
                new BottleSizeFilterOption(-1, optionUpdated, BottleSizeGroup.smallBottles, "Clear Size Filter"),
                new BottleSizeFilterOption(0, optionUpdated, BottleSizeGroup.smallBottles, "Small Bottles (< 20oz)"),
                new BottleSizeFilterOption(1, optionUpdated, BottleSizeGroup.largeBotles, "Big Bottles (20oz +)"),
                new BottleSizeFilterOption(2, optionUpdated, BottleSizeGroup.cans, "Cans"),
            };
        }
    }

    public class BottleSizeFilterOption : BeerFilterOption
    {
        protected BottleSizeGroup value;

        public override string optionTag => "";

        public BottleSizeFilterOption(int index, Command updateCommand,
            BottleSizeGroup size, string displayName)
            : base(updateCommand)
        {
            id = index;
            value = size;
            name = displayName;
            hasImage = false;
            imageUrl = null;
            isMultiSelect = true;
        }

        /// <summary>
        /// A beer passes if any one of its packages fits the group. Names containing "draft" or
        /// "can", in any case, are never bottles, and a remaining name starting with "2" counts as
        /// big. For example, "22oz Bottle" is big, "12oz Bottle" is small and "355ml Can" is a can.
        /// Any other group value passes every beer.
        /// </summary>
        public override bool passFail(Beer beer)
        {
            switch (value)
            {
                case BottleSizeGroup.smallBottles:
                    return beer.packages.Any(p => !p.packageName.ToLower().Contains("draft") && !p.packageName.ToLower().Contains("can") && !p.packageName.StartsWith("2"));
                case BottleSizeGroup.largeBotles:
                    return beer.packages.Any(p => !p.packageName.ToLower().Contains("draft") && !p.packageName.ToLower().Contains("can") && p.packageName.StartsWith("2"));
                case BottleSizeGroup.cans:
                    return beer.packages.Any(p => p.packageName.ToLower().Contains("can"));
            }
            return true;
        }
    }
}

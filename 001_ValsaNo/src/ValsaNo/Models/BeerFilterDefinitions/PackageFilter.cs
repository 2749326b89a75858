/*
 * Filters the beer list by package kind from the All / Drafts / Bottles tabs. A tab passes its
 * BeerPackageGroup to the one option; drafts or bottles selects it, while all leaves the filter
 * inactive, so the base FilterBeers returns the list unchanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace ValsaNo.Models.BeerFilterDefinitions
{
    /// <summary>
    /// The All / Drafts / Bottles tabs above the beer list: its one option is tapped with a BeerPackageGroup
    /// </summary>
    public class PackageFilter : BaseBeerFilter
    {
        public PackageFilter(Command updateCommand,
            Command expandCommand)
            : base(updateCommand, expandCommand)
        {
            type = BeerFilterType.Package;
            selectionMode = BeerFilterMode.Other;
            isAvailable = true;
            name = "Package";

            filterOptions = new ObservableCollection<BeerFilterOption>()
            {
                new PackageFilterOption(0, optionUpdated)
            };
        }

        /// <summary>
        /// Null, so the tab choice is not part of the saved filter values.
        /// </summary>
        public override string value => null;
    }

    public class PackageFilterOption : BeerFilterOption
    {
        public BeerPackageGroup value { get; set; } = BeerPackageGroup.all;

        public override string optionTag => value.ToString();

        public PackageFilterOption(int index, Command updateCommand)
            : base(updateCommand)
        {
            id = index;
            name = "Package";
            isMultiSelect = false;
        }

        protected override void tapped(object parameter)
        {
            if (parameter is BeerPackageGroup group) value = group;
            IsSelected = value == BeerPackageGroup.drafts || value == BeerPackageGroup.bottles;
        }

        public override bool passFail(Beer beer)
        {
            bool drafts = value == BeerPackageGroup.drafts;
            // Marks each package of the other kind unavailable; for example, bottles marks draft
            // packages. This method only ever clears IsAvailable, so it changes the beer's
            // packages as a side effect.
            foreach (Package package in (beer.packages ?? new List<Package>()).Where(p => p.isDraft != drafts))
            {
                package.IsAvailable = false;
            }
            // Passes when any package is still available; a beer with a null packages list fails.
            return beer.packages?.Any(p => p.IsAvailable) ?? false;
        }
    }
}

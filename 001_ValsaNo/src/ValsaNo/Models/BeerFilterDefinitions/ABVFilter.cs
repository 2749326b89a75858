/*
 * Defines the ABV filter: a multi-select set of alcohol-by-volume ranges, each an ABVFilterOption
 * wired to the base class's optionUpdated command, and a tag that sums up the current selection as
 * one range.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace ValsaNo.Models.BeerFilterDefinitions
{
    public class ABVFilter : BaseBeerFilter
    {
        public ABVFilter(Command updateCommand, Command expandCommand) : base(updateCommand, expandCommand)
        {
            type = BeerFilterType.ABV;
            selectionMode = BeerFilterMode.MultiSelect;
            isAvailable = true;
            name = "ABV";
            // Id -1 is the clear option, with both bounds -1; the top range uses 100 as its upper
            // limit.
            filterOptions = new ObservableCollection<BeerFilterOption>
            {
                new ABVFilterOption(-1, optionUpdated, -1, -1, "Clear ABV Filter"),
                new ABVFilterOption(0, optionUpdated, 0, 4, "< 4%"),
                new ABVFilterOption(1, optionUpdated, 4, 6, "4% - 6%"),
                new ABVFilterOption(2, optionUpdated, 6, 8, "6% - 8%"),
                new ABVFilterOption(3, optionUpdated, 8, 10, "8% - 10%"),
                new ABVFilterOption(4, optionUpdated, 10, 100, "10% +")
            };
        }

        protected override string getTagString()
        {
            // With no option selected this gives an empty string, and with one it gives that
            // option's display name.
            if (filterOptions.Count(fo => fo.IsSelected) <= 1) return filterOptions.FirstOrDefault(fo => fo.IsSelected)?.name ?? "";

            double min = filterOptions.Where(fo => fo.IsSelected).Select(fo => (fo as ABVFilterOption)).Min(fo => fo.minABV);
            double max = filterOptions.Where(fo => fo.IsSelected).Select(fo => (fo as ABVFilterOption)).Max(fo => fo.maxABV);

            string label = $"{min}%-{max}%";
            // Selecting 8%-10% and 10%+ gives min 8 and max 100, so "8%-100%" is shown as
            // "8%-10%+".
            label = label.Replace("100%", "10%+");

            // A trailing star marks a gap: selecting 4%-6% and 8%-10% gives "4%-10%", and the
            // unselected 6%-8% inside that span adds the star.
            if (filterOptions.Any(fo => !fo.IsSelected && (fo as ABVFilterOption).minABV >= min && (fo as ABVFilterOption).maxABV <= max)) label += "*";

            return label;

        }
    }
}

/*
 * Filters the beer list by style, rebuilding its options from each new beer list through
 * refreshOptions. A saved selection can arrive before those options exist, so restore keeps its
 * ids for the next refresh to select. A beer passes when its styleId equals a selected option's
 * id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace ValsaNo.Models.BeerFilterDefinitions
{
    /// <summary>
    /// Filters on beer style; the options are the styles of the current beer list
    /// </summary>
    public class StyleFilter : BaseBeerFilter
    {
        /// <summary>
        /// Ids from the last restore, held until the next refreshOptions applies them and clears
        /// the list.
        /// </summary>
        List<int> savedIds = new List<int>();

        public StyleFilter(Command updateCommand,
            Command expandCommand)
            : base(updateCommand, expandCommand)
        {
            type = BeerFilterType.Style;
            selectionMode = BeerFilterMode.MultiSelect;
            isAvailable = true;
            name = "Style";

            filterOptions = new ObservableCollection<BeerFilterOption>()
            {
                new StyleFilterOption(-1, optionUpdated, "Clear Style Filter")
            };

            refreshOptions = new Command<Tuple<IEnumerable<Beer>, IEnumerable<BaseBeerFilter>>>(data =>
            {
                // Keeps the current selection across the rebuild and adds any ids still waiting
                // from a restore.
                var selectedIds = selectedOptions.Select(fo => fo.id).Concat(savedIds).ToList();
                // Builds one option per styleId among beers with a non-blank style, named after
                // the first beer of each group and sorted by name.
                var styles = (data.Item1 ?? Enumerable.Empty<Beer>())
                    .Where(b => !string.IsNullOrWhiteSpace(b.style))
                    .GroupBy(b => b.styleId)
                    .Select(g => new StyleFilterOption(g.Key, optionUpdated, g.First().style) { IsSelected = selectedIds.Contains(g.Key) })
                    .OrderBy(fo => fo.name)
                    .ToList();

                // Removes every style option but keeps the id -1 clear option first.
                foreach (var option in filterOptions.Where(fo => fo.id >= 0).ToList())
                    filterOptions.Remove(option);
                styles.ForEach(filterOptions.Add);
                savedIds.Clear();

                optionUpdateComplete?.Execute(null);
            });
        }

        protected override void restore(string saved)
        {
            base.restore(saved);
            // Parsing drops parts that are not numbers or are negative, so '3,abc,7' keeps [3, 7].
            savedIds = (saved ?? "").Split(',').Select(s => int.TryParse(s, out int i) ? i : -1).Where(i => i >= 0).ToList();
        }
    }

    public class StyleFilterOption : BeerFilterOption
    {
        public StyleFilterOption(int index, Command updateCommand, string styleName)
            : base(updateCommand)
        {
            id = index;
            name = styleName;
            isMultiSelect = true;
        }

        public override bool passFail(Beer beer)
        {
            return beer.styleId == id;
        }
    }
}

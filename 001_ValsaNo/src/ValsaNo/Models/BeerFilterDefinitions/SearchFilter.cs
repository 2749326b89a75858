/*
 * Filters the beer list by free text from the search bar. The bar taps the one option with its
 * text; the option keeps the trimmed text and is selected only when that text is non-empty, so
 * blank text leaves the filter inactive.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace ValsaNo.Models.BeerFilterDefinitions
{
    /// <summary>
    /// The search bar: its one option is tapped with the search text
    /// </summary>
    public class SearchFilter : BaseBeerFilter
    {
        public SearchFilter(Command updateCommand,
            Command expandCommand)
            : base(updateCommand, expandCommand)
        {
            type = BeerFilterType.Search;
            selectionMode = BeerFilterMode.Other;
            isAvailable = true;
            name = "Search";

            filterOptions = new ObservableCollection<BeerFilterOption>()
            {
                new SearchFilterOption(0, optionUpdated)
            };
        }

        /// <summary>
        /// Null, so the search text is not saved with the filter values.
        /// </summary>
        public override string value => null;
    }

    public class SearchFilterOption : BeerFilterOption
    {
        public string searchText { get; set; }

        public override string optionTag => searchText;

        public SearchFilterOption(int index, Command updateCommand)
            : base(updateCommand)
        {
            id = index;
            name = "Search";
            isMultiSelect = false;
        }

        protected override void tapped(object parameter)
        {
            searchText = (parameter as string)?.Trim();
            IsSelected = !string.IsNullOrEmpty(searchText);
        }

        public override bool passFail(Beer beer)
        {
            // Case-insensitive substring match on name, brewery, style or origin. A null field
            // gives null, which is not >= 0, so that field never matches. For example, 'ipa'
            // matches the style 'American IPA'.
            return new[] { beer.beerName, beer.brewery, beer.style, beer.originName }
                .Any(s => s?.IndexOf(searchText ?? "", StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}

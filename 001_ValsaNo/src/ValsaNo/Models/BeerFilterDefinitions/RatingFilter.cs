/*
 * Filters the beer list on the member's own rating. Each option holds a target sign, and a beer
 * passes a selected option when the sign of its ratingState equals it; with several options
 * selected, matching any one is enough.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace ValsaNo.Models.BeerFilterDefinitions
{
    /// <summary>
    /// Filters on the member's own rating: liked (+1), disliked (-1) or not rated (0)
    /// </summary>
    public class RatingFilter : BaseBeerFilter
    {
        public RatingFilter(Command updateCommand,
            Command expandCommand)
            : base(updateCommand, expandCommand)
        {
            type = BeerFilterType.Rating;
            selectionMode = BeerFilterMode.MultiSelect;
            isAvailable = true;
            name = "My Ratings";

            // The id -1 option clears the others when tapped; its rating of 0 is never tested,
            // because options with negative ids never count as selected.
            filterOptions = new ObservableCollection<BeerFilterOption>()
            {
                new RatingFilterOption(-1, optionUpdated, 0, "Clear Rating Filter"),
                new RatingFilterOption(0, optionUpdated, 1, "Beers I liked"),
                new RatingFilterOption(1, optionUpdated, -1, "Beers I disliked"),
                new RatingFilterOption(2, optionUpdated, 0, "Beers I haven't rated"),
            };
        }
    }

    public class RatingFilterOption : BeerFilterOption
    {
        public int rating { get; set; }

        public RatingFilterOption(int index, Command updateCommand,
            int ratingState, string displayName)
            : base(updateCommand)
        {
            id = index;
            rating = ratingState;
            name = displayName;
            isMultiSelect = true;
        }

        public override bool passFail(Beer beer)
        {
            // Math.Sign folds any rating to -1, 0 or 1: a ratingState of 3 matches liked (1), -2
            // matches disliked and 0 matches not rated.
            return Math.Sign(beer.ratingState) == rating;
        }
    }
}

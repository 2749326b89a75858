/*
 * Defines the New Arrivals & Last Call filter: a beer passes when it is a new arrival or on last
 * call, as the selected options say. Tapping an option toggles it and runs the base filter's
 * optionUpdated, which refreshes the filter and the beer list.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace ValsaNo.Models.BeerFilterDefinitions
{
    public class NewLastFilter : BaseBeerFilter
    {
        public NewLastFilter(Command updateCommand,
            Command expandCommand)
            : base(updateCommand, expandCommand)
        {
            type = BeerFilterType.NewLast;
            selectionMode = BeerFilterMode.MultiSelect;
            isAvailable = true;
            name = "New Arrivals & Last Call";

            // Options are built here, after the base constructor has created optionUpdated. The id
            // -1 option only clears: a tap leaves it unselected and deselects the rest, so its
            // newArrival value is never tested.
            filterOptions = new ObservableCollection<BeerFilterOption>()
            {
                new NewLastFilterOption(-1, optionUpdated, NewLastType.newArrival, "Clear New/Last Filter"),
                new NewLastFilterOption(0, optionUpdated, NewLastType.newArrival, "New Arrivals"),
                new NewLastFilterOption(1, optionUpdated, NewLastType.lastCall, "Last Call"),
            };
        }
    }

    public class NewLastFilterOption : BeerFilterOption
    {
        public NewLastType value { get; set; }

        public NewLastFilterOption(int index, Command updateCommand,
            NewLastType newLast, string displayName)
            : base(updateCommand)
        {
            id = index;
            value = newLast;
            name = displayName;
            isMultiSelect = true;
        }

        public override bool passFail(Beer beer)
        {
            return value == NewLastType.newArrival ? beer.isNewArrival : beer.isLastCall;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ValsaNo.Services;
using Xamarin.Forms;

namespace ValsaNo.Models.BeerFilterDefinitions
{
    /// <summary>
    /// A filter of the beer list: a beer passes when it passes any selected option (options with id &lt; 0 clear the filter)
    /// </summary>
    public abstract class BaseBeerFilter : SelectableListItem
    {
        /// <summary>
        /// Subclass constructors assign this field directly, which skips the change notification
        /// the property raises.
        /// </summary>
        protected bool isAvailable;

        public BeerFilterType type { get; set; }
        public BeerFilterMode selectionMode { get; set; }
        public string name { get; set; }
        public ObservableCollection<BeerFilterOption> filterOptions { get; set; } = new ObservableCollection<BeerFilterOption>();

        public virtual bool IsAvailable
        {
            get => isAvailable;
            set => SetProperty(ref isAvailable, value);
        }

        /// <summary>
        /// Executed by an option after a tap (with the option) and by a reset (with null): applies single selection, then updates the list
        /// </summary>
        public Command optionUpdated { get; protected set; }

        /// <summary>
        /// Refreshes the filter's display state after its options changed
        /// </summary>
        public Command optionUpdateComplete { get; protected set; }

        /// <summary>
        /// Selects the options saved in a value
        /// </summary>
        public Command restoreValue { get; protected set; }

        /// <summary>
        /// Adjusts the options to a new beer list (beers, all filters)
        /// </summary>
        public Command<Tuple<IEnumerable<Beer>, IEnumerable<BaseBeerFilter>>> refreshOptions { get; set; }

        /// <summary>
        /// Marks this filter as the open one among the filters passed and shows its options
        /// </summary>
        public ICommand filterTapped { get; }

        protected BeerMetadataService beerMetadataService => DependencyService.Get<BeerMetadataService>() ?? new BeerMetadataService();

        /// <summary>
        /// Options with a negative id are clear entries. They never count as selected, so they
        /// never filter.
        /// </summary>
        public IEnumerable<BeerFilterOption> selectedOptions => filterOptions.Where(fo => fo.IsSelected && fo.id >= 0);
        public bool isActive => selectedOptions.Any();
        public int selectedOptionCount => selectedOptions.Count();
        public Color TitleColor => ResourceColor(isActive ? "Accent" : "Fg", Color.Default);
        public string tagString => getTagString();

        /// <summary>
        /// Saved form of the selection: the selected option ids
        /// </summary>
        public virtual string value => string.Join(",", selectedOptions.Select(fo => fo.id));

        public BaseBeerFilter(Command updateCommand, Command expandCommand)
        {
            optionUpdated = new Command(option =>
            {
                var tapped = option as BeerFilterOption;
                // Other options are cleared when the tapped one is a clear entry, or is a
                // single-select option that is now selected. A reset passes null, which skips
                // clearing.
                if (tapped != null && (tapped.id < 0 || (!tapped.isMultiSelect && tapped.IsSelected)))
                {
                    foreach (var fo in filterOptions.Where(fo => fo != tapped))
                        fo.IsSelected = false;
                }
                refreshState();
                updateCommand?.Execute(null);
            });
            optionUpdateComplete = new Command(refreshState);
            restoreValue = new Command(saved =>
            {
                restore(saved as string);
                refreshState();
            });
            filterTapped = new Command(filters =>
            {
                // A missing or non-enumerable argument marks nothing and only expands the options.
                foreach (var filter in (filters as IEnumerable<BaseBeerFilter>) ?? Enumerable.Empty<BaseBeerFilter>())
                    filter.IsSelected = filter == this;
                expandCommand?.Execute(filterOptions);
            });
        }

        public virtual IEnumerable<Beer> FilterBeers(IEnumerable<Beer> beers)
        {
            var selected = selectedOptions.ToList();
            // With no selection or a null list, the same list instance is returned.
            if (beers == null || selected.Count == 0) return beers;
            // Materialized so that passFail, which can mark packages unavailable, runs now and
            // only once. Any stops at the first option that passes, so later options are not run
            // for that beer.
            return beers.Where(b => selected.Any(fo => fo.passFail(b))).ToList();
        }

        protected virtual void restore(string saved)
        {
            // For example, "3,x,-1,7" restores ids 3 and 7. A null or empty value selects nothing.
            var ids = (saved ?? "").Split(',').Select(s => int.TryParse(s, out int i) ? i : -1).Where(i => i >= 0).ToList();
            foreach (var fo in filterOptions)
                fo.IsSelected = fo.id >= 0 && ids.Contains(fo.id);
        }

        protected virtual string getTagString()
        {
            return string.Join(", ", selectedOptions.Select(fo => fo.optionTag));
        }

        protected void refreshState()
        {
            OnPropertyChanged(nameof(isActive));
            OnPropertyChanged(nameof(selectedOptionCount));
            OnPropertyChanged(nameof(TitleColor));
            OnPropertyChanged(nameof(tagString));
        }
    }

    /// <summary>
    /// An option of a beer filter; a tap toggles it and reports to the filter
    /// </summary>
    public class BeerFilterOption : SelectableListItem
    {
        bool isAvailable = true;

        public int id { get; set; }
        public string name { get; set; }
        public bool hasImage { get; set; }
        public string imageUrl { get; set; }
        public bool isMultiSelect { get; set; }
        public ICommand optionTapped { get; }

        public bool IsAvailable
        {
            get => isAvailable;
            set => SetProperty(ref isAvailable, value);
        }

        public virtual string optionTag => name;

        public BeerFilterOption(Command updateCommand)
        {
            optionTapped = new Command(parameter =>
            {
                tapped(parameter);
                updateCommand?.Execute(this);
            });
        }

        protected virtual void tapped(object parameter)
        {
            // Clear entries can never be selected; for other options a tap toggles the selection.
            IsSelected = id >= 0 && !IsSelected;
        }

        public virtual bool passFail(Beer beer)
        {
            return true;
        }
    }
}

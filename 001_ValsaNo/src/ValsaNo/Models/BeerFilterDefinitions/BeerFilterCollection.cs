/*
 * Builds and manages the full set of beer filters shown to the user. The filter-type constructor
 * creates one filter per BeerFilterType value, gives each the shared change and expand commands,
 * and marks which filters are available. GetFilterData and SetFilterData turn the filters' current
 * values into SavedBeerFilter records and back. RefreshFilterOptions recomputes every filter's
 * options from a beer list in parallel, and ResetFilters clears selections. The filters do the
 * actual work through their own commands (restoreValue, refreshOptions, optionUpdated), and any of
 * these that is null is skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ValsaNo.Models.BeerFilterDefinitions
{
    /// <summary>
    /// Record pairing a filter type with that filter's value string, as produced by GetFilterData
    /// and read back by SetFilterData.
    /// </summary>
    public class SavedBeerFilter
    {
        public BeerFilterType type { get; set; }
        public string value { get; set; }
    }
    public class BeerFilterCollection : System.Collections.ObjectModel.ObservableCollection<BaseBeerFilter>
    {
        //list of filters that are avalible to show to the user
        IEnumerable<BeerFilterType> allowedFilters;

        #region constructors
        /// <summary>
        /// Wraps an existing set of filters as it is; allowedFilters stays null and no availability
        /// is recalculated.
        /// </summary>
        public BeerFilterCollection(
            IEnumerable<BaseBeerFilter> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// Both commands are handed to every filter, so a change or expand in any filter reaches
        /// the same two handlers; filters are added in BeerFilterType declaration order.
        /// </summary>
        public BeerFilterCollection(
            IEnumerable<BeerFilterType> availableFilters,
            Command filtersChanged, Command filterExpanded)
        {
            allowedFilters = availableFilters;

            //build every filter type and mark the ones sent to us in the available filters collection as available
            foreach (BeerFilterType beerFilterType in Enum.GetValues(typeof(BeerFilterType)))
            {
                BaseBeerFilter filter = null;

                switch (beerFilterType)
                {
                    case BeerFilterType.Loyalty:
                        filter = new LoyaltyFilter(filtersChanged, filterExpanded);
                        break;
                    case BeerFilterType.Package:
                        filter = new PackageFilter(filtersChanged, filterExpanded);
                        break;
                    case BeerFilterType.ABV:
                        filter = new ABVFilter(filtersChanged, filterExpanded);
                        break;
                    case BeerFilterType.Color:
                        filter = new ColorFilter(filtersChanged, filterExpanded);
                        break;
                    case BeerFilterType.Country:
                        filter = new CountryFilter(filtersChanged, filterExpanded);
                        break;
                    case BeerFilterType.NewLast:
                        filter = new NewLastFilter(filtersChanged, filterExpanded);
                        break;
                    case BeerFilterType.Style:
                        filter = new StyleFilter(filtersChanged, filterExpanded);
                        break;
                    case BeerFilterType.Search:
                        filter = new SearchFilter(filtersChanged, filterExpanded);
                        break;
                    case BeerFilterType.Rating:
                        filter = new RatingFilter(filtersChanged, filterExpanded);
                        break;
                    case BeerFilterType.BottleSize:
                        filter = new BottleSizeFilter(filtersChanged, filterExpanded);
                        break;
                }

                // IsAvailable goes through the property, so LoyaltyFilter's override also requires
                // a logged-in user. For example, Color listed in availableFilters becomes
                // available, while Loyalty listed there stays unavailable when nobody is logged
                // in.
                if (filter != null)
                {
                    //a filter is deemed Available if it is specified in the avalablefilters collection and the selection mode is not Other
                    filter.IsAvailable = availableFilters.Contains(filter.type) && filter.selectionMode != BeerFilterMode.Other;
                }

                Add(filter);
            }
        } 
        #endregion

        #region public functions
        /// <summary>
        /// Gets a collection of FilterData objects that contain the selected options for the current collection...
        /// </summary>
        public IEnumerable<SavedBeerFilter> GetFilterData()
        {
            List<SavedBeerFilter> saveData = new List<SavedBeerFilter>();

            foreach (BaseBeerFilter filter in this)
            {
                saveData.Add(new SavedBeerFilter
                {
                    type = filter.type,
                    value = filter.value
                });
            }

            return saveData;
        }

        /// <summary>
        /// Filters with no matching saved entry keep their current value. SingleOrDefault throws
        /// InvalidOperationException if savedData holds two entries of the same type, so the saved
        /// list must have at most one entry per type.
        /// </summary>
        public void SetFilterData(IEnumerable<SavedBeerFilter> savedData)
        {
            //this function will iterate over the "this" collection and update its values from the values in the savedData collection
            foreach (var filter in this)
            {
                var sd = savedData.SingleOrDefault(pd => filter.type == pd.type);

                if (sd != null)
                {
                    filter.restoreValue?.Execute(sd.value);
                }
            }
        }

        /// <summary>
        /// Every filter receives the same tuple of the beers and the whole collection, so a filter
        /// can inspect the other filters. Each refresh runs on its own thread-pool task at the same
        /// time as the others. Awaiting WhenAll waits for all of them and rethrows if any refresh
        /// command threw.
        /// </summary>
        public async Task RefreshFilterOptions(IEnumerable<Beer> beers)
        {
            Tuple<IEnumerable<Beer>, IEnumerable<BaseBeerFilter>> refreshParameters = new Tuple<IEnumerable<Beer>, IEnumerable<BaseBeerFilter>>(beers, this.AsEnumerable());

            List<Task> refreshTasks = new List<Task>();

            foreach (BaseBeerFilter filter in this)
            {
                refreshTasks.Add(Task.Run(() => {
                    filter.refreshOptions?.Execute(refreshParameters);
                }));
            }

            await Task.WhenAll(refreshTasks);
        }

        /// <summary>
        /// Only active filters whose mode is not Other are touched. Their selected options are
        /// cleared first, and then optionUpdated fires once per filter rather than once per option.
        /// </summary>
        public void ResetFilters()
        {
            foreach (BaseBeerFilter filter in this.Where(f => f.selectionMode != BeerFilterMode.Other && f.isActive))
            {
                foreach (BeerFilterOption option in filter.filterOptions.Where(fo => fo.IsSelected))
                {
                    option.IsSelected = false;
                }

                filter.optionUpdated?.Execute(null);
            }
        }
        #endregion
    }
}

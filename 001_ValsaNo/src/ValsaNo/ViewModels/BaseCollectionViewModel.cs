using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Analytics;
using Microsoft.CSharp.RuntimeBinder;
using ValsaNo.Models;
using ValsaNo.Sensors;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ValsaNo.ViewModels
{
    /// <summary>
    /// Base for list pages. It loads T items into baseCollection, filters them, and passes the
    /// result to buildDisplayList, which fills displayCollection with G items.
    /// </summary>
    public abstract class BaseCollectionViewModel<T, G> : BaseViewModel where T : ICollectionModel
    {

        protected IEnumerable<T> baseCollection;
        protected string itemsCountString;

        /// <summary>
        /// Service call to retrieve the collection.
        /// </summary>
        /// <param name="forceRefresh">Force the service to ignore cache and refresh resources.</param>
        /// <returns></returns>
        protected abstract Task<IEnumerable<T>> ExecuteLoadCollectionCommand(bool forceRefresh = false);
        /// <summary>
        /// Builds the display list observable collection using First Property protocol.
        /// </summary>
        /// <param name="items"></param>
        protected abstract void buildDisplayList(IEnumerable<T> items);
        /// <summary>
        /// Observable collection for display results.
        /// </summary>
        public ObservableCollection<G> displayCollection { get; protected set; }
        /// <summary>
        /// Total number of items in the base collection.
        /// </summary>
        public int totalCount => baseCollection?.Count() ?? 0;
        /// <summary>
        /// Number of items in the current display collection.
        /// </summary>
        public int displayCount => displayCollection?.Count() ?? 0;
        /// <summary>
        /// Boolean to determine if displayCollection is popuilated. Use with custom trigger for display.
        /// </summary>
        public bool listEmpty => (!IsBusy && displayCount == 0);
        /// <summary>
        /// Refresh the collection display and let the user know if they are filtered out or empty.
        /// Takes in the command view model and calls ExecuteLoadCollectionCommand asynchrnously.
        /// </summary>
        public Command LoadCollectionCommand { get; private set; }
        /// <summary>
        /// Refresh the collection display and let the user know if they are filtered out or empty.
        /// Takes in the command view model and calls ExecuteLoadCollectionCommand asynchrnously and forces the refresh of resources.
        /// </summary>
        public Command ForceLoadCollectionCommand { get; private set; }
        /// <summary>
        /// Uses the BaseViewModel Generic Filter function and resends the filtered collection to the display collection using buildDisplayList function.
        /// </summary>
        public ICommand FilterCollectionCommand { get; protected set; }
        /// <summary>
        /// Find the appropriate Language to display to uses that result in no results or errors.
        /// Defaults to language based on property precedence, but can be overriden.
        /// </summary>
        public string NoResultsLanguage => GetResultsLanguage();

        private string _filterString = string.Empty;

        protected string noItemsString = "No items are available at this time.";
        protected string noNetworkString = "A network connection is required to view available items.";
        protected string networkErrorString = "An unknown network error occurred while processing the request.";
        protected string noMatchString = "No items match the search terms or filters selected";
        protected string refreshDeniedString = "You cannot pull an updated list of items without an internet connection.";

        public BaseCollectionViewModel()
        {
            displayCollection = new ObservableCollection<G>();
            // A null command parameter counts as false, so LoadCollectionCommand.Execute(null)
            // does not force a refresh.
            LoadCollectionCommand = new Command<bool?>(async (forceRefresh) => { await PrepareLoadCollectionCommand(forceRefresh.GetValueOrDefault()); });
            ForceLoadCollectionCommand = new Command(async () => { await ExecuteForceLoadCollectionCommand(); });

            this.FilterCollectionCommand = new Command<string>(ExecuteFilterLoadCollectionCommand);
            // The counts are read once, at construction time, while both collections are still
            // empty.
            itemsCountString = $"Displaying {displayCount} items of {totalCount} total.";

            // When connectivity returns and nothing has been loaded yet, the list reloads with a
            // forced refresh.
            MessagingCenter.Subscribe<NetworkDetector, bool>(this, "NetworkChanged", (NetworkDetector sender, bool hasInternet) =>
            {
                if (hasInternet && totalCount == 0)
                {
                    LoadCollectionCommand.Execute(true);
                }
            });

        }
        private void ExecuteFilterLoadCollectionCommand(string filterString)
        {
            // Null or whitespace becomes the empty string, which every item's text contains, so
            // the whole list shows.
            _filterString = string.IsNullOrWhiteSpace(filterString) ? string.Empty : filterString;
            // Filter failures are swallowed and the display keeps its previous contents.
            try
            {
                filterCollection();
            }
            catch (Exception e)
            {

            }
        }
        protected virtual void filterCollection()
        {
            // Case-insensitive substring match on each item's ToString, with the filter trimmed.
            // For example, "  ipa " matches an item whose text is "Hazy IPA".
            buildDisplayList(baseCollection.Where(i => i.ToString().ToLower().Contains(_filterString.ToLower().Trim())));
        }

        private async Task PrepareLoadCollectionCommand(bool forceRefresh = false)
        {
            // The busy check and set run on the main thread so two loads cannot both pass it.
            // Before the first load completes, a second load is not blocked.
            Func<bool> action = () =>
            {
                if ((IsBusy && IsInitialized))
                {
                    return true;
                }

                IsBusy = true;
                return false;
            };
            //this makes sure something else isn't already processing
            //Execute(action) was causing problems on main thread
            if (MainThread.IsMainThread)
            {
                if (action())
                {
                    return;
                }
            }
            else if (await MainThread.InvokeOnMainThreadAsync(action))
            {
                return;
            }
            //Update gui front end to let user know we are set for loading screen
            OnPropertyChanged(nameof(this.listEmpty));
            // Only the very first load waits 500 ms before calling the service.
            if (!IsInitialized) //If not initialized brief wait so we can load the api call faster for perceived speed.
            {
                await Task.Delay(500);
            }

            try
            {
                NetworkError = false;

                // A forced refresh while offline only shows the message, and the existing
                // baseCollection is kept.
                if (forceRefresh && App.currentNetworkState == false)
                {

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayPopup(refreshDeniedString);
                    });
                    await Task.Delay(100);
                }
                else
                {
                    baseCollection = await ExecuteLoadCollectionCommand(forceRefresh);
                }

            }
            catch (ApiResponseException e)
            {
                NetworkError = true;
                // The server's message replaces networkErrorString for this and every later error
                // display.
                networkErrorString = string.IsNullOrWhiteSpace(e.ErrorResponse.userMessage) ? networkErrorString : e.ErrorResponse.userMessage;
                baseCollection = Enumerable.Empty<T>();
            }
            catch (ApiServiceException e)
            {
                // Offline, the existing list is kept and NetworkError stays false, so the page
                // keeps showing the cached items.
                if (App.currentNetworkState == false)
                {

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayPopup(refreshDeniedString);
                    });
                }
                else
                {
                    NetworkError = true;
                    networkErrorString = e.UserMessage;
                    baseCollection = Enumerable.Empty<T>();
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayPopup("An unknown network error occurred, please try again later");
                    });
                }
            }
            catch (WebException e)
            {
                // A WebException empties the list without setting NetworkError, so the message
                // falls through to the no-items or no-network text.
                baseCollection = Enumerable.Empty<T>();
            }
            catch (Exception e)
            {
                NetworkError = true;
                baseCollection = Enumerable.Empty<T>();
            }
            // Filtering runs even after a failed load, so the display always reflects
            // baseCollection. The finally block then clears busy and marks the model initialized
            // on the main thread.
            try
            {
                filterCollection();
            }
            catch (Exception e)
            {

            }
            finally
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = false; //Not Busy
                    if (!IsInitialized)
                    {
                        IsInitialized = true;
                    }
                    OnPropertyChanged(nameof(this.listEmpty));
                    viewUpdatedCommand?.Execute(null);
                });
            }
        }
        /// <summary>
        /// Returns the first item with the id, or default when there is none.
        /// </summary>
        public virtual T GetElementById(int id)
        {
            return this.baseCollection.Where(c => c.id.Equals(id)).FirstOrDefault();
        }

        /// <summary>
        /// Precedence: network error, then nothing loaded (online versus offline wording), then
        /// everything filtered out, then the count text.
        /// </summary>
        protected virtual string GetResultsLanguage()
        {
            if (NetworkError)
            {
                return networkErrorString;
            }
            else if (totalCount == 0)
            {
                if (App.currentNetworkState == true)
                {
                    return noItemsString;
                }
                else
                {
                    return noNetworkString;
                }

            }
            else if (displayCount == 0)
            {
                return noMatchString;
            }
            else
            {
                return itemsCountString;
            }

        }

        /// <summary>
        /// Pull-to-refresh is ignored until the first load has finished.
        /// </summary>
        protected virtual async Task ExecuteForceLoadCollectionCommand()
        {
            if (IsInitialized)
            {
                await PrepareLoadCollectionCommand(true);
            }
        }
    }

}

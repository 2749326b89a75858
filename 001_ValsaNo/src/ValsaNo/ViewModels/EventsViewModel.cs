/*
 * Lists the current store's upcoming events grouped by day, using the base collection view model's
 * load and display flow. Loading asks the store service for the current store's events, and
 * buildDisplayList turns them into day groups on the main thread. A store change message renames
 * the screen, rewrites the empty and offline texts to name the new store, scrolls back to the top
 * and reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using ValsaNo.Models;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;
using ValsaNo.Services;

namespace ValsaNo.ViewModels
{
    public class EventsViewModel : BaseCollectionViewModel<Event, GroupedEvent>
    {
        public EventsViewModel(ListView listView)
        {
            Title = App.currentStoreName + " Events";
            // Null stores are ignored; otherwise a jump without animation to the first event of
            // the first day is queued before the reload is triggered.
            MessagingCenter.Subscribe<StoreService, Store>(this, "LocationChanged", (sender, store) =>
            {
                if (store != null)
                {
                    Title = App.currentStoreName + " Events";
                    // After a store change the empty text reads as a load failure rather than as
                    // no events planned.
                    noItemsString = "Unable to load event data for ZENVARIX " + App.currentStoreName + " at this time.";
                    noNetworkString = "A network connection is required to view events at ZENVARIX " + App.currentStoreName + ".";

                    if (displayCollection.Count > 0)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            listView.ScrollTo(displayCollection[0].FirstOrDefault(), ScrollToPosition.Center, false);
                        });
                    }

                    LoadCollectionCommand.Execute(null);
                }
            });

            noItemsString = "No events are planned for ZENVARIX " + App.currentStoreName + " at this time.";
            noNetworkString = "A network connection is required to view events at ZENVARIX " + App.currentStoreName + ".";
            noMatchString = "No events match the active filter settings.";
            itemsCountString = "";
            refreshDeniedString = "You cannot pull an updated list of events without an internet connection";
        }

        //get events
        protected override async Task<IEnumerable<Event>> ExecuteLoadCollectionCommand(bool forceRefresh = false)
        {
            // forceRefresh is passed straight to the store service.
            return await storeService.GetEventsAsync(App.currentStoreId, forceRefresh);
        }

        //group upcoming events by day
        protected override void buildDisplayList(IEnumerable<Event> events)
        {
            if (events != null)
            {
                // Keeps events from midnight today on, so earlier events today stay listed; each
                // distinct day becomes a group of all events on that date, labelled with the
                // weekday name and MM/dd/yy text, and groups are sorted earliest first.
                var dayEvents = events.Where(e => e.date >= DateTime.Now.Date)  //Hide old events
                                        .Select(e => e.date.Date)               //distinct days
                                        .Distinct()
                                        .Select(e => new GroupedEvent(events.Where(ev => ev.date.Date == e))
                                        {
                                            date = e,
                                            dayString = e.ToString("dddd"),
                                            dateString = e.ToString("MM/dd/yy")
                                        })
                                        .OrderBy(e => e.date)
                                        .ToList();    //generate events grouped for view

                // The collection is replaced rather than edited, so each dependent property is
                // raised by name; a null input leaves the previous list on screen.
                Device.BeginInvokeOnMainThread(() =>
                {
                    displayCollection = new ObservableCollection<GroupedEvent>(dayEvents);
                    OnPropertyChanged("displayCollection");
                    OnPropertyChanged("displayCount");
                    OnPropertyChanged("listEmpty");
                    OnPropertyChanged("NoResultsLanguage");
                });
            }
        }
    }
}

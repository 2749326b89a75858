/*
 * Loads the current store's wine and spirits list through the store service. It keeps only items
 * with at least one package and shows them sorted by category ordinal, then name. Construction
 * sets the title and the empty-state messages from App.currentStoreName, and subscribes to
 * "LocationChanged" so that a store change rebuilds those texts and reloads the list. The base
 * collection view model drives each load and then calls filterCollection, which passes the kept
 * items to buildDisplayList. That method swaps in a new observable collection on the main thread
 * and fades the list view in on first display. A second class holds one item for a detail page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ValsaNo.Models;
using ValsaNo.Services;
using System.Numerics;
using System.Threading.Tasks;
using Newtonsoft.Json;

using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using ValsaNo.Sensors;

namespace ValsaNo.ViewModels
{
    public class AlcoholViewModel : BaseCollectionViewModel<AlcoholItem, AlcoholItem>
    {
        public SfListView ListView { get; set; }
        /// <summary>
        /// The list view passed here is the one buildDisplayList later hides, collapses and fades,
        /// so it is stored before initialization runs.
        /// </summary>
        public AlcoholViewModel(SfListView alcoholList)
        {
            ListView = alcoholList;
            InitializeAlcoholPage();
        }

        public AlcoholViewModel()
        {
            InitializeAlcoholPage();
        }

        public void InitializeAlcoholPage()
        {
            this.Title = App.currentStoreName + " Wine & Spirits";

            // A null store is ignored. For any other store the texts are rebuilt from
            // App.currentStoreName rather than from the store argument. The list is then reloaded
            // with a null argument, which the base command turns into a load that does not force a
            // refresh.
            MessagingCenter.Subscribe<StoreService, Store>(this, "LocationChanged", (sender, store) =>
            {
                if (store != null)
                {
                    this.Title = App.currentStoreName + " Wine & Spirits";
                    this.noItemsString = "ZENVARIX " + App.currentStoreName + " does not serve any wine or spirits at this time.";
                    this.noNetworkString = "A network connection is required to view the alcohol menu at ZENVARIX " + App.currentStoreName + ".";
                    this.noMatchString = "ZENVARIX " + App.currentStoreName + " does not serve any wine or spirits at this time.";
                    LoadCollectionCommand.Execute(null);
                }
            });
            this.noItemsString = "ZENVARIX " + App.currentStoreName + " does not serve any wine or spirits at this time.";
            this.noNetworkString = "A network connection is required to view the alcohol menu at ZENVARIX " + App.currentStoreName + ".";
            this.noMatchString = "ZENVARIX " + App.currentStoreName + " does not serve any wine or spirits at this time.";
            // Left empty so that NoResultsLanguage, which returns this string whenever items are
            // displayed, shows no text over a populated list.
            this.itemsCountString = "";
            this.refreshDeniedString = "You cannot load the wine and spirits menu without an internet connection";
        }

        protected async override Task<IEnumerable<AlcoholItem>> ExecuteLoadCollectionCommand(bool forceRefresh = false)
        {

            // The store id is read at call time, so a reload after a location change fetches the
            // new store's list.
            return await this.storeService.GetAlcoholAsync(App.currentStoreId, forceRefresh);

        }
        protected override void filterCollection()
        {
            // Replaces the base text search: the filter string is ignored and only items with at
            // least one package pass, e.g. items with 2, 0 and 1 packages leave two. A null base
            // collection passes null, which buildDisplayList skips.
            buildDisplayList(baseCollection?.Where(a => a.packages.Count > 0));
        }

        protected override void buildDisplayList(IEnumerable<AlcoholItem> listItems)
        {
            if (listItems != null)
            {
                // Sorted off the UI thread; e.g. ordinals 2, 1, 1 named B, C, A come out A, C, B.
                List<AlcoholItem> alcoholList = listItems.OrderBy(a => a.categoryOrdinal).ThenBy(a => a.name).ToList();

                Device.BeginInvokeOnMainThread(() =>
                {
                    this.displayCollection = new ObservableCollection<AlcoholItem>(alcoholList);
                    this.OnPropertyChanged(nameof(this.displayCollection));
                });

            }
            // Runs even for null input so the count, empty and message properties are still
            // raised. The first time, it hides the list, waits 100 ms, collapses groups and fades
            // in over 200 ms. A failing CollapseAll is swallowed so the fade and notifications
            // still happen.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!IsInitialized)
                {
                    ListView.Opacity = 0;
                    IsInitialized = true;
                    await Task.Delay(100);
                    try
                    {
                        ListView.CollapseAll();
                    }
                    catch { }
                    await ListView.FadeTo(1, 200, Easing.CubicIn);
                }
                else
                {
                    try
                    {
                        ListView.CollapseAll();
                    }
                    catch { }
                }
                this.OnPropertyChanged(nameof(this.displayCount));
                this.OnPropertyChanged(nameof(this.listEmpty));
                this.OnPropertyChanged(nameof(this.NoResultsLanguage));
            });
        }
    }

    public class AlcoholDetailViewModel : BaseViewModel
    {
        public AlcoholItem AlcoholItem { get; set; }

        /// <summary>
        /// The title follows the item's name and is null when no item is given.
        /// </summary>
        public AlcoholDetailViewModel(AlcoholItem alcohol = null)
        {
            AlcoholItem = alcohol;
            this.Title = AlcoholItem?.name;
        }


    }
}

/*
 * Loads the current store's food menus through storeService, turns each dictionary entry into a
 * FoodMenu and shows them in a ListView that fades in on first display. A LocationChanged
 * subscription rebuilds the store-specific titles and messages and reloads the collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValsaNo.Models;
using ValsaNo.Services;
using Xamarin.Forms;

namespace ValsaNo.ViewModels
{
    public class FoodMenusViewModel : BaseCollectionViewModel<FoodMenu, FoodMenu>
    {
        public ListView ListView { get; set; }

        public FoodMenusViewModel(ListView foodList) : base()
        {
            ListView = foodList;
            InitializeFoodPage();
        }

        public FoodMenusViewModel() : base()
        {
            InitializeFoodPage();
        }

        public void InitializeFoodPage()
        {
            Title = App.currentStoreName + " Food Menus";

            // A non-null store rebuilds the strings with the new store name and reloads. A null
            // store skips both, but NoResultsLanguage is still re-raised.
            MessagingCenter.Subscribe<StoreService, Store>(this, "LocationChanged", (sender, store) =>
            {
                if (store != null)
                {
                    Title = App.currentStoreName + " Food Menus";

                    noItemsString = "ZENVARIX " + App.currentStoreName + " does not offer any food menus at this time.";

                    noNetworkString = "A network connection is required to view the food menus at ZENVARIX " + App.currentStoreName + ".";

                    LoadCollectionCommand.Execute(null);
                }

                OnPropertyChanged(nameof(NoResultsLanguage));

            });

            // These use the store name current at construction; the subscription above replaces
            // them after a location change.
            noItemsString = "ZENVARIX " + App.currentStoreName + " does not offer any food menus at this time.";

            noNetworkString = "A network connection is required to view the food menus at ZENVARIX " + App.currentStoreName + ".";

            noMatchString = "No food menus match the active filter settings.";

            itemsCountString = "";
            refreshDeniedString = "You cannot pull updated food menus without an internet connection";
        }

        protected override async Task<IEnumerable<FoodMenu>> ExecuteLoadCollectionCommand(bool forceRefresh = false)
        {
            var menuDict = await storeService.GetFoodAsync(forceRefresh);

            // Each entry maps its key to the menu name and its value to the items, e.g.
            // {"Breakfast": 3 items} becomes one FoodMenu named Breakfast with 3 foodItems. A null
            // dictionary returns null, which buildDisplayList handles by clearing.
            return menuDict?.Select(md => new FoodMenu { name = md.Key, foodItems = md.Value });
        }

        protected override void buildDisplayList(IEnumerable<FoodMenu>foodMenus)
        {  
            if (foodMenus != null)
            {
                // The collection is replaced rather than refilled, and the notifications are
                // raised after the swap on the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    displayCollection = new System.Collections.ObjectModel.ObservableCollection<FoodMenu>(foodMenus);
                    OnPropertyChanged(nameof(displayCollection));
                    OnPropertyChanged(nameof(displayCount));
                    OnPropertyChanged(nameof(listEmpty));
                    OnPropertyChanged(nameof(NoResultsLanguage));
                });
            }
            else
            {
                displayCollection.Clear();
            }

            // On the first build only, the list is hidden and the model is marked initialized.
            // After 100 ms the list fades in over 200 ms with CubicIn easing.
            if (!IsInitialized)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    ListView.Opacity = 0;
                    IsInitialized = true;
                    await Task.Delay(100);
                    await ListView.FadeTo(1, 200, Easing.CubicIn);
                });
            }

            // These fire at once, before the queued replacement above runs, so the non-null path
            // raises them again after the swap.
            OnPropertyChanged(nameof(displayCount));

            OnPropertyChanged(nameof(listEmpty));
            OnPropertyChanged(nameof(NoResultsLanguage));
        }

    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValsaNo.Models;
using ValsaNo.Services;
using ValsaNo.Views.Food;
using Xamarin.Forms;

namespace ValsaNo.ViewModels
{
    /// <summary>
    /// Shows the food items of one menu. baseCollection holds the menu passed in, and a forced
    /// reload in store mode replaces it with the live menu whose name matches MenuName.
    /// </summary>
    public class FoodViewModel : BaseCollectionViewModel<FoodItem, FoodItem>
    {
        private string menuName;
        public string MenuName { get => menuName; set => SetProperty(ref menuName, value); }
        public Command ReturnToMenuList;

        public Syncfusion.ListView.XForms.SfListView ListView { get; set; }

        public bool IsLocationFood = true;

        /// <summary>
        /// pageMode must set IsLocationFood before InitializeFoodPage runs, because the title, the
        /// empty-list texts and the LocationChanged subscription all read it.
        /// </summary>
        public FoodViewModel(Syncfusion.ListView.XForms.SfListView foodList, FoodMenu menu = null, FoodPageMode pageMode = FoodPageMode.StoreFood) : base()
        {
            ListView = foodList;
            IsLocationFood = pageMode == FoodPageMode.StoreFood;
            InitializeFoodPage(menu);
        }

        /// <summary>
        /// Without a menu, MenuName stays null and IsLocationFood keeps its default of true.
        /// ListView is not assigned here.
        /// </summary>
        public FoodViewModel() : base()
        {
            InitializeFoodPage(null);
        }

        public void InitializeFoodPage(FoodMenu menu)
        {
            // In store mode MenuName has the form "<current store name> <menu name>".
            // ExecuteLoadCollectionCommand builds the same string from each menu key to find a
            // match, so both formats must stay identical.
            if (menu != null)
            {
                // There are two use cases for loading this page. 1. From the food menu list, we have
                // already selected a specific menu, which makes our job easy here. 2. We just launched
                // from the store, in which case we have to live load the full menu tree to determine if
                // a menu with the same name as the MenuName property actually exists. This handles the
                // strange scenario of Store A and Store B having the same menu name, but with two different
                // sets of food items.
                MenuName = IsLocationFood ? $"{App.currentStoreName} {menu.name}" : menu.name;
                baseCollection = menu.foodItems;
            }

            // A null MenuName gives the store-wide title "<store name> Food".
            Title = MenuName ?? $"{App.currentStoreName} Food";

            if (IsLocationFood)
            {
                // Changing the store makes a store menu stale, so the page goes back to the menu
                // list. If no command has been assigned, nothing happens.
                MessagingCenter.Subscribe<StoreService, Store>(this, "LocationChanged", (sender, store)
                    => ReturnToMenuList?.Execute(null));
            }

            noItemsString = IsLocationFood ? $"ZENVARIX {App.currentStoreName} does not offer this food menu at this time." : $"No food items were found.";
            noNetworkString = IsLocationFood ? $"A network connection is required to view the food menu at ZENVARIX {App.currentStoreName}." : $"A network connection is required to load food details.";
            noMatchString = "No food items match the active filter settings.";
            itemsCountString = "";
            refreshDeniedString = "You cannot pull an updated food menu without an internet connection";
        }

        protected override async Task<IEnumerable<FoodItem>> ExecuteLoadCollectionCommand(bool forceRefresh = false)
        {
            if (!forceRefresh || !IsLocationFood) // coming back after having already loaded, or a sub list that no store menu holds
            {
                return baseCollection;
            }

            Dictionary<string, IEnumerable<FoodItem>> menus = null;
            try
            {
                menus = await storeService.GetFoodAsync(true);
            }
            catch (ApiServiceException)
            {
                return baseCollection; // keep the menu on screen when the reload fails
            }

            // Because of menus?., selectedMenu is a nullable pair. It is null when menus is null,
            // and a default pair with null Key and Value when no key matches. The check below
            // covers both cases.
            var selectedMenu =
                menus?.FirstOrDefault(fm => $"{App.currentStoreName} {fm.Key}" == MenuName);

            // if, during a live reload, the selected menu no longer exists in the menu tree, 
            // then return to the list of menus
            if (selectedMenu == null || !selectedMenu.HasValue || selectedMenu?.Value == null)
            {
                ReturnToMenuList?.Execute(null);
            }

            // whether or not we fall into the above case, the menu name/id should always be regenerated here

            MenuName = $"{App.currentStoreName} {selectedMenu?.Key}";

            // An empty sequence makes buildDisplayList clear the list instead of receiving null.
            return selectedMenu?.Value ?? Enumerable.Empty<FoodItem>(); // finally, return the food items
                                          // of the selected menu

        }

        protected override void buildDisplayList(IEnumerable<FoodItem> foodItems)
        {
            if (foodItems != null && foodItems.Count() > 0)
            {
                // Items are sorted by categoryOrdinal and then by name. For example, ordinals 2,
                // 1, 1 with names B, C, A come out as (1,A), (1,C), (2,B).
                var orderedMenu = foodItems.OrderBy(f => f.categoryOrdinal).ThenBy(f => f.foodName).ToList();

                displayCollection.Clear();

                foreach (var item in orderedMenu)
                {
                    displayCollection.Add(item);
                }

            }
            else
            {
                displayCollection.Clear();
            }

            // On the first build the list is hidden, left alone for 100 ms, scrolled to the top
            // and collapsed, then faded in over 200 ms. Errors from ScrollTo or CollapseAll are
            // swallowed so the fade-in still runs and the list never stays at opacity 0.
            if (!IsInitialized)
            {
                Device.BeginInvokeOnMainThread( async () =>
                {
                    ListView.Opacity = 0;
                    // IsInitialized is set before the delay, so any build that runs after this
                    // point takes the else branch instead of repeating the fade.
                    IsInitialized = true;

                    await Task.Delay(100);

                    try
                    {
                        ListView.ScrollTo(0, false);
                        if (IsLocationFood)
                        {
                            ListView.CollapseAll();
                        }
                    }
                    catch
                    {

                    }
                    await ListView.FadeTo(1, 200, Easing.CubicIn);
                });
            }
            else if (IsLocationFood)
            {
                Device.BeginInvokeOnMainThread(() => ListView.CollapseAll()); // a reload regroups the list: keep one group open at a time
            }

            OnPropertyChanged(nameof(displayCount));

            OnPropertyChanged(nameof(listEmpty));
            OnPropertyChanged(nameof(NoResultsLanguage));
        }
    }
}

/*
 * Lists food menus through a view model that is handed the list view itself, and opens a food page
 * for a tapped menu; on iOS, each view-update command with an empty list scrolls the no-results
 * pane back to the top.
 */
using System;
using ValsaNo.Models;
using ValsaNo.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Food
{
    using Xamarin.Forms.Internals;
    using ValsaNo.Services;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FoodMenusPage : ZENVARIXLocationContentPage<FoodMenusViewModel, FoodMenu, FoodMenu>
    {
        FoodMenusViewModel viewModel { get; set; }

        public FoodMenusPage()
        {
            InitializeComponent();
            // The view model takes listViewMenus, which InitializeComponent sets, so that call
            // must come first or a null list would be passed.
            BindingContext = viewModel = new FoodMenusViewModel(listViewMenus);
            this.locationDependentItem = "food menus";
            if (Device.RuntimePlatform == Device.iOS)
            {
                viewModel.viewUpdatedCommand = new Xamarin.Forms.Command(() =>
                {
                    if (viewModel.listEmpty)
                    {
                        Device.BeginInvokeOnMainThread( ()=> { noResultsPane.ScrollToAsync(0, 0, false); });
                    }

                });

            }
        }

        protected void listViewMenus_onItemSelected(Object sender, ItemTappedEventArgs args)
        {
            // Taps on anything other than a FoodMenu, including a null item, are ignored.
            if (!(args.Item is FoodMenu)) return;

            var menu = (FoodMenu)args.Item;
            PresentPage(new FoodPage(menu, FoodPageMode.StoreFood), false, new HighlightableElementModel() { listItem = menu, runParallel = false });
        }
    }
}

/*
 * Shows food items in a grouped Syncfusion list view whose data the view model manages, since the
 * view model receives the list view itself. The page gives the view model a command that pops back
 * to the previous page, and on iOS a command that scrolls the no-results pane to the top when the
 * list is empty. Selecting an item opens its detail page, and expanding a group collapses every
 * group with a different key.
 */
using System;
using System.Linq;

using ValsaNo.ViewModels;
using ValsaNo.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Syncfusion.DataSource.Extensions;
using Sync = Syncfusion.ListView.XForms;

namespace ValsaNo.Views.Food
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FoodPage : ZENVARIXLocationContentPage<FoodViewModel, FoodItem, FoodItem>
    {
        private FoodViewModel viewModel { get; set; }
        /// <summary>
        /// Remembers the last group this page expanded, so expanding a group with the same key
        /// again skips the collapse pass.
        /// </summary>
        private GroupResult expandedGroup { get; set; }

        public FoodPage(FoodMenu menu = null, FoodPageMode pageMode = FoodPageMode.StoreFood)
        {
            InitializeComponent();
            BindingContext = viewModel = new FoodViewModel(listViewFood, menu, pageMode);
            viewModel.ReturnToMenuList = new Command(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Pops only when a page lies beneath this one, so the root page is never
                    // popped.
                    if (Navigation.NavigationStack.Count > 1)
                    {
                        await Navigation.PopAsync();
                    }
                });
            });

            locationDependentItem = "food menu";
            locationRequired = viewModel.IsLocationFood;
            if(Device.RuntimePlatform == "iOS")
            {
                viewModel.viewUpdatedCommand = new Command(() =>
                {
                    if (viewModel.listEmpty)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // avert the no results pane from being de-alligned when search is cleared in iOS
                            noResultsPane.ScrollToAsync(0, 0, false);
                        });
                    }
                });
            }
        }

        protected async void listViewFood_onItemSelected(object sender, Sync.ItemSelectionChangingEventArgs args)
        {
            if (args.AddedItems.Count > 0)
            {
                FoodItem item = args.AddedItems[0] as FoodItem;
                // While a push is already under way, further selections are ignored so that only
                // one detail page is opened.
                if (isTransitioning || item == null)
                {
                    return;
                }
                isTransitioning = true;

                await Navigation.PushAsync(new FoodDetailPage(new FoodDetailViewModel(item)));
                // Clearing the selection lets the same item be tapped again after returning.
                listViewFood.SelectedItem = null;
            }
        }

        protected void listViewFood_onGroupExpanding(object sender, Sync.GroupExpandCollapseChangingEventArgs e)
        {
            if (e.Groups.Count > 0)
            {
                GroupResult groupToExpand = e.Groups[0];
                if (expandedGroup == null || groupToExpand.Key != expandedGroup.Key) 
                {
                    // Every group whose key differs from the requested one is collapsed before
                    // that group is expanded.
                    foreach (GroupResult group in listViewFood.DataSource.Groups)
                    {
                        if(groupToExpand.Key != group.Key)
                        {
                            listViewFood.CollapseGroup(group);
                        }
                    }
                    expandedGroup = groupToExpand;
                    listViewFood.ExpandGroup(expandedGroup);
                }
            }
        }
    }
}

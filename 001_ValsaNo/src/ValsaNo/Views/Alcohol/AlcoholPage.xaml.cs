/*
 * Shows alcohol items in a grouped Syncfusion list view whose group header and item templates are
 * built in code, and gives the list view itself to the view model. Selecting an item pushes a
 * detail page for it, with the inherited isTransitioning flag blocking further pushes while one is
 * under way. Expanding a group collapses every other group, so this handler keeps one group open
 * at a time.
 */
using System;
using System.Timers;
using MonkeyCache;
using MonkeyCache.SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using Syncfusion.DataSource.Extensions;
using AdvancedTimer.Forms.Plugin.Abstractions;
using Xamarin.Essentials;
using ValsaNo.Models;
using ValsaNo.ViewModels;
using ValsaNo.Services;


namespace ValsaNo.Views.Alcohol
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlcoholPage : ZENVARIXLocationContentPage<AlcoholViewModel, AlcoholItem, AlcoholItem>
    {

        AlcoholViewModel viewModel { get; set; }

        /// <summary>
        /// Remembers the last group opened through the expanding handler and stays null until the
        /// first expansion.
        /// </summary>
        GroupResult expandedGroup { get; set; }

        public AlcoholPage()
        {
            InitializeComponent();
            listViewAlcohol.GroupHeaderTemplate = new DataTemplate(LoadGroupHeaderTemplate);
            // The item template receives this page through parentValues, so each generated item
            // can reach the page.
            listViewAlcohol.ItemTemplate = new DataTemplate(new AlcoholItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate);

            BindingContext = viewModel = new AlcoholViewModel(listViewAlcohol);

            locationDependentItem = "wine and spirits";

            if (Device.RuntimePlatform == "iOS")
            {
                // On iOS only, the view model's update command scrolls the no-results pane back to
                // its top when the list is empty, posting the scroll to the main thread because it
                // changes the UI.
                viewModel.viewUpdatedCommand = new Command(() =>
                {
                    if (viewModel.listEmpty == true)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            noResultsPane.ScrollToAsync(0, 0, false);
                        });
                    }
                });
            }
        }


        protected async void listViewAlcohol_onItemSelected(object sender, ItemSelectionChangingEventArgs args)
        {
            if (args.AddedItems.Count > 0)
            {
                AlcoholItem item = args.AddedItems[0] as AlcoholItem;
                // Stops when a navigation is already under way or when the added entry is not an
                // AlcoholItem.
                if (isTransitioning == true || item == null)
                {
                    return;
                }

                isTransitioning = true;

                await Navigation.PushAsync(new AlcoholDetailPage(new AlcoholDetailViewModel(item)));

                // Clearing the selection once the push returns lets the same item be selected
                // again.
                listViewAlcohol.SelectedItem = null;
            }
        }


        protected void listViewAlcohol_onGroupExpanding(object sender, GroupExpandCollapseChangingEventArgs e)
        {
            if (e.Groups.Count > 0)
            {
                GroupResult group = e.Groups[0];

                // Expanding the group already recorded skips the collapse loop.
                if (this.expandedGroup == null || group.Key != this.expandedGroup.Key)
                {
                    foreach (GroupResult eachGroup in listViewAlcohol.DataSource.Groups)
                    {
                        if (group.Key != eachGroup.Key)
                            this.listViewAlcohol.CollapseGroup(eachGroup);
                    }

                    this.expandedGroup = group;

                    this.listViewAlcohol.ExpandGroup(this.expandedGroup);
                }
            }
        }
    }
}

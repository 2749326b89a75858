/*
 * Drives a beer list page that filters the list through a slide-out filter drawer, a package
 * filter row and a search bar. Each filter control finds its entry in ViewModel.FilterCollection
 * and runs the first option's optionTapped command. The view model is created in the constructor,
 * and the page hands it commands for opening the filter options pane and for refreshing the filter
 * icon. The drawer has a primary list and a secondary options pane that slide horizontally past
 * each other. The activeAnimation flag is shared by every slide animation, and optionsOpen records
 * whether the options pane is showing, which the drawer and back-button handlers read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Plugin.Calendars.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Syncfusion.SfNavigationDrawer.XForms;
using Syncfusion.Licensing;
using Xamarin.Essentials;
using AdvancedTimer.Forms.Plugin.Abstractions;
using ValsaNo.ViewModels;
using ValsaNo.Models;
using Syncfusion.SfGauge.XForms;
using ValsaNo.Models.BeerFilterDefinitions;

namespace ValsaNo.Views.Beers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BeersPage : ZENVARIXLocationContentPage<BeersViewModel, Beer, ListBeer>
    {
        /// <summary>
        /// Shared guard for every slide animation on the page. While it is true, any new open,
        /// close or top-filter toggle request returns at once and is dropped, not queued. It is
        /// cleared only after the awaited animations finish.
        /// </summary>
        private bool activeAnimation { get; set; } = false;

        // How quickly to animate sidebar drawer
        private uint drawerAnimationTime = 250;

        // Track drawer state since this works differently on iOS and Android
        private bool optionsOpen = false;

        public BeersPage(BeersPageMode pageMode = BeersPageMode.FindABeer, string title = null, IEnumerable<Beer> beerList = null, IEnumerable<BeerFilterType> avalableFilters = null)
        {
            InitializeComponent();
            listViewBeers.ItemTemplate = new DataTemplate(createBeerCell);
            // Each filter header cell is built from FilterHeaderTemplate, with this page passed in
            // parentValues.
            filterList.ItemTemplate = new DataTemplate(() => new ViewCell { View = (View)new FilterHeaderTemplate { parentValues = new object[] { this } }.LoadDataTemplate() });
            filterOptionsList.ItemTemplate = createFilterOptionTemplate();

            // The view model is given the list view itself, and the hooks below are assigned on
            // this instance.
            BindingContext = new BeersViewModel(pageMode, title, beerList, avalableFilters, listViewBeers);
            ViewModel.FilterToolbarItem = filterBeersToggle;
            // Opening the options pane slides the primary drawer content left while the options
            // pane slides in from the right. For example, with a drawer width of 300 the pane
            // starts at 360 and the content ends at -360.
            ViewModel.OpenSecondaryDrawer = new Command(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // A tap that arrives mid-animation is ignored rather than queued.
                    if (activeAnimation) return;

                    activeAnimation = true;

                    // Setup list view
                    filterOptionsList.ScrollTo(ViewModel.FilterOptionCollection.FirstOrDefault(), ScrollToPosition.Start, false);
                    // The pane is placed off-screen before it is made visible, so it never appears
                    // at its final position before sliding in.
                    filterOptionsView.TranslationX = drawerContent.Width * 1.2;
                    filterOptionsView.IsVisible = true;

                    await Task.WhenAll(
                        drawerContent.TranslateTo(drawerContent.Width * -1.2, 0, drawerAnimationTime, Easing.CubicOut),
                        filterOptionsView.TranslateTo(0, 0, drawerAnimationTime, Easing.CubicIn)
                    );

                    // Set only once both slides have finished. FilterDrawer_Opening and
                    // OnBackButtonPressed read this flag to decide what to close.
                    optionsOpen = true;
                    activeAnimation = false;
                });
            });

            // Hide the filter button and hide/show the search options depending on whether we are viewing a sublist or not
            if (pageMode == BeersPageMode.SubList)
            {
                // Only one item is removed: the first toolbar item that is not filterBeersToggle.
                // The break ends the enumeration straight after the removal, so the loop never
                // continues over the collection it just changed.
                foreach (ToolbarItem item in this.ToolbarItems)
                {
                    if (item != filterBeersToggle)
                    {
                        this.ToolbarItems.Remove(item);
                        break;
                    }
                }

                // In sub-list mode both toggle icons are hidden and the search row is shown
                // permanently in place of the package filter row.
                showSearch.IsVisible = false;
                hideSearch.IsVisible = false;
                staticSearch.IsVisible = true;
                topFilterContainer.IsVisible = false;
                searchContainer.IsVisible = true;
            }
            else
            {
                // Package tap handlers are wired only outside sub-list mode, where that row is
                // visible.
                SetupPackageFilter();
            }

            // See searchBarBeerSearch_TextChanged()
            Resources["searchFilterColor"] = Application.Current.Resources["Fg"];

            // These handlers are attached once here and cover every open and close of the drawer.
            filterDrawer.Opening += FilterDrawer_Opening;
            filterDrawer.Closing += FilterDrawer_Closing;

            locationDependentItem = "beer inventory";
            // A location is demanded only in find-a-beer mode.
            locationRequired = ViewModel.isFindABeer;

            // Raising the page-level "FilterIcon" change lets bindings on the page re-read the
            // icon when the view model asks.
            ViewModel.FilterIconChanged = new Command(() =>
            {
                OnPropertyChanged("FilterIcon");
            });

            if (Device.RuntimePlatform == Device.iOS)
            {
                // Only iOS gets this hook. When the view model reports an update and the list is
                // empty, the no-results pane is scrolled back to the top on the main thread. The
                // scroll task is not awaited.
                ViewModel.viewUpdatedCommand = new Command(() =>
                {
                    // Fix scroll position when refreshing list
                    if (ViewModel.listEmpty)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            noResultsPane.ScrollToAsync(0, 0, false);
                        });
                    }
                });
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Every time the page reappears, for example after returning from a detail page, the
            // drawer starts closed.
            filterDrawer.IsOpen = false;

            if (ViewModel.isFindABeer)
            {
                int footerHeight;

                if (Device.RuntimePlatform == "iOS")
                {
                    draftPriceFooter.VerticalOptions = LayoutOptions.StartAndExpand;
                    // If the resource does not parse as an integer, TryParse leaves footerHeight
                    // at 0 and the footer row collapses.
                    int.TryParse(Application.Current.Resources["RowHeightL"].ToString(), out footerHeight);
                }
                else
                {
                    int.TryParse(Application.Current.Resources["RowHeightM"].ToString(), out footerHeight);
                }

                rowDefinitionFooter.Height = footerHeight;
            }
            else
            {
                // Outside find-a-beer mode the footer row takes no space.
                rowDefinitionFooter.Height = 0;
            }


            if (ViewModel.IsInitialized)
            {
                // Skipped on the first appearance if the view model is not yet initialized.
                ViewModel.UpdateBeerRatings();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        #region Package Filter
        private void SetupPackageFilter()
        {
            // All three labels share one command, and each tap supplies its own group through
            // CommandParameter.
            var packageCommand = new Command<BeerPackageGroup>((packageGroup) =>
            {
                SetPackageFilter(packageGroup);
            });

            packageFilter_all.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = packageCommand,
                CommandParameter = BeerPackageGroup.all
            });

            packageFilter_drafts.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = packageCommand,
                CommandParameter = BeerPackageGroup.drafts
            });

            packageFilter_bottles.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = packageCommand,
                CommandParameter = BeerPackageGroup.bottles
            });
        }

        /// <summary>
        /// The chosen label is coloured Accent and the other two Fg, then the group is forwarded to
        /// the Package filter's first option. If there is no Package filter, only the colours
        /// change.
        /// </summary>
        public void SetPackageFilter(BeerPackageGroup packageGroup)
        {
            packageFilter_all.TextColor = packageGroup == BeerPackageGroup.all ? (Color)Application.Current.Resources["Accent"] : (Color)Application.Current.Resources["Fg"];
            packageFilter_drafts.TextColor = packageGroup == BeerPackageGroup.drafts ? (Color)Application.Current.Resources["Accent"] : (Color)Application.Current.Resources["Fg"];
            packageFilter_bottles.TextColor = packageGroup == BeerPackageGroup.bottles ? (Color)Application.Current.Resources["Accent"] : (Color)Application.Current.Resources["Fg"];

            var packageFilter = ViewModel.FilterCollection.FirstOrDefault(f => f.type == BeerFilterType.Package);

            if (packageFilter == null) return;
            packageFilter.filterOptions.FirstOrDefault()?.optionTapped?.Execute(packageGroup);
        }
        #endregion

        #region QuickActions

        /// <summary>
        /// Open the beer detail page in response to a list view item being tapped
        /// </summary>
        protected void listViewBeers_onItemSelected(object sender, ItemTappedEventArgs args)
        {
            // ArgumentException serves as an early exit when the tapped item is not a ListBeer or
            // its id is not found, so the tap does nothing. The same catch also swallows an
            // ArgumentException raised while building or presenting the detail page.
            try
            {
                // Get beer model from selected item
                ListBeer listBeer = args.Item as ListBeer ?? throw new ArgumentException();

                // Open beer details
                Beer beer = ViewModel.GetElementById(listBeer.beerId) ?? throw new ArgumentException();
                // Prices appear only in find-a-beer mode when the current store displays them, and
                // purchase dates appear only outside that mode. UpdateBeerListDetails lets the
                // detail page write a changed beer back into this list.
                BeerDetailViewModel beerDetailsViewModel = new BeerDetailViewModel(beer)
                {
                    DisplayPrices = ViewModel.isFindABeer && App.currentStoreDisplayPrices,
                    DisplayPurchaseDates = !ViewModel.isFindABeer,
                    UpdateBeerListDetails = new Command<Beer>((updatedBeer) =>
                    {
                        ViewModel.UpdateBeerRecord(updatedBeer);
                    })
                };

                // The tapped list item is passed along as the highlightable element for the
                // transition.
                PresentPage(new BeerDetailPage(beerDetailsViewModel), false, new HighlightableElementModel
                {
                    listItem = listBeer,
                    runParallel = false,
                });
            }
            catch (ArgumentException) { }
        }
        #endregion

        /// <summary>
        /// Update the beer list filter in response to text changes in the search bar
        /// </summary>
        protected void searchBarBeerSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            string searchText = e.NewTextValue;

            // Update search icon color
            if (string.IsNullOrWhiteSpace(searchText))
            {
                // Empty or whitespace-only text shows the icon in Fg and dims the clear button to
                // 0.2. Any other text switches to Accent and 0.8.
                Resources["searchFilterColor"] = Application.Current.Resources["Fg"];
                clearSearchButton.Opacity = 0.2;
            }
            else
            {
                Resources["searchFilterColor"] = Application.Current.Resources["Accent"];
                clearSearchButton.Opacity = 0.8;
            }

            var searchFilter = ViewModel.FilterCollection.FirstOrDefault(f => f.type == BeerFilterType.Search);

            if (searchFilter == null) return;
            // The raw text, including whitespace, is forwarded to the Search filter's first
            // option. Nothing is filtered if no Search filter exists.
            searchFilter.filterOptions.FirstOrDefault()?.optionTapped?.Execute(searchText);
        }

        /// <summary>
        /// Reset the search text in response to the clear search button being tapped
        /// </summary>
        protected void clearSearchTapped(object sender, EventArgs e)
        {
            // Setting Text to empty raises TextChanged when the text actually changes, so the
            // colour and the search filter reset through the handler above.
            searchBarBeerSearch.Text = string.Empty;
        }

        private async void toggleTopFilter(object sender, System.EventArgs e)
        {
            // The toggle only works in find-a-beer mode.
            if (ViewModel.isFindABeer)
            {
                await animateTopFilter();
            }
        }

        /// <summary>
        /// Toggles between the package row and the search row by sliding both horizontally. Showing
        /// search with a row width of 360 and a showSearch width of 30 starts the search row at 360
        /// - 52 = 308 and slides the package row to -360. Hiding reverses this: the package row
        /// starts at -308 and the search row slides out to 360.
        /// </summary>
        private async Task animateTopFilter(uint animationTime = 150)
        {
            if (activeAnimation) return;

            activeAnimation = true;
            // Search box is hidden and should be shown
            if (!searchContainer.IsVisible)
            {
                // Update icon properties
                showSearch.Opacity = 0;
                hideSearch.Opacity = 1;

                // Sets the container off screen to the right, makes it visible, and slides in
                searchContainer.TranslationX = topFilterContainer.Width - (showSearch.Width + 22);
                searchContainer.IsVisible = true;

                await Task.WhenAll(
                    searchContainer.TranslateTo(0, 0, animationTime, Easing.CubicInOut),
                    topFilterContainer.TranslateTo(topFilterContainer.Width * -1, 0, animationTime, Easing.CubicInOut));
            }
            // Search box should be hidden
            else
            {
                // Update icon properties
                showSearch.Opacity = 1;
                hideSearch.Opacity = 0;

                // Sets the filter container off screen to the left and slides in
                topFilterContainer.TranslationX = (topFilterContainer.Width * -1) + (showSearch.Width + 22);

                await Task.WhenAll(
                    searchContainer.TranslateTo(topFilterContainer.Width, 0, animationTime, Easing.CubicInOut),
                    topFilterContainer.TranslateTo(0, 0, animationTime, Easing.CubicInOut)
                );
                // The search row is hidden only after it has slid out, so it stays visible during
                // the animation.
                searchContainer.IsVisible = false;
            }

            activeAnimation = false;
        }

        #region Primary Filter Drawer Event Handlers

        /// <summary>
        /// When the "Clear Filters" link is tapped, highlight the clear filters region,
        /// reset filters, close the filter drawer, and (if animations are disabled)
        /// show an updated beer list.
        /// </summary>
        protected void buttonClearFilters_Clicked(object sender, EventArgs e)
        {
            // Task.Run starts the filter reset on a pool thread as soon as the list is built,
            // before highlightElement receives it.
            highlightElement(null, null, null, sender as Xamarin.Forms.Button, null, 150, true, new List<Task>() {
                Task.Run(() => { ViewModel.FilterCollection.ResetFilters(); }),
            });
        }

        protected void buttonFilter_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Toggles the primary drawer on the main thread.
                filterDrawer.ToggleDrawer();
            });
        }
        #endregion

        #region Secondary Filter Drawer Event Handlers

        protected void closeSecondaryDrawer_Tapped(object sender, EventArgs e)
        {
            // This reverses the open animation. The content is pinned at -1.2 widths and slides
            // back to 0 while the options pane slides out to the right. The pane is hidden and
            // optionsOpen cleared only afterwards. The async lambda runs as a fire-and-forget
            // Action.
            Action closeDrawer = new Action(async () =>
            {
                if (activeAnimation) return;

                activeAnimation = true;

                drawerContent.TranslationX = drawerContent.Width * - 1.2;

                await Task.WhenAll(
                    drawerContent.TranslateTo(0, 0, drawerAnimationTime, Easing.CubicIn),
                    filterOptionsView.TranslateTo(drawerContent.Width * 1.2, 0, drawerAnimationTime, Easing.CubicOut)
                );

                filterOptionsView.IsVisible = false;
                optionsOpen = false;
                activeAnimation = false;
            });

            // Animate back button if tapped
            if (sender is Frame)
            {
                // When the tap comes from the back frame, its labels and frame are highlighted,
                // and the close is marshalled to the main thread from the transition task. A null
                // sender, as sent by OnBackButtonPressed, skips this and closes directly.
                highlightElement(new HighlightableElementModel() {
                    labels = new List<Label>() {
                        closeFilterDetailsText,
                        closeFilterDetailsArrow
                    },
                    frames = new List<Frame>() {
                        closeFilterDetails
                    },
                    runParallel = false,
                    transitions = new List<Task>() {
                        Task.Run(() => {
                            Device.BeginInvokeOnMainThread(() => { closeDrawer(); });
                        })
                    },
                });
                return;
            }

            // Close drawer with no animation otherwise
            Device.BeginInvokeOnMainThread(() => { closeDrawer(); });

        }
        #endregion

        #region Drawer Event Handlers

        // Handler fired during opening of BeersPage drawer
        private void FilterDrawer_Opening(object sender, Syncfusion.SfNavigationDrawer.XForms.CancelEventArgs e)
        {
            // Close filter options if they are open
            if (optionsOpen)
                ResetFilterDrawer();

            // Disable list scroll if on Android. iOS does this automatically due to how it handles sidebars, so don't reset it.
            if (Device.RuntimePlatform == Device.Android)
                listViewBeers.IsEnabled = false;
        }

        // Handler fired during closing of BeersPage drawer
        private void FilterDrawer_Closing(object sender, Syncfusion.SfNavigationDrawer.XForms.CancelEventArgs e)
        {
            // Reenable list scroll if on Android. iOS does this automatically due to how it handles sidebars, so don't reset it.
            if (Device.RuntimePlatform == Device.Android)
                listViewBeers.IsEnabled = true;
        }

        // Helper method to reset sidebar display
        private void ResetFilterDrawer()
        {
            // Resets instantly, without animation, so the drawer opens on the primary list.
            // filterOptionsView.TranslationX is left as is, and the open command sets it again
            // before showing the pane.
            drawerContent.TranslationX = 0;
            filterOptionsView.IsVisible = false;
            optionsOpen = false;
        }

        // Override this event to make sure we resize the drawers if the accessiblity settings are changed dynamically on the phone
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            try
            {
                // Non-positive widths are skipped. A width of 400 gives drawers of 280 and, on iOS
                // only, touch thresholds of 320. Any exception from the drawer settings is
                // swallowed.
                if (width > 0)
                {
                    filterDrawer.DrawerWidth = (float)(width * 0.7);
                    filterDrawer.SecondaryDrawerSettings.DrawerWidth = (float)(width * 0.7);

                    if (Device.RuntimePlatform == "iOS")
                    {
                        filterDrawer.TouchThreshold = (float)(width * 0.8);
                        filterDrawer.SecondaryDrawerSettings.TouchThreshold = (float)(width * 0.8);
                    }
                }
            }
            catch { }
        }

        #endregion

        #region Back Button Handler
        // Special handler to close the filters pane instead of navigating away form the page is the drawer is open
        protected override bool OnBackButtonPressed()
        {
            // Back first closes the options pane if it is showing, leaving the drawer open.
            // Otherwise it closes the drawer. In both cases returning true consumes the press, and
            // navigation happens only when the drawer is already closed.
            if (filterDrawer.IsOpen)
            {
                if (optionsOpen)
                {
                    closeSecondaryDrawer_Tapped(null, null);
                    return true;
                }

                filterDrawer.IsOpen = false;
                return true;
            }

            return base.OnBackButtonPressed();
        }
        #endregion
    }
}

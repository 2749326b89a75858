/*
 * Shows stores as a list or a map and runs in one of two modes: Browser, where tapping a store
 * opens its detail page and a button sets the current store, and Picker, where tapping selects a
 * store and closes the modal. The constructor builds the view model and binds the toolbar icons to
 * page resource keys, so other methods swap an icon by assigning that key. OnAppearing resets to
 * the list unless keepMap is set, then starts initPage, which loads, scrolls or refreshes on a
 * background task, and applies a map style chosen from the light-theme preference. OnDisappearing
 * stores the current store id, so the next appearance can tell whether the list must reload.
 * viewSwitch_Clicked flips between list and map with a rotation animation, and the dismissing flag
 * stops dismissAsModal from popping twice.
 */
using AdvancedTimer.Forms.Plugin.Abstractions;
using System;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Essentials;
using System.Threading.Tasks;
using ValsaNo.ViewModels;
using ValsaNo.Models;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ValsaNo.Views.Locations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationsPage : ZENVARIXContentPage
    {
        /// <summary>
        /// Set once in the constructor and also used as the page's BindingContext, so bindings and
        /// code-behind share one instance.
        /// </summary>
        LocationsViewModel viewModel;

        //Speed of flip animation between list view and map view in ms
        const uint flipSpeed = 150;

        /// <summary>
        /// Read and cleared in OnAppearing, so a true value keeps the current view for one
        /// appearance only.
        /// </summary>
        public bool keepMap = false;

        //Tracks last current store id to allow us to update the list if changed
        int lastCurrentStore = -1;
        /// <summary>
        /// Set by dismissAsModal before its first await, so later calls (a second tap, or a tap
        /// followed by the cancel button) return early.
        /// </summary>
        bool dismissing = false;

        /// <summary>
        /// Chooses between Picker and Browser behaviour in initPage, the tap handler and the
        /// set-current button.
        /// </summary>
        readonly LocationsPageMode pageMode;
        
        #region MAP_STYLES

        /// <summary>
        /// Passed to MapStyle.FromJson in OnAppearing when the light-theme preference is false or
        /// missing.
        /// </summary>
        const string darkMapStyle = "[{\"featureType\":\"all\",\"elementType\":\"labels.text.fill\",\"stylers\":[{\"saturation\":36},{\"color\":\"#000000\"},{\"lightness\":40}]},{\"featureType\":\"all\",\"elementType\":\"labels.text.stroke\",\"stylers\":[{\"visibility\":\"on\"},{\"color\":\"#000000\"},{\"lightness\":16}]},{\"featureType\":\"all\",\"elementType\":\"labels.icon\",\"stylers\":[{\"visibility\":\"off\"}]},{\"featureType\":\"administrative\",\"elementType\":\"geometry.fill\",\"stylers\":[{\"color\":\"#000000\"},{\"lightness\":20}]},{\"featureType\":\"administrative\",\"elementType\":\"geometry.stroke\",\"stylers\":[{\"color\":\"#000000\"},{\"lightness\":17},{\"weight\":1.2}]},{\"featureType\":\"administrative\",\"elementType\":\"labels.icon\",\"stylers\":[{\"color\":\"#daaa00\"},{\"visibility\":\"on\"},{\"saturation\":\"0\"},{\"lightness\":\"0\"}]},{\"featureType\":\"administrative.country\",\"elementType\":\"labels.text.fill\",\"stylers\":[{\"color\":\"#daaa00\"}]},{\"featureType\":\"administrative.country\",\"elementType\":\"labels.text.stroke\",\"stylers\":[{\"color\":\"#323232\"}]},{\"featureType\":\"administrative.locality\",\"elementType\":\"labels.text.fill\",\"stylers\":[{\"color\":\"#969696\"}]},{\"featureType\":\"landscape\",\"elementType\":\"geometry\",\"stylers\":[{\"color\":\"#3D3935\"},{\"lightness\":0}]},{\"featureType\":\"landscape.man_made\",\"elementType\":\"geometry.stroke\",\"stylers\":[{\"visibility\":\"on\"},{\"color\":\"#191919\"}]},{\"featureType\":\"poi\",\"elementType\":\"geometry\",\"stylers\":[{\"color\":\"#000000\"},{\"lightness\":21}]},{\"featureType\":\"road.highway\",\"elementType\":\"geometry.fill\",\"stylers\":[{\"color\":\"#000000\"},{\"lightness\":17}]},{\"featureType\":\"road.highway\",\"elementType\":\"geometry.stroke\",\"stylers\":[{\"color\":\"#000000\"},{\"lightness\":29},{\"weight\":0.2}]},{\"featureType\":\"road.arterial\",\"elementType\":\"geometry\",\"stylers\":[{\"color\":\"#000000\"},{\"lightness\":18}]},{\"featureType\":\"road.local\",\"elementType\":\"geometry\",\"stylers\":[{\"color\":\"#000000\"},{\"lightness\":16}]},{\"featureType\":\"transit\",\"elementType\":\"geometry\",\"stylers\":[{\"color\":\"#000000\"},{\"lightness\":19}]},{\"featureType\":\"transit.station.rail\",\"elementType\":\"all\",\"stylers\":[{\"visibility\":\"on\"}]},{\"featureType\":\"transit.station.rail\",\"elementType\":\"labels.text.fill\",\"stylers\":[{\"color\":\"#969696\"}]},{\"featureType\":\"transit.station.rail\",\"elementType\":\"labels.text.stroke\",\"stylers\":[{\"color\":\"#323232\"}]},{\"featureType\":\"transit.station.rail\",\"elementType\":\"labels.icon\",\"stylers\":[{\"visibility\":\"on\"},{\"lightness\":\"0\"},{\"saturation\":\"100\"},{\"hue\":\"#ffe000\"},{\"gamma\":\"1.5\"},{\"weight\":\"1\"},{\"invert_lightness\":true}]},{\"featureType\":\"water\",\"elementType\":\"geometry\",\"stylers\":[{\"color\":\"#323232\"},{\"lightness\":17}]}]";
        /// <summary>
        /// Passed to MapStyle.FromJson in OnAppearing when the light-theme preference is true.
        /// </summary>
        const string lightMapStyle = "[{\"featureType\":\"administrative\",\"elementType\":\"all\",\"stylers\":[{\"saturation\":\"-100\"}]},{\"featureType\":\"administrative\",\"elementType\":\"labels.text.fill\",\"stylers\":[{\"color\":\"#000000\"}]},{\"featureType\":\"administrative\",\"elementType\":\"labels.text.stroke\",\"stylers\":[{\"color\":\"#ffffff\"}]},{\"featureType\":\"administrative.province\",\"elementType\":\"all\",\"stylers\":[{\"visibility\":\"off\"},{\"lightness\":\"0\"},{\"saturation\":\"0\"}]},{\"featureType\":\"landscape\",\"elementType\":\"all\",\"stylers\":[{\"saturation\":\"0\"},{\"lightness\":\"0\"},{\"visibility\":\"on\"},{\"gamma\":\"1.00\"},{\"color\":\"#eae1c8\"}]},{\"featureType\":\"poi\",\"elementType\":\"all\",\"stylers\":[{\"saturation\":\"0\"},{\"lightness\":\"0\"},{\"visibility\":\"simplified\"}]},{\"featureType\":\"poi\",\"elementType\":\"geometry.fill\",\"stylers\":[{\"color\":\"#eae1c8\"}]},{\"featureType\":\"poi\",\"elementType\":\"geometry.stroke\",\"stylers\":[{\"color\":\"#ffffff\"}]},{\"featureType\":\"poi\",\"elementType\":\"labels.text.fill\",\"stylers\":[{\"color\":\"#8f8b7c\"},{\"visibility\":\"on\"}]},{\"featureType\":\"poi\",\"elementType\":\"labels.text.stroke\",\"stylers\":[{\"color\":\"#ffffff\"},{\"visibility\":\"on\"}]},{\"featureType\":\"poi\",\"elementType\":\"labels.icon\",\"stylers\":[{\"visibility\":\"off\"},{\"hue\":\"#ffc900\"}]},{\"featureType\":\"road\",\"elementType\":\"all\",\"stylers\":[{\"saturation\":\"0\"},{\"lightness\":\"0\"},{\"gamma\":\"1\"},{\"color\":\"#b5b09d\"}]},{\"featureType\":\"road\",\"elementType\":\"geometry.fill\",\"stylers\":[{\"color\":\"#b5b09d\"}]},{\"featureType\":\"road\",\"elementType\":\"geometry.stroke\",\"stylers\":[{\"color\":\"#ffffff\"}]},{\"featureType\":\"road\",\"elementType\":\"labels.text.fill\",\"stylers\":[{\"color\":\"#000000\"}]},{\"featureType\":\"road\",\"elementType\":\"labels.text.stroke\",\"stylers\":[{\"color\":\"#ffffff\"}]},{\"featureType\":\"road\",\"elementType\":\"labels.icon\",\"stylers\":[{\"visibility\":\"off\"}]},{\"featureType\":\"road.highway\",\"elementType\":\"geometry.fill\",\"stylers\":[{\"color\":\"#b5b09d\"}]},{\"featureType\":\"road.highway\",\"elementType\":\"geometry.stroke\",\"stylers\":[{\"color\":\"#ffffff\"}]},{\"featureType\":\"road.highway\",\"elementType\":\"labels.text\",\"stylers\":[{\"color\":\"#000000\"}]},{\"featureType\":\"road.highway\",\"elementType\":\"labels.text.stroke\",\"stylers\":[{\"color\":\"#ffffff\"}]},{\"featureType\":\"road.highway\",\"elementType\":\"labels.icon\",\"stylers\":[{\"visibility\":\"off\"}]},{\"featureType\":\"road.highway.controlled_access\",\"elementType\":\"labels.icon\",\"stylers\":[{\"visibility\":\"off\"}]},{\"featureType\":\"road.arterial\",\"elementType\":\"all\",\"stylers\":[{\"lightness\":\"30\"}]},{\"featureType\":\"road.arterial\",\"elementType\":\"geometry.fill\",\"stylers\":[{\"color\":\"#b5b09d\"}]},{\"featureType\":\"road.arterial\",\"elementType\":\"geometry.stroke\",\"stylers\":[{\"color\":\"#ffffff\"}]},{\"featureType\":\"road.arterial\",\"elementType\":\"labels.icon\",\"stylers\":[{\"visibility\":\"off\"}]},{\"featureType\":\"road.local\",\"elementType\":\"all\",\"stylers\":[{\"lightness\":\"40\"}]},{\"featureType\":\"road.local\",\"elementType\":\"labels.icon\",\"stylers\":[{\"visibility\":\"off\"}]},{\"featureType\":\"transit\",\"elementType\":\"all\",\"stylers\":[{\"saturation\":-100},{\"visibility\":\"simplified\"},{\"color\":\"#b5b09d\"}]},{\"featureType\":\"transit\",\"elementType\":\"labels.icon\",\"stylers\":[{\"visibility\":\"off\"}]},{\"featureType\":\"transit.line\",\"elementType\":\"labels.icon\",\"stylers\":[{\"visibility\":\"off\"}]},{\"featureType\":\"water\",\"elementType\":\"geometry\",\"stylers\":[{\"lightness\":-25},{\"saturation\":-97},{\"color\":\"#8f8b7c\"}]},{\"featureType\":\"water\",\"elementType\":\"labels\",\"stylers\":[{\"lightness\":-25},{\"saturation\":-100},{\"visibility\":\"on\"},{\"color\":\"#ffffff\"}]}]";

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Constructor
        /// </summary>
        public LocationsPage(LocationsPageMode locationsPageMode = LocationsPageMode.Browser, string buttonText = "SET AS CURRENT STORE", Command<Store> selectCommand = null)
        {
            // Must run first, because later steps use named XAML elements such as viewSwitch and
            // BrowseLocationsPage.
            InitializeComponent();

            pageMode = locationsPageMode;

            // The view model receives the mode, the button caption and the optional select
            // command, which may be null.
            BindingContext = viewModel = new LocationsViewModel(pageMode, buttonText, selectCommand);

            viewModel.Title = pageMode == LocationsPageMode.Browser ? "Locations" : "Select a Location";

            //Flip to listview or mapview, depending on currently visible view
            Resources["viewSwitcherIcon"] = Application.Current.Resources["iconMap"];
            // The toolbar item follows the page resource key, so a later assignment to
            // Resources["viewSwitcherIcon"] changes the icon without touching the item.
            viewSwitch.SetDynamicResource(MenuItem.IconImageSourceProperty, "viewSwitcherIcon");

            // Only pickers get a close button, because only they are expected to be shown modally.
            if(pageMode == LocationsPageMode.Picker)
            {
                //Show cancel button for pickers
                var cancelButton = new ToolbarItem()
                {
                    Command = new Command(() =>
                    {
                        // Does nothing if no modal is on the stack or a dismiss is already under
                        // way.
                        dismissAsModal();
                    })
                };

                Resources["closePickerIcon"] = Application.Current.Resources["iconClose"];
                // Same dynamic-resource pattern as the view switcher icon.
                cancelButton.SetDynamicResource(MenuItem.IconImageSourceProperty, "closePickerIcon");

                BrowseLocationsPage.ToolbarItems.Add(cancelButton);

            }

            // iOS only: when the view model signals an update and the list is empty, noResultsPane
            // scrolls to the top without animation; BeginInvokeOnMainThread keeps the scroll on
            // the UI thread whichever thread raises the command.
            if(Device.RuntimePlatform == Device.iOS)
            {
                viewModel.viewUpdatedCommand = new Command(() =>
                {
                    if (viewModel.listEmpty)
                    {
                        Device.BeginInvokeOnMainThread(() => noResultsPane.ScrollToAsync(0.0, 0.0, false));
                    }
                });
            }

            // Subscribes to the view model's changes; the handler reacts to LocationAvailable
            // only.
            viewModel.PropertyChanged += LocationsPage_PropertyChanged;

        }

        private void LocationsPage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(viewModel.LocationAvailable))
            {
                // The user's own location appears on the map only while the view model reports it
                // as available.
                map.MyLocationEnabled = viewModel.LocationAvailable;
            }
        }

        #endregion

        #region EVENT HANDLERS

        protected override void OnAppearing()
        {
            base.OnAppearing();

            //Reset to list on open
            if (!keepMap)
            {
                // A flip to the map leaves the hidden list at -90 degrees, so without this reset
                // the list would reappear edge-on and invisible.
                listViewLocations.RotationY = 0;

                mapViewLocations.IsVisible = false;
                listViewLocations.IsVisible = true;

                Resources["viewSwitcherIcon"] = Application.Current.Resources["iconMap"];
            }
            else
            {
                // keepMap applies to one appearance only, so the next plain appearance resets to
                // the list again.
                keepMap = false;
            }

            // initPage is async void and not awaited, so the map style below is applied while
            // loading may still be running.
            initPage();


            //Set map theme based on apps current theme
            map.MapStyle = Preferences.Get(PreferenceKeySettings.LightTheme.ToString(), false, PreferenceKeyShareName.Settings.ToString()) ?
                    Xamarin.Forms.GoogleMaps.MapStyle.FromJson(lightMapStyle) : Xamarin.Forms.GoogleMaps.MapStyle.FromJson(darkMapStyle);
        }

        /// <summary>
        /// The whole body runs on the thread pool. The branches are checked in order: an empty
        /// collection always loads first; a Picker with items scrolls to the first item; an
        /// initialized Browser reloads or only refreshes location.
        /// </summary>
        private async void initPage()
        {
            await Task.Run(async () =>
            {
                if (viewModel.displayCollection.Count == 0)
                {
                    viewModel.LoadCollectionCommand.Execute(false);
                }
                else if (pageMode == LocationsPageMode.Picker)
                {
                    //Set carousel to first item
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // UI work is sent back to the main thread because the surrounding code
                        // runs on a background task; the first item is centred without animation.
                        listViewLocationItems.ScrollTo(((IList)listViewLocationItems.ItemsSource)[0], ScrollToPosition.Center, false);
                    });

                }
                else if (viewModel.IsInitialized)
                {
                    //Reload the list if the current store changed since last time
                    if (lastCurrentStore != App.currentStoreId)
                    {
                        viewModel.LoadCollectionCommand.Execute(false);
                    }
                    else
                    {
                        viewModel.UpdateLocation();
                    }
                }
            });
        }

        protected override void OnDisappearing()
        {
            // Records the current store so initPage can detect a change when the page appears
            // again.
            lastCurrentStore = App.currentStoreId;
        }

        //Reduce search bar clear button opacity when empty, used to hide clear button
        protected void searchBarStoreSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Whitespace-only text counts as empty and dims the clear button to 0.2.
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                clearSearchButton.Opacity = 0.2;
            }
            else
            {
                clearSearchButton.Opacity = 0.8;
            }

            // Every change, including clearing, re-filters the collection with the new text.
            viewModel.FilterCollectionCommand.Execute(e.NewTextValue);
        }

        //Clear search entry
        protected void clearSearchTapped(object sender, EventArgs e)
        {
            // Setting Text raises TextChanged, which dims the clear button and re-filters with an
            // empty string.
            searchBarStoreSearch.Text = string.Empty;
        }

        //Present the location detail page
        protected async void listViewLocations_onItemSelected(object sender, ItemTappedEventArgs args)
        {
            try
            {
                // A tapped item that is not a Store throws an ArgumentException, which the catch
                // below swallows, so the tap is ignored.
                if (!(args.Item is Store store)) throw new ArgumentException();

                if (pageMode == LocationsPageMode.Browser)
                {
                    // Browser mode opens the detail page and passes the store so it can be
                    // highlighted.
                    PresentPage(new LocationDetailPage(new LocationDetailViewModel(store)), false, new HighlightableElementModel() { listItem = store });
                }
                else
                {
                    // In Picker mode the store is marked selected and there is a 100 ms pause
                    // before the command runs and the modal closes.
                    store.IsSelected = true;
                    await Task.Delay(100);

                    // With no select command, the tap only marks the store and dismisses.
                    viewModel.SelectStoreCommand?.Execute(store);

                    dismissAsModal();
                }
            }
            catch (ArgumentException)
            {
            }
        }

        //Change current store to selected store
        protected void buttonSetCurrent_Clicked(object sender, EventArgs e)
        {
            // Clicks from anything other than a Button are ignored.
            if (!(sender is Button button)) return;

            try
            {
                // CommandParameter must be a boxed int; null or another type throws, and the bare
                // catch below shows the error popup.
                int storeId = (int)button.CommandParameter;

                var selectedStore = viewModel.GetStore(storeId);

                if (pageMode == LocationsPageMode.Picker)
                {
                    // Picker mode selects and dismisses at once, without the highlight animation.
                    viewModel.SelectStoreCommand?.Execute(selectedStore);

                    dismissAsModal();
                }
                else
                {
                    // Task.Run starts the work immediately and the task is handed to
                    // highlightElement in a list. Exceptions thrown inside that task do not reach
                    // the catch below, which covers only the synchronous steps.
                    highlightElement(null, null, null, button, null, 150, true, new List<Task>() { Task.Run(() =>
                    {
                        viewModel.SelectStoreCommand?.Execute(selectedStore);

                        if (pageMode == LocationsPageMode.Browser)
                        {
                            // Reloads after selecting, so the list reflects the new current store.
                            viewModel.LoadCollectionCommand.Execute(false);
                        }                        
                    })
                    });
                }
            }
            catch
            {
                // The popup is sent to the main thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayPopup("Unable to set store at this time, please try again later.", "OK");
                });
            }


        }

        protected async void viewSwitch_Clicked(object sender, EventArgs e)
        {
            // Cancelling both animations keeps rapid taps from leaving the two views mid-rotation.
            listViewLocations.CancelAnimations();
            mapViewLocations.CancelAnimations();

            // The visible view decides the direction of the flip.
            if (listViewLocations.IsVisible)
            {
                // The map starts edge-on at 90 degrees. The list turns 0 to -90 and is hidden,
                // then the map turns 90 to 0, giving one half-turn over two 150 ms legs.
                mapViewLocations.RotationY = 90;
                
                await listViewLocations.RotateYTo(-90, flipSpeed, Easing.CubicIn);
                
                listViewLocations.IsVisible = false;

                Resources["viewSwitcherIcon"] = Application.Current.Resources["iconList"];

                
                mapViewLocations.IsVisible = true;

                await mapViewLocations.RotateYTo(0, flipSpeed, Easing.CubicOut);
                // Pins the final angle at 0 even if the animation was cancelled partway.
                mapViewLocations.RotationY = 0;
            }
            else
            {
                // Mirror of the branch above: the list starts edge-on at -90 and the map turns
                // away to 90.
                listViewLocations.RotationY = -90;

                await mapViewLocations.RotateYTo(90, flipSpeed, Easing.CubicIn);
                
                mapViewLocations.IsVisible = false;

                Resources["viewSwitcherIcon"] = Application.Current.Resources["iconMap"];
                
                listViewLocations.IsVisible = true;

                await listViewLocations.RotateYTo(0, flipSpeed, Easing.CubicOut);
                listViewLocations.RotationY = 0;

            }
        }

        /// <summary>
        /// Async dismiss of modal
        /// </summary>
        private async void dismissAsModal()
        {
            // Returns when no modal is on the stack or a dismiss has already started.
            if (Navigation.ModalStack.Count <= 0 || dismissing == true)
                return;

            // Set before any await, so a call that arrives during the Android delay returns early.
            dismissing = true;

            //Delay on Android only
            if (Device.RuntimePlatform == Device.Android)
                await Task.Delay(100);

            // Checked again because the modal stack may have changed during the delay.
            if(Navigation.ModalStack.Count > 0)
                await Navigation.PopModalAsync();
        }

        #endregion
    }
}

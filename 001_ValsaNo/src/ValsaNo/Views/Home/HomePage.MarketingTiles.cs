/*
 * Responds to a tap on a home-page marketing tile by switching on the tile's type to navigate,
 * show a popup, start the delivery or ordering flow, open a browser link or ask the user to log
 * in. Most branches call highlightElement on the tile with 150 and true and pass the real action
 * as the last argument, which runs on the main thread through Device.BeginInvokeOnMainThread.
 * Navigation goes through the MainPage that Application.Current.MainPage is cast to. Some branches
 * catch exceptions and report them to App Center Crashes, tagged with the tile type.
 */
using System;
using System.Collections.Generic;

using ValsaNo.Models;
using ValsaNo.Views.Shared;
using ValsaNo.Views.Beers;
using ValsaNo.Views.Locations;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValsaNo.Views.Shared.Modals;

using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json.Linq;

namespace ValsaNo.Views.Home
{
    public partial class HomePage : ZENVARIXContentPage
    {
        /// <summary>
        /// A null tile does nothing. The Challenge branch can call this method again, with the same
        /// tile, after a login.
        /// </summary>
        async void marketingTile_Tapped(MarketingTile tile)
        {
            if(tile != null)
            {
                // Any type without a case, and Static, falls through with no action.
                switch (tile.type)
                {
                    case MarketingTileType.ZENVARIXGivesBack:
                        try
                        {
                            // The else branch makes the user pick a store first, so -1 marks that
                            // no current store is set.
                            if (App.currentStoreId != -1)
                                highlightElement(null, null, null, null, tile, 150, true, null, () => Device.BeginInvokeOnMainThread(async () => {
                                    // Navigation is awaited before CurrentPage is read, so the
                                    // filter goes to the page just opened. The ?. skips the filter
                                    // if that page is not a BeersPage.
                                    await(Application.Current.MainPage as MainPage).NavigateFromMenu(MenuItemType.Beer);
                                    (((Application.Current.MainPage as MainPage).Detail as NavigationPage)
                                        .CurrentPage as BeersPage)
                                        ?.SetPackageFilter(Models.BeerFilterDefinitions.BeerPackageGroup.drafts);
                                }));
                            else
                            {
                                // The picker is built before the popup. Its command sets the
                                // chosen store as current, then repeats the same Beer navigation
                                // and drafts filter as the branch above.
                                var locationsPage = new LocationsPage(LocationsPageMode.Picker, "SET AS CURRENT STORE", new Command<Store>((Store store) => {
                                        App.SetCurrentStore(store);
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            await ((Application.Current.MainPage as MainPage).NavigateFromMenu(MenuItemType.Beer));
                                            (((Application.Current.MainPage as MainPage).Detail as NavigationPage)
                                                .CurrentPage as BeersPage)
                                                ?.SetPackageFilter(Models.BeerFilterDefinitions.BeerPackageGroup.drafts);
                                        });
                                    }));
                                highlightElement(null, null, null, null, tile, 150, true, null, () => Device.BeginInvokeOnMainThread(async () => {
                                    // No highlight-free path here: the popup opens only after the
                                    // tile highlight. The last argument presents the locations
                                    // picker without running in parallel.
                                    await DisplayPopup("You must have a location selected to view it's local draft inventory.\n\nWould you like to select a store now?", "NOT NOW", "YES PLEASE", null, () =>
                                        PresentPage(locationsPage, true, new HighlightableElementModel() { runParallel = false }));
                                    }));
                            }
                        }
                        catch (Exception er) { Crashes.TrackError(er, new Dictionary<string, string> { { "ErrorLocation", "ValsaNo.ViewModels.HomeViewModel.marketingTile_Tapped()" }, { "TileType", tile.type.ToString() } }); }
                        break;
                    case MarketingTileType.Rating:
                        // Rating tiles go straight to the BeerProfile menu page.
                        highlightElement(null, null, null, null, tile, 150, true, null, ()=> Device.BeginInvokeOnMainThread(async () => {
                            await(Application.Current.MainPage as MainPage).NavigateFromMenu(MenuItemType.BeerProfile);
                        }));
                        break;
                    case MarketingTileType.Delivery:
                        highlightElement(null, null, null, null, tile, 150, true, null, ()=> Device.BeginInvokeOnMainThread(() =>
                        {
                            // If no store is cached, the ?. passes null deliveryServices to
                            // ShowDelivery.
                            ShowDelivery(App.currentStoreCache?.deliveryServices);
                        }));
                        break;
                    case MarketingTileType.Popup:
                        // If this branch throws, the catch refreshes the view model's lists on the
                        // main thread and also reports the error.
                        try
                        {
                            // A JObject referenceObject is turned into a PopupConfig. Any other
                            // type gives null through the as cast and falls through to the
                            // plain-text case.
                            var config = (tile.referenceObject as JObject)?.ToObject<PopupConfig>();
                            if (config != null)
                                highlightElement(null, null, null, null, tile, 150, true, null, ()=> Device.BeginInvokeOnMainThread(async () => {
                                    await DisplayPopup(config);
                                }));
                            else
                            {
                                // The text is shown only if referenceObject is a non-blank string.
                                // Otherwise the tap does nothing.
                                var message = tile.referenceObject as string;
                                if(!String.IsNullOrWhiteSpace(message))
                                    highlightElement(null, null, null, null, tile, 150, true, null, ()=> Device.BeginInvokeOnMainThread(async () => {
                                        await DisplayPopup(message);
                                    }));
                            }
                        }
                        catch (Exception er) { Device.BeginInvokeOnMainThread(async () => await viewModel.UpdateLists(true)); Crashes.TrackError(er, new Dictionary<string, string> { { "ErrorLocation", "ValsaNo.Views.HomePage.marketingTile_Tapped" }, { "TileType", tile.type.ToString() } }); }
                        break;
                    case MarketingTileType.Static:
                        break;
                    case MarketingTileType.Other:
                        try
                        {
                            // The string must name a MenuItemType. For example, "Beer" navigates
                            // to that menu page. A non-string value or an unknown name makes
                            // TryParse fail, so nothing happens.
                            if (Enum.TryParse(tile.referenceObject as string, out MenuItemType linkedPage))
                            {
                                highlightElement(null, null, null, null, tile, 150, true, null, ()=> Device.BeginInvokeOnMainThread(async () => {
                                    await (Application.Current.MainPage as MainPage).NavigateFromMenu(linkedPage);
                                }));
                            }
                        }
                        catch (Exception er) { Crashes.TrackError(er, new Dictionary<string, string> { { "ErrorLocation", "ValsaNo.ViewModels.HomeViewModel.marketingTile_Tapped()" }, { "TileType", tile.type.ToString() } }); }
                        break;
                    case MarketingTileType.Challenge:
                        // Only logged-in users get the highlight and the BeerProfile navigation.
                        // Others get a sign-in popup at once, and the LoginPage callback re-enters
                        // this method with the same tile.
                        if (UserAuthority.Current?.IsLoggedIn == true)
                            highlightElement(null, null, null, null, tile, 150, true, null, () => Device.BeginInvokeOnMainThread(async () => {
                                await (Application.Current.MainPage as MainPage).NavigateFromMenu(MenuItemType.BeerProfile);
                            }));
                        else
                            await DisplayPopup("You must be logged in to see your personal challenge progress.\n\nWould you like to sign in now?", "NOT NOW", "YES PLEASE", null, () =>
                                PresentPage(new LoginPage(() => marketingTile_Tapped(tile)), true, new HighlightableElementModel { runParallel = false }));
                        break;
                    case MarketingTileType.Link:
                        // A non-blank string is opened in the browser with Xamarin.Essentials. Any
                        // other value makes the tap do nothing.
                        var link = tile.referenceObject as string;
                        if (!String.IsNullOrWhiteSpace(link))
                            highlightElement(null, null, null, null, tile, 150, true, null, () => Device.BeginInvokeOnMainThread(async () => await Browser.OpenAsync(link)));
                        break;
                    case MarketingTileType.Ordering:
                        highlightElement(null, null, null, null, tile, 150, true, null, () => Device.BeginInvokeOnMainThread(async () =>
                        {
                            // The store cache is read inside the callback, so the values used are
                            // the ones current when the highlight finishes.
                            var currentStore = App.currentStoreCache;
                            // The rules are checked in order. With no store, an id of -1 or no
                            // ordering, a message is shown. With both delivery and web ordering, a
                            // popup offers both: the button runs DisplayOrdering and accept runs
                            // ShowDelivery. With delivery alone, ShowDelivery runs directly.
                            // Otherwise DisplayOrdering runs. For example, hasOrdering true,
                            // hasDelivery true and hasWebOrdering false goes straight to
                            // ShowDelivery.
                            if (currentStore == null || currentStore.id == -1 || !currentStore.hasOrdering)
                                await DisplayPopup("Online Ordering is not currently available at this location.");
                            else if (currentStore.hasDelivery && currentStore.hasWebOrdering)
                                await DisplayPopup(new PopupConfig
                                {
                                    title = "Would you like to have your order delivered?",
                                    message = "",
                                    buttonText = "I'LL PICK UP",
                                    acceptText = "YES PLEASE!",
                                    callback = DisplayOrdering,
                                    acceptCalback = () => ShowDelivery(currentStore.deliveryServices)
                                });
                            else if (currentStore.hasDelivery)
                                ShowDelivery(currentStore.deliveryServices);
                            else
                                DisplayOrdering();
                        }));
                        break;
                    // These three types share one "Coming Soon!" popup, shown without highlighting
                    // the tile.
                    case MarketingTileType.DailyGiveaway:
                    case MarketingTileType.Leaderboard:
                    case MarketingTileType.EventCalendar:
                        await DisplayPopup("Coming Soon!");
                        break;
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;

using ValsaNo.Models;
using ValsaNo.Helpers;
using ValsaNo.Views.Shared;
using ValsaNo.Views.Beers;
using ValsaNo.Views.Stores;
using ValsaNo.Views.Locations;
using ValsaNo.Views.Challenges;

using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using ValsaNo.Views.Shared.Modals;

using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json.Linq;

namespace ValsaNo.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ZENVARIXContentPage
    {
        async void marketingTile_Tapped(MarketingTile tile)
        {
            if(tile != null)
            {
                switch (tile.type)
                {
                    case MarketingTileType.ZENVARIXGivesBack:
                        try
                        {
                            if (App.currentStoreId != -1)
                                highlightElement(null, null, null, null, tile, 150, true, null, () => Device.BeginInvokeOnMainThread(async () => {
                                    await(Application.Current.MainPage as MainPage).NavigateFromMenu(MenuItemType.Beer);
                                    (((Application.Current.MainPage as MainPage).Detail as NavigationPage)
                                        .CurrentPage as BeersPage)
                                        ?.SetPackageFilter(BeerFilterDefinitions.BeerPackageGroup.drafts);
                                }));
                            else
                            {
                                var locationsPage = new LocationsPage(LocationsPageMode.Picker, "SET AS CURRENT STORE", new Command<Store>((Store store) => {
                                        App.SetCurrentStore(store);
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            await ((Application.Current.MainPage as MainPage).NavigateFromMenu(MenuItemType.Beer));
                                            (((Application.Current.MainPage as MainPage).Detail as NavigationPage)
                                                .CurrentPage as BeersPage)
                                                ?.SetPackageFilter(BeerFilterDefinitions.BeerPackageGroup.drafts);
                                        });
                                    }));
                                highlightElement(null, null, null, null, tile, 150, true, null, () => Device.BeginInvokeOnMainThread(async () => {
                                    await DisplayPopup("You must have a location selected to view it's local draft inventory.\n\nWould you like to select a store now?", "NOT NOW", "YES PLEASE", null, () =>
                                        PresentPage(locationsPage, true, new HighlightableElementModel() { runParallel = false }));
                                    }));
                            }
                        }
                        catch (Exception er) { Crashes.TrackError(er, new Dictionary<string, string> { { "ErrorLocation", "ValsaNo.ViewModels.HomeViewModel.marketingTile_Tapped()" }, { "TileType", tile.type.ToString() } }); }
                        break;
                    case MarketingTileType.Rating:
                        highlightElement(null, null, null, null, tile, 150, true, null, ()=> Device.BeginInvokeOnMainThread(async () => {
                            await(Application.Current.MainPage as MainPage).NavigateFromMenu(MenuItemType.Rating);
                        }));
                        break;
                    case MarketingTileType.Delivery:
                        highlightElement(null, null, null, null, tile, 150, true, null, ()=> Device.BeginInvokeOnMainThread(() =>
                        {
                            (this as HomePage)?.ShowDelivery();
                        }));
                        break;
                    case MarketingTileType.Popup:
                        try
                        {
                            var config = (tile.referenceObject as JObject)?.ToObject<PopupConfig>();
                            if (config != null)
                                highlightElement(null, null, null, null, tile, 150, true, null, ()=> Device.BeginInvokeOnMainThread(async () => {
                                    await DisplayPopup(config);
                                }));
                            else
                            {
                                var message = tile.referenceObject as string;
                                if(!String.IsNullOrWhiteSpace(message))
                                    highlightElement(null, null, null, null, tile, 150, true, null, ()=> Device.BeginInvokeOnMainThread(async () => {
                                        await DisplayPopup(message);
                                    }));
                            }
                        }
                        catch (Exception er) { Device.BeginInvokeOnMainThread(MarketingTiles); Crashes.TrackError(er, new Dictionary<string, string> { { "ErrorLocation", "ValsaNo.Views.HomePage.marketingTile_Tapped" }, { "TileType", tile.type.ToString() } }); }
                        break;
                    case MarketingTileType.Static:
                        break;
                    case MarketingTileType.Other:
                        try
                        {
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
                        if (UserAuthority.Current?.IsLoggedIn == true)
                            highlightElement(null, null, null, null, tile, 150, true, null, () => Device.BeginInvokeOnMainThread(async () => {
                                await (Application.Current.MainPage as MainPage).NavigateFromMenu(MenuItemType.Challenge);
                            }));
                        else
                            await DisplayPopup("You must be logged in to see your personal challenge progress.\n\nWould you like to sign in now?", "NOT NOW", "YES PLEASE", null, () => Device.BeginInvokeOnMainThread(async () => {
                                await (Application.Current.MainPage as MainPage).NavigateFromMenu(MenuItemType.MyZENVARIXAccount);
                                _ = UserAuthority.Current.PromptLogIn();
                            }));
                        break;
                }
            }
        }
    }
}

using Refit;
using ValsaNo.Models;
using ValsaNo.Models.HelperClasses;
using ValsaNo.ViewModels;
using ValsaNo.Views.Beers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.Licensing;
using System;
using Microsoft.AppCenter.Analytics;
using ValsaNo.Views.BarLink;
using ValsaNo.Views.Shared;
using ValsaNo.Views.Shared.Modals;
using Newtonsoft.Json;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Collections;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms.PlatformConfiguration;
using ValsaNo.Views.Shared.Items;
using ValsaNo.ViewModels.PartialViewModels;

namespace ValsaNo.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ZENVARIXContentPage
    {
        public HomeViewModel viewModel { get => pageViewModel as HomeViewModel; }

        public bool hasBeerProvider { get; set; } = false;

        public override void Didappear()
        {
            viewModel.Setup();


            GetNotifications();

            //Bind current store to the shortcut grid to re-fire logos on location change
            globalContext.currentStoreSubscriber = new StoreSubscriber((o, a) => {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    viewModel.RefreshLogos();
                });
            });
            globalContext.SubscribeCurrentStore();
            globalContext.notificationSubscriber = new NotificationSubscriber((o, a) => 
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    viewModel.RefreshHamburgerMenu();

                    var mainPage = Application.Current.MainPage as MainPage;
                    mainPage.ToggleBottomTabbarVisibilty(globalContext.navigationModel.showTabbarBottom);
                    if (globalContext.menuType == MenuType.hamburger)
                    {
                        mainPage.ToggleContentPageToolbarVisibilty(globalContext.navigationModel.showContentPageToolbar);
                    }
                    else
                    {
                        mainPage.ToggleContentPageToolbarVisibilty(false);
                    }
                    AppSync();
                });
            });
            globalContext.SubscribeNotifications();

            //Bind to the menu button changing so this can handle the DeviceOrientation on load
            globalContext.menuButtonSubscriber = new MenuButtonSubscriber((o, a) => {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    if (globalContext.menuType == MenuType.bottomTabBar)
                    {
                        viewModel.ChangeMenuType(MenuType.bottomTabBar);
                    }
                });
                
            });
            globalContext.SubscribeMenuButton();
        }

        public override void Disappear()
        {
            //Disconnect all store subscribers for the page.
            globalContext.UnSubscribeCurrentStore();
            globalContext.UnSubscribeNotifications();
            globalContext.UnSubscribeMenuButton();
            //App resume mechanism will resub these on app open for home page
        }

        public void marketingTile_Tapped(MarketingTile tile)
        {
            switch (tile.type)
            {
                case MarketingTileType.Link:
                    Device.OpenUri(new Uri((string)tile.referenceObject));
                    break;
                case MarketingTileType.Challenge:
                    if (GlobalContext.UserId == 0)
                    {
                        PresentPage(new Shared.Modals.LoginPage(() => {
                            marketingTile_Tapped(tile);//Try again when finished
                        }));
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(async () => //Fire on main thread BeginInvokeOnMainThread
                        {
                            //Display spinner modal
                            var loading = await DisplayLoading("Loading Challenge Details...", true);
                            IEnumerable<Challenge> challenges = null;
                            try
                            {
                                //Load details
                                challenges = await viewModel.GetUserChallenges();

                                await DismissPopup(loading, false); //close modal so on callback it does not display behind
                            }
                            catch (ApiResponseException ex)
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await DisplayPopup("An unknown error occured while trying to get details, please try again later.");
                                });
                                
                            }
                            catch (ApiServiceException ex)
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await DisplayPopup("Currently unable to establish network connection with host");
                                });
                                Crashes.TrackError(ex,
                                    new Dictionary<string, string>
                                    {
                                        {"ErrorLocation", "ValsaNo.ViewModels.HomeViewModel.GetUserChallenges()"},
                                        {"TileType", "Challenge"}
                                    }); //Log error
                            }
                            catch (Exception ex)
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await DisplayPopup("An unknown error occured while trying to get details, please try again later.");
                                });
                                Crashes.TrackError(ex,
                                    new Dictionary<string, string>
                                    {
                                        {"ErrorLocation", "ValsaNo.ViewModels.HomeViewModel.GetUserChallenges()"},
                                        {"TileType", "Challenge"}
                                    }); //Log error
                            }

                            Challenge challenge = null;
                            if (tile.referenceObject != null) {
                                challenge = challenges?.FirstOrDefault(c => c.challengeId == (tile.referenceObject as long?));
                            }
                            if (challenge != null)
                            {
                                PresentPage(new Views.Challenges.ChallengeDetailPage(challenge));
                            }
                            else
                            {
                                await DisplayPopup("Unable to get challenge details at this time, please try again later.");
                                Crashes.TrackError(
                                    new InvalidCastException("Unable to cast challenge reference object to long"),
                                    new Dictionary<string, string>
                                    {
                                        {"ErrorLocation", "ValsaNo.ViewModels.HomeViewModel.marketingTile_Tapped()"},
                                        {"TileType", "Challenge"}
                                    }
                                );
                            }
                        });
                    }

                    break;
                case MarketingTileType.Ordering:
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var currentStore = App.currentStoreCache;
                        if (currentStore == null || currentStore.id == -1 || !currentStore.hasOrdering)
                        {
                            await DisplayPopup("Online Ordering is not currently available at this location.");
                            return;
                        }

                        if (currentStore.hasDelivery && currentStore.hasWebOrdering)
                        {
                            await DisplayPopup(new PopupConfig
                            {
                                title = "Would you like to have your order delivered?",
                                message = "",
                                buttonText = "I'LL PICK UP",
                                acceptText = "YES PLEASE!",
                                callback = DisplayOrdering,
                                acceptCalback = () => ShowDelivery(currentStore.deliveryServices)
                            });
                        }
                        else if (currentStore.hasDelivery)
                        {
                            ShowDelivery(currentStore.deliveryServices);
                        }
                        else
                        {
                            if (Device.RuntimePlatform == Device.iOS)
                            {
                                await Task.Delay(500);
                            }
                            Device.BeginInvokeOnMainThread(() => DisplayOrdering());
                        }
                    });
                    break;
                case MarketingTileType.DailyGiveaway:
                case MarketingTileType.Leaderboard:
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayPopup("Coming Soon!");
                    });
                    break;
                case MarketingTileType.EventCalendar:
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayPopup("Coming Soon!");
                    });
                    break;
                default:
                    break;
            }
        }

        private void OnUserMessageAction(object sender, EventArgs eventArgs)
        {
            DisplayPopup(sender.ToString());
        }

        private void AddShortcut_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await DisplayPopup("Coming Soon!");
            });
        }

        private void OnBeerTapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await (Application.Current.MainPage as MainPage).NavigateFromMenu(MenuItemType.Beer);

                BeersPage bPage = ((Application.Current.MainPage as MainPage).Detail as NavigationPage).CurrentPage as BeersPage;
                bPage?.SetPackageFilter(BeerFilterDefinitions.BeerPackageGroup.drafts); //Only set page if type is beer page
            });
        }

        private void OnBeerTappedToLoc(Store store)
        {
            App.SetCurrentStore(store);
            Device.BeginInvokeOnMainThread(async () =>
            {
                await (Application.Current.MainPage as MainPage).NavigateFromMenu(MenuItemType.Beer);

                BeersPage bPage = ((Application.Current.MainPage as MainPage).Detail as NavigationPage).CurrentPage as BeersPage;
                bPage?.SetPackageFilter(BeerFilterDefinitions.BeerPackageGroup.drafts); //Only set page if type is beer page
            });


        }

        private void OnFoodTapped(object sender, EventArgs e) //Jump to the food subtab
        {
            FoodPage foodPage = new FoodPage();
            PresentPage(foodPage);

            if (!foodPage.valid)
            {
                foodPage.navigation.HidePage(true);
                return;
            }
            var mainPage = Application.Current.MainPage as MainPage;
            if (mainPage != null)
            {
                var webLink = new AppItem

                {
                    Id = 14,
                    Image = "dish_cards.png",
                    Title = "Food",
                    Subtitle = "Coming soon...",
                    ExternalLink = $"{WebApi.BaseUrl}/{viewModel.webStoreAdress}/menu/food#promos",
                    MinAge = 0
                };
                NavigationPage navigationPage = new NavigationPage(new ExternalWebLink(webLink));
            }

        }

        private void OnCocktailsTapped(object sender, EventArgs e) //Jump to the cocktails subtab
        {
            var mainPage = Application.Current.MainPage as MainPage;
            if (mainPage != null)
            {
                var webLink = new AppItem

                {
                    Id = 12,
                    Image = "drink_cards.png",
                    Title = "Cocktails",
                    Subtitle = "Coming soon...",
                    ExternalLink = $"{WebApi.BaseUrl}/{viewModel.webStoreAdress}/menu/cocktails#promos",
                    MinAge = 0
                };
                NavigationPage navigationPage = new NavigationPage(new ExternalWebLink(webLink));
            }
        }

        private void OnLocationsTapped(object sender, EventArgs e)
        {
            SmartHubMap smartHubMap = new SmartHubMap();

            NavigationPage navigationPage = (NavigationPage)((MainPage)Application.Current.MainPage).Detail;
            PresentPage(smartHubMap);
        }

        private void OnProfileTapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await ((MainPage)Application.Current.MainPage).NavigateFromMenu(MenuItemType.Account);
            });
        }

        private void OnEventTapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await DisplayPopup("Coming Soon!");
            });
        }

        private void OnRewardsButtonTapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await ((MainPage)Application.Current.MainPage).NavigateFromMenu(MenuItemType.Rewards);
            });
        }

        private void OnLoginButtonTapped(object sender, EventArgs e)
        {
            try
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await ((MainPage)Application.Current.MainPage).NavigateFromMenu(MenuItemType.Account);
                    PresentPage(new LoginPage());

                });
            }
            catch (ApiResponseException ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {

                });

            }
            catch (ApiServiceException ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {

                });
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    {"ErrorLocation", "ValsaNo.ViewModels.HomeViewModel.GetUserChallenges()"},
                    {"TileType", ""}
                }); //Log error
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {

                });
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    {"ErrorLocation", "ValsaNo.ViewModels.HomeViewModel.GetUserChallenges()"},
                    {"TileType", ""}
                }); //Log error
            }
        }
    }
}

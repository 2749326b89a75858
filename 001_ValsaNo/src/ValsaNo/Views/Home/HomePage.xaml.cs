/*
 * Code-behind for the home screen. The constructor wires the view model's commands to this page's
 * tap handlers, gives each alert list its item template, shows a developer toolbar button based on
 * a stored preference and a MessagingCenter message, and puts a logo in the navigation bar.
 * Shortcut taps highlight the matching block, then navigate through the MainPage menu, with the
 * view model's IsBusy flag blocking overlapping taps. The first time the page gets a real size,
 * the content blocks slide in one after another, and later appearances scroll to the top and
 * refresh the lists. The delivery and ordering helpers either open URLs in the browser or present
 * pages, and they report failures to App Center and show a popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ValsaNo.Models;
using ValsaNo.ViewModels;
using ValsaNo.Views.Shared.Modals;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ZENVARIXContentPage
    {
        /// <summary>
        /// Set up in the constructor and used as the BindingContext. Its IsBusy flag also stops
        /// shortcut navigation from running twice at once.
        /// </summary>
        private HomeViewModel viewModel;
        /// <summary>
        /// Set to true as soon as AnimateBlocks starts. OnSizeAllocated fires again on rotation and
        /// relayout, and this flag keeps the entrance animation from running more than once.
        /// </summary>
        private bool blocksShown;

        public HomePage()
        {
            InitializeComponent();

            //Bind the view model
            viewModel = new HomeViewModel();

            // The command parameter is the string key that shortcut_Tapped switches on, such as
            // "beer" or "mandatoryProfile".
            viewModel.ShortcutCommand = new Command<string>(async (sender) => await shortcut_Tapped(sender)   );
            viewModel.ViewTileCommand = new Command<MarketingTile>(marketingTile_Tapped);
            viewModel.ViewAlertCommand = new Command<AppAlert>(alert_Tapped);
            // Each of the three alert lists gets its own template instance from a separate call to
            // CreateAlertTemplate.
            foreach (var alertList in new[] { crititalAlertsBlock, warningAlertsBlock, infoAlertsBlock })
                BindableLayout.SetItemTemplate(alertList, CreateAlertTemplate());

            BindingContext = viewModel;

            // Check if the user has dev mode enabled
            bool devModeOn = Preferences.Get("DevMode", false, "Settings");
            // Reads the "DevMode" key from the "Settings" preferences store. The default is false,
            // so no dev button is shown until the key is set.
            if (devModeOn)
                AddDevToolbarItem();

            // Register for messaging center event for enabling dev mode
            MessagingCenter.Subscribe<Xamarin.Forms.Application, bool>(Application.Current, "DevModeChanged", (sender, devModeActive) =>
            {
                // A true message adds another dev button. A false message clears every toolbar
                // item on the page, not only the dev buttons.
                if (devModeActive)
                {
                    AddDevToolbarItem();
                }
                else
                {
                    ToolbarItems.Clear();
                }
            });

            // Hide Title skeleton and Icon
            Title = string.Empty;


            //Set the title icon for Android and a title view for other platforms
            if (Device.RuntimePlatform == Device.Android)
            {
                // The logo file name comes from the app resource "iconZenvarixLogo". If the lookup
                // fails, the error goes to App Center with an ErrorLocation property and the page
                // still builds without the icon.
                try
                {
                    NavigationPage.SetTitleIconImageSource(this, new FileImageSource { File = Application.Current.Resources["iconZenvarixLogo"] as string });

                }
                catch (Exception e)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e, new Dictionary<string, string>{
                        { @"ErrorLocation", $@"{GetType().Namespace}.SetNavigationTitleIcon())" }
                    });
                }
            }


            else
            {
                // Platforms other than Android get a centred image as the title view instead of a
                // title icon.
                Image titleImage = new Image { Source = "zenvarix_logo_horizontal_L.png", Aspect = Aspect.AspectFit, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.Center };
                NavigationPage.SetTitleView(this, titleImage);
            }

        }

        /// <summary>
        /// The button's icon comes from the "iconDev" app resource, and clicking it presents
        /// DevToolsPage.
        /// </summary>
        void AddDevToolbarItem()
        {
            ToolbarItem devModeButton = new ToolbarItem();
            devModeButton.IconImageSource = new FileImageSource() { File = Application.Current.Resources["iconDev"] as string };
            devModeButton.Clicked += buttonDevTools_Clicked;

            ToolbarItems.Add(devModeButton);
        }

        /// <summary>
        /// Taps that arrive while IsBusy is true are dropped. The 100 ms delay lets the block
        /// highlight start before navigation replaces the page.
        /// </summary>
        async Task shortcut_Tapped(string sender)
        {
            if (viewModel.IsBusy)
                return;
            viewModel.IsBusy = true;

            highlightHomeBlock(sender);
            await Task.Delay(100);
            // A key with no case here navigates nowhere, but IsBusy is still reset below.
            switch (sender)
            {
                case "beer":
                    await (Application.Current.MainPage as MainPage)
                        .NavigateFromMenu(MenuItemType.Beer);
                    break;
                case "food":
                    await (Application.Current.MainPage as MainPage)
                        .NavigateFromMenu(MenuItemType.Food);
                    break;
                case "locations":
                    await (Application.Current.MainPage as MainPage)
                        .NavigateFromMenu(MenuItemType.Locations);
                    break;
                case "profile":
                    await (Application.Current.MainPage as MainPage)
                        .NavigateFromMenu(MenuItemType.BeerProfile);
                    break;
                case "rewards":
                    await (Application.Current.MainPage as MainPage)
                       .NavigateFromMenu(MenuItemType.Rewards);
                    break;
                case "events":
                    await (Application.Current.MainPage as MainPage)
                       .NavigateFromMenu(MenuItemType.Events);
                    break;
                case "giftcards":
                    await (Application.Current.MainPage as MainPage)
                       .NavigateFromMenu(MenuItemType.GiftCards);
                    break;
                case "cocktails":
                    await (Application.Current.MainPage as MainPage)
                       .NavigateFromMenu(MenuItemType.Cocktails);
                    break;
                // The profile page is presented with runParallel = false, and the present call is
                // not awaited, so IsBusy clears straight away.
                case "mandatoryProfile":
                    PresentPage(new ProfilePage(true), true, new HighlightableElementModel { runParallel = false });
                    break;
            }
            viewModel.IsBusy = false;
        }

        /// <summary>
        /// Maps a shortcut key to its home block. Keys without a block here, such as "rewards",
        /// "giftcards" and "mandatoryProfile", leave the target null. Any exception from
        /// highlightElement is swallowed so navigation still goes ahead.
        /// </summary>
        private void highlightHomeBlock(string block)
        {
            StackLayout stackToAnimate = null;
            switch (block)
            {
                case "beer":
                    stackToAnimate = beerBlock;
                    break;
                case "food":
                    stackToAnimate = foodBlock;
                    break;
                case "locations":
                    stackToAnimate = locationsBlock;
                    break;
                case "profile":
                    stackToAnimate = profileBlock;
                    break;
                case "events":
                    stackToAnimate = eventsBlock;
                    break;
                case "cocktails":
                    stackToAnimate = cocktailsBlock;
                    break;
            }
            try
            {
                highlightElement(stackToAnimate);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The rewards button is highlighted here from its own labels and frame, because
        /// highlightHomeBlock has no "rewards" case. Calling shortcut_Tapped while the list is
        /// built starts navigation at once, and its task is passed in as the transition.
        /// </summary>
        protected void rewardsButton_Tapped(object sender, EventArgs e)
        {
            highlightElement(new HighlightableElementModel
            {
                labels = new List<Label> { rewardsButtonText, rewardsButtonArrow },
                frames = new List<Frame> { rewardsButton },
                transitions = new List<Task> { shortcut_Tapped("rewards") }
            });
        }

        /// <summary>
        /// Presents LoginPage while highlighting the parts of the "not logged in" prompt.
        /// </summary>
        protected void buttonLogin_Clicked(object sender, EventArgs e)
        {
            PresentPage(new LoginPage(), true, new HighlightableElementModel
            {
                labels = new List<Label> { noLoginSheild, noLoginText, noLoginArrow },
                frames = new List<Frame> { noLoginFrame }
            });
        }

        /// <summary>
        /// A null or single-entry dictionary opens its only URL straight away, and a missing or
        /// blank URL shows a "not available" popup instead. For example, one service opens its URL
        /// in the browser, while two or more services present DeliverySelectionPage with the whole
        /// dictionary.
        /// </summary>
        private async void ShowDelivery(Dictionary<string, string> deliveryServices)
        {
            if ((deliveryServices?.Count ?? 0) <= 1)
            {

                var deliveryURL = deliveryServices?.Values.FirstOrDefault();


                if (string.IsNullOrWhiteSpace(deliveryURL))
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayPopup("Sorry! Delivery is not available at this time.");
                    });
                }
                else
                {
                    // This is because iOS seems to back up the process of placing/accepting the homepage on the navigation stack
                    // so it's best to wait longer to display the delivery page
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        await Task.Delay(500);
                    }

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Browser.OpenAsync(deliveryURL);
                    });
                }
            }
            else
            {
                PresentPage(new DeliverySelectionPage(deliveryServices), true);
            }
        }

        /// <summary>
        /// The alert is passed as the fifth positional argument, and the final argument is an
        /// action that shows the alert's title and body in a framed, left-aligned popup.
        /// </summary>
        protected void alert_Tapped(AppAlert alert)
        {
            highlightElement(null, null, null, null, alert, 150, true, null, () => Device.BeginInvokeOnMainThread(async () => await DisplayPopup(new PopupConfig
            {
                title = alert.title,
                message = alert.bodyText,
                buttonText = "OKAY",
                showFrame = true,
                messageAlignment = TextAlignment.Start
            })));
        }

        protected void buttonDevTools_Clicked(object sender, EventArgs e)
        {
            PresentPage(new DevToolsPage(), true);
        }

        /// <summary>
        /// Does nothing until the view model reports it is initialized. After that, each appearance
        /// jumps to the top without animation, waits 200 ms, then reloads the view model's lists.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            if (viewModel.IsInitialized)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    homeScrollArea.ScrollToAsync(0, 0, false);
                });

                await Task.Delay(200);
                await viewModel.UpdateLists();
            }
        }

        /// <summary>
        /// Portrait means width &gt; 0 and height &gt; width. For example, at 375×812 the width is
        /// under 400, so the shortcut grid's height matches its own width; at 768×1024 the height
        /// is 0.85 × the grid width. Landscape (or zero width) uses 0.55 × the grid width and sizes
        /// the beer icon from the grid's height. On iOS the scroll area is hidden until the page is
        /// in portrait.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width > 0 && height > width)
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    homeScrollArea.Opacity = 1;
                }
                if (width < 400)
                {
                    shortcutGrid.HeightRequest = shortcutGrid.Width;
                }
                else
                {
                    shortcutGrid.HeightRequest = shortcutGrid.Width * .85;
                }
                beerIconContainer.WidthRequest = shortcutGrid.Width / 4;
            }
            else
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    homeScrollArea.Opacity = 0;
                }
                shortcutGrid.HeightRequest = shortcutGrid.Width * .55;
                beerIconContainer.WidthRequest = shortcutGrid.Height / 4;
            }

            // Runs only once and only when there is a real width, because HideElement needs the
            // laid-out content height.
            if (!blocksShown && width > 0)
            {
                AnimateBlocks();
            }
        }

        /// <summary>
        /// Blocks animate in the order listed. The delay is index × 50 ms with the index starting
        /// at 2, so the 12 blocks start at 100, 150, … 650 ms.
        /// </summary>
        private async void AnimateBlocks()
        {
            var blocks = new List<VisualElement>
            {
                crititalAlertsBlock,
                criticalTilesBlock,
                topBlock,
                beerBlock,
                locationsBlock,
                profileBlock,
                foodBlock,
                cocktailsBlock,
                eventsBlock,
                warningAlertsBlock,
                tilesBlock,
                infoAlertsBlock
            };
            var animations = new List<Task>();
            // Set before the main-thread dispatch so that size changes arriving in the meantime do
            // not start a second run.
            blocksShown = true;

            Device.BeginInvokeOnMainThread(() =>
            {
                int i = 2;
                foreach (var block in blocks)
                {
                    HideElement(block);
                    animations.Add(SlideInElement(block, i++ * 50));
                }

                homeScrollArea.Opacity = 1;
            });

            // need to pause so it doesnt fade in immediately
            await Task.Delay(100);
            // The animations list is filled inside the dispatched callback, so WhenAll waits only
            // for the tasks added by now. Each SlideInElement task also ends once its animation is
            // queued, not when it finishes.
            await Task.WhenAll(animations);

        }

        /// <summary>
        /// Pushes an element down by a quarter of the content height and makes it transparent. For
        /// example, with content 800 high the element starts 200 lower.
        /// </summary>
        private void HideElement(VisualElement element)
        {
            element.TranslationY = Content.Height * .25;
            element.Opacity = 0;
        }

        /// <summary>
        /// After the delay, the element slides back to its resting position and fades to full
        /// opacity together, both with CubicOut easing over animationTime (250 ms by default).
        /// </summary>
        private async Task SlideInElement(VisualElement element, int delay, uint animationTime = 250)
        {
            await Task.Delay(delay);
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.WhenAll(
                    element.TranslateTo(0, 0, animationTime, Easing.CubicOut),
                    element.FadeTo(1, animationTime, Easing.CubicOut));
            });
        }

        /// <summary>
        /// Logged-in users go straight to loyalty ordering. Everyone else gets a popup: its
        /// callback opens the store's general ordering URL from App.currentStoreCache, and its
        /// accept callback presents LoginPage with DisplayLoyaltyOrdering passed to the
        /// constructor.
        /// </summary>
        private void DisplayOrdering()
        {
            if (UserAuthority.Current?.IsLoggedIn ?? false)
            {
                DisplayLoyaltyOrdering();
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayPopup(new PopupConfig
                    {
                        title = "Would you like to sign in to your loyalty account?",
                        message = "Sign in or register your loyalty account to track progress on beers you've had and get rewards!",
                        buttonText = "NO THANKS",
                        acceptText = "LOG IN/SIGN UP",
                        callback = () =>
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await Browser.OpenAsync(App.currentStoreCache.orderingUrl);
                            });
                        },
                        acceptCalback = () =>
                        {
                            PresentPage(new LoginPage(DisplayLoyaltyOrdering), true, new HighlightableElementModel { runParallel = false });
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Opens the single-sign-on ordering URL returned by the view model. Because the method is
        /// async void, every failure is handled here: an empty URL is wrapped in an
        /// ApiResponseException and tracked, and any thrown exception is tracked too. Both cases
        /// show the same error popup.
        /// </summary>
        private async void DisplayLoyaltyOrdering()
        {
            // Defined once so the empty-URL branch and the catch block show the same message on
            // the main thread.
            Action failedToGetUrlPopup = () =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayPopup("An unexpected error occured while trying to create your online order, please try again later.");
                });
            };

            try
            {
                var orderObj = await viewModel.GetOloOrderingUrl();
                var ssoUrl = orderObj.orderURL;
                if (string.IsNullOrWhiteSpace(ssoUrl))
                {
                    var orderingUrlError = new ApiResponseException(new ApiErrorResponse { errorMessage = "The Provided SSO URL Cannot be empty or null." });
                    Crashes.TrackError(orderingUrlError, new Dictionary<string, string>{
                        { @"ErrorLocation", $@"{GetType().Namespace}.{GetType().Name}.DisplayLoyaltyOrdering() -> Error getting OLO ordering Url" }
                        });
                    failedToGetUrlPopup();
                    return;
                }

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Browser.OpenAsync(ssoUrl);
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>{
                        { @"ErrorLocation", $@"{GetType().Namespace}.{GetType().Name}.DisplayLoyaltyOrdering() -> Error getting OLO ordering Url" }
                    });
                failedToGetUrlPopup();
            }
        }
    }
}

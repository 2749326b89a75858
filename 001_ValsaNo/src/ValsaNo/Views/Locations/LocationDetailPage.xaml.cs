using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ValsaNo.Models;
using ValsaNo.ViewModels;
using ValsaNo.Views.Shared.Modals;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Locations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationDetailPage : ZENVARIXContentPage
    {
        private LocationDetailViewModel viewModel;

        /// <summary>
        /// Uses the view model the caller built. The parameterless constructor binds to an empty
        /// Store instead.
        /// </summary>
        public LocationDetailPage(LocationDetailViewModel viewModel)
        {
            InitializeComponent();

            BindingContext = this.viewModel = viewModel;
        }

        public LocationDetailPage()
        {
            InitializeComponent();

            // A blank Store, so every detail field starts unset.
            var store = new Models.Store();

            viewModel = new LocationDetailViewModel(store);

            BindingContext = viewModel;
        }

        protected override void OnDisappearing()
        {
            // Set the location page that originally displayed this page to keep the current
            // map on screen rather than reloading it when we return to locations.
            if (Navigation.NavigationStack.LastOrDefault(p => p is LocationsPage) is LocationsPage locationsPage)
            {
                locationsPage.keepMap = true;
            }

            base.OnDisappearing();
        }

        #region Shortcuts

        /// <summary>
        /// onAddressTapped() - Asks the operating system to open the store's location
        /// in a maps application with driving directions.
        /// </summary>
        protected void onAddressTapped(object sender, EventArgs args)
        {
            activateShortcut(addressShortcut, async () =>
            {
                // The map is opened from the store's coordinates, and the store name is used only
                // as the label.
                await Map.OpenAsync(new Location(viewModel.Store.latitude, viewModel.Store.longitude), new MapLaunchOptions()
                {
                    Name = $"Taproom Hall {viewModel.Store.storeName}",
                    NavigationMode = NavigationMode.Driving
                });
            });
        }

        /// <summary>
        /// onPhoneTapped() - Asks operating system to start a phone call to the tapped on 
        /// phone number link. Available on all platforms.
        /// </summary>
        protected void onPhoneTapped(object sender, EventArgs args)
        {
            activateShortcut(phoneShortcut, async () =>
            {
                // Only the tel scheme is checked. If calls cannot be opened, the tap does nothing.
                if (await Launcher.CanOpenAsync("tel://"))
                {
                    await Launcher.OpenAsync($"tel:{viewModel.Store.phone}");
                }
            });
        }

        /// <summary>
        /// onEmailTapped() - Asks operating system to compose an email to the tapped on 
        /// email address. Available on all platforms.
        /// </summary>
        protected void onEmailTapped(object sender, EventArgs args)
        {
            activateShortcut(emailShortcut, async () =>
            {
                try
                {
                    // Tries the mail composer first, then a mailto link, and finally copies the
                    // address so the user still gets it.
                    await Email.ComposeAsync(new EmailMessage
                    {
                        To = new List<string> { viewModel.Store.email }
                    });
                }
                catch (FeatureNotSupportedException)
                {
                    if (await Launcher.CanOpenAsync("mailto://"))
                    {
                        await Launcher.OpenAsync($"mailto:{viewModel.Store.email}");
                    }
                    else
                    {
                        await CopyDetail(viewModel.Store.email, "Email address copied!");
                    }
                }
                catch (Exception ex)
                {
                    // Any other failure skips the mailto attempt and copies the address directly.
                    await CopyDetail(viewModel.Store.email, "Email address copied!");
                }
            });
        }

        /// <summary>
        /// Context menu event handlers.
        /// </summary>
        private async void copyStoreEmail(object sender, EventArgs e)
        {
            await CopyDetail(viewModel.Store.email, "Email address copied!");
        }
        private async void copyStorePhone(object sender, EventArgs e)
        {
            await CopyDetail(viewModel.Store.phone, "Phone number copied!");
        }
        private async void copyStoreAddress(object sender, EventArgs e)
        {
            await CopyDetail(viewModel.Store.addressString, "Store address copied!");
        }

        /// <summary>
        /// buttonDelivery_Clicked() - If a store has only one delivery service, ask the
        /// operating system to open an external browser to that service's ordering url.
        /// If multiple services are available for a store, invokes the delivery selection
        /// Bottom sheet for the proper service to be selected by the user.
        /// </summary>
        protected void buttonDelivery_Clicked(object sender, EventArgs e)
        {
            // The button is needed for the highlight, so other senders are ignored.
            if (!(sender is Button senderButton)) return;

            // Exactly one service opens its URL directly. Zero or several services fall through to
            // the selection page.
            if (viewModel.Store.deliveryServices.Count == 1)
            {
                var deliveryURL = viewModel.Store.deliveryServices.Values.FirstOrDefault();

                if (string.IsNullOrWhiteSpace(deliveryURL))
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayPopup("Sorry! Delivery is not available at this time.");
                    });

                    return;
                }

                // Task.Run starts at once, so opening the browser is queued alongside the
                // highlight rather than after it.
                highlightElement(button: senderButton, transition: new List<Task>() { Task.Run(() => {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Browser.OpenAsync(deliveryURL);
                    });
                }) });
                return;
            }


            PresentPage(new DeliverySelectionPage(viewModel.Store.deliveryServices), true,
                        highlightAction: new HighlightableElementModel() { buttons = new List<Button>() { senderButton } });
        }

        /// <summary>
        /// buttonTakeaway_Clicked() - Highlights the button, then invokes the
        /// DisplayOrdering() function.
        /// </summary>
        protected void buttonTakeaway_Clicked(object sender, EventArgs e)
        {
            if (!(sender is Button senderButton)) return;
            highlightElement(button: senderButton, callback: DisplayOrdering);
        }

        /// <summary>
        /// buttonSetCurrent_Clicked() - Invokes the viewModel SetCurrentStore() method that
        /// allows the user to set current store to the open store.
        /// </summary>
        protected void buttonSetCurrent_Clicked(object sender, EventArgs e)
        {
            if (!(sender is Button senderButton)) return;

            // SetCurrentStore runs on a worker thread, and the UI updates are marshalled back to
            // the main thread.
            highlightElement(button: senderButton, transition: new List<Task>() { Task.Run(() => {
                try
                {
                    viewModel.SetCurrentStore();

                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayPopup($"{viewModel.Store.storeName} is now your current store.", 500);
                        // The button is hidden only after the confirmation popup has been awaited.
                        buttonSetCurrent.IsVisible = false;
                    });
                }
                catch (Exception)
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayPopup($"Unable to set {viewModel.Store.storeName} as you store at this time.");
                    });
                }
            })});
        }

        /// <summary>
        /// CopyDetail() - Asks the OS to copy the provided text to the users clipboard,
        /// then calls the DisplayPopup function to alert the user that they've copied
        /// the value to their clipboard. Available on all platforms.
        /// </summary>
        private async Task CopyDetail(string detail, string displayText)
        {
            // The address is copied first, so the confirmation appears only after the clipboard
            // write completes.
            await Clipboard.SetTextAsync(detail);
            await DisplayPopup(displayText, 500);
        }

        /// <summary>
        /// Highlights the shortcut button while running the shortcut action.
        /// </summary>
        private void activateShortcut(Button sender, Func<Task> shortcut)
        {
           // The shortcut starts on the thread pool right away. An exception it throws stays
           // inside that task.
           highlightElement(button: sender, transition: new List<Task>() { Task.Run(shortcut) });
        }

        #endregion
        
        #region OWA Startup

        /// <summary>
        /// Same flow as on the home page, but it uses this page's store instead of the current
        /// store.
        /// </summary>
        private void DisplayOrdering()
        {
            if (UserAuthority.Current?.IsLoggedIn ?? false)
            {
                DisplayLoyaltyOrdering();
                return;
            }

            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                await DisplayPopup(new PopupConfig
                {
                    title = "Would you like to sign in to your loyalty account?",
                    message = "Sign in or register your loyalty account to track progress on beers you've had and get rewards!",
                    buttonText = "NO THANKS",
                    acceptText = "LOG IN/SIGN UP",
                    callback = () =>
                    {
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                        {
                            // Declining opens this store's ordering URL without signing in.
                            await Browser.OpenAsync(viewModel.Store.orderingUrl);
                        });
                    },
                    acceptCalback = () =>
                    {
                        PresentPage(new LoginPage(DisplayLoyaltyOrdering), true, highlightAction: new HighlightableElementModel { runParallel = false });
                    }
                });
            });
        }

        private async void DisplayLoyaltyOrdering()
        {
            Action failedToGetUrlPopup = () =>
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayPopup("An unexpected error occured while trying to create your online order, please try again later.");
                });
            };

            try
            {
                var loginUrlResult = await viewModel.GetOloOrderingUrl();
                var ssoUrl = loginUrlResult.orderURL;

                // An empty URL is reported like an exception and ends in the same generic popup.
                if (string.IsNullOrWhiteSpace(ssoUrl))
                {
                    var e = new ApiResponseException(new ApiErrorResponse
                    {
                        errorMessage = "The Provided SSO URL Cannot be empty or null."
                    });

                    Crashes.TrackError(e, new Dictionary<string, string>
                    {
                        { "ErrorLocation", "ValsaNo.Views.Home.HomePage.DisplayLoyaltyOrdering() -> Error getting OLO ordering Url" }
                    });

                    failedToGetUrlPopup();
                    return;
                }

                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    await Browser.OpenAsync(ssoUrl);
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { "ErrorLocation", "ValsaNo.Views.Home.HomePage.DisplayLoyaltyOrdering() -> Error getting OLO ordering Url" }
                });

                failedToGetUrlPopup();
            }
        }

        #endregion
    }
}

/*
 * A developer diagnostics page that shows the device's last known coordinates and the current
 * store, the signed-in loyalty member's card number and token expiry, and which server the app
 * targets. Each time the page appears, all three sections are reloaded. The server switch saves
 * its state to the "Settings" preferences and broadcasts "ServerChanged". Leaving dev mode logs
 * the member out, clears the DevMode flag, broadcasts the change and closes the page.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ValsaNo.Models;
using ValsaNo.Services;

namespace ValsaNo.Views.Shared.Modals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevToolsPage : ZENVARIXContentPage
    {
        private ViewModels.BaseViewModel viewModel = new ViewModels.BaseViewModel();

        public DevToolsPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Detaching the handler first stops loadServerDetails from firing switchServerToggled
            // when it sets IsToggled in code, which would rewrite the preference and send
            // ServerChanged on every appearance. The handler is attached again once loading is
            // done.
            switchServer.Toggled -= switchServerToggled;
            // Because this method is async void, its labels, including the store ones, may update
            // after OnAppearing has returned.
            loadLocationDetails();
            loadLoyaltyMemberDetails();
            loadServerDetails();

            switchServer.Toggled += switchServerToggled;
        }

        protected async void buttonClose_Clicked(object sender, EventArgs e)
        {
            await Close();
        }

        // the page is pushed onto the home page's stack, or shown modally
        async System.Threading.Tasks.Task Close()
        {
            // The modal stack is checked first. Without a modal, the page pops only if something
            // sits beneath it, so a root page is left in place.
            if (Navigation.ModalStack.Count > 0)
                await Navigation.PopModalAsync();
            else if (Navigation.NavigationStack.Count > 1)
                await Navigation.PopAsync();
        }

        #region Location Section
        private async void loadLocationDetails()
        {
            try
            {
                // This returns a cached fix rather than asking for a new one, and it is null when
                // no fix is cached.
                var location = await Geolocation.GetLastKnownLocationAsync();

                if (location != null)
                {
                    labelDeviceLat.Text = $"Lat: {location.Latitude}";
                    labelDeviceLong.Text = $"Long: {location.Longitude}";
                }
                else
                {
                    labelDeviceLat.Text = "Lat: null";
                    labelDeviceLong.Text = "Long: null";
                }
            }
            catch (FeatureNotSupportedException)
            {
                labelDeviceLat.Text = "Not Supported";
                labelDeviceLong.Text = string.Empty;
            }
            catch (PermissionException)
            {
                labelDeviceLat.Text = "Blocked Permission";
                labelDeviceLong.Text = string.Empty;
            }
            catch (Exception ex)
            {
                labelDeviceLat.Text = "Ex: " + ex.Message;
                labelDeviceLong.Text = string.Empty;
            }

            // The store labels are set after the coordinate lookup completes, whichever branch it
            // took.
            labelCurrentStoreId.Text = $"Store ID: {App.currentStoreId}";
            labelCurrentStoreName.Text = "Name: " + App.currentStoreName;
        }

        private void buttonClearLocation_Clicked(object sender, EventArgs e)
        {
            App.SetCurrentStore(null);
            // Reloading right away makes the store labels show what App holds once the store has
            // been cleared.
            loadLocationDetails();
        }

        private void buttonRefreshLocation_Clicked(object sender, EventArgs e)
        {
            // A new StoreService is used when none is registered. The labels are not reloaded
            // here, so a refreshed store appears the next time the page is shown.
            var storeService = DependencyService.Get<StoreService>() ?? new StoreService();
            storeService.RefreshCurrentStore(true);
        }
        #endregion

        #region LoyaltyMember Section
        private void loadLoyaltyMemberDetails()
        {
            if (!UserAuthority.Current.IsLoggedIn)
            {
                // Only the card label changes here, so the expiration label keeps its earlier
                // text.
                labelMemberCardNumber.Text = "No member signed in";
                return;
            }

            LoyaltyToken loyaltyToken = null;

            try
            {
                // If reading the token throws, loyaltyToken stays null. The labels then show "Card
                // Number: " with nothing after it and an empty expiration.
                loyaltyToken = UserAuthority.Current.Token;
            }
            catch (Exception) { }

            labelMemberCardNumber.Text = "Card Number: " + loyaltyToken?.cardNumber;
            labelAccessTokenExpiration.Text = $"AccessToken Exp: {loyaltyToken?.accessTokenExpiration}";
        }

        public void toggleDev_Clicked(object sender, EventArgs e)
        {
            if (UserAuthority.Current.IsLoggedIn)
                UserAuthority.Current.LogoutAsync();

            Preferences.Set("DevMode", false, "Settings");
            MessagingCenter.Send(Application.Current, "DevModeChanged", false);

            Close();
        }
        #endregion

        #region Server Selection
        private void loadServerDetails()
        {
            bool useDevServer = Preferences.Get("UseDevServer", false, "Settings");
            
            switchServer.IsToggled = useDevServer;

            // The active server's label is white and the other one is dark gray. For example, when
            // useDevServer is true, labelServerDev is white.
            labelServer.TextColor = useDevServer ? Color.DarkGray : Color.White;
            labelServerDev.TextColor = useDevServer ? Color.White : Color.DarkGray;
        }

        private void switchServerToggled(object sender, ToggledEventArgs e)
        {
            // This uses the same key and store that loadServerDetails reads, so the choice is
            // restored the next time the page appears.
            Preferences.Set("UseDevServer", e.Value, "Settings");
            
            MessagingCenter.Send(this, "ServerChanged");

            labelServer.TextColor = e.Value ? Color.DarkGray : Color.White;
            labelServerDev.TextColor = e.Value ? Color.White : Color.DarkGray;
        }
        #endregion
    }
}

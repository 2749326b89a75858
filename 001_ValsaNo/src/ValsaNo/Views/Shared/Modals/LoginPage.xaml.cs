/*
 * Runs the login modal: it checks that the device is online and that both form fields are filled,
 * shows a loading overlay and runs the view model's Login command. The result is handled
 * separately, when the view model raises a change of LoginResults: the overlay is dismissed, then
 * the modal is closed and the post-login action runs, or an error popup is shown. Pressing the
 * login button with "dev" as username and an empty password, and holding it for three seconds,
 * turns on a dev-mode setting. The page also asks for portrait orientation while it is visible.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ValsaNo.Models;
using ValsaNo.ViewModels;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;
using FFImageLoading.Work;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Essentials;

namespace ValsaNo.Views.Shared.Modals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ZENVARIXContentPage
    {
        private LoyaltyLoginViewModel viewModel;
        private List<EntryForm> formInputs;
        private CancellationTokenSource cts;
        /// <summary>
        /// Set in ProcessLogin and dismissed in ViewModel_PropertyChanged once a non-pending result
        /// arrives.
        /// </summary>
        private PopupPage activityOverlay;
        /// <summary>
        /// Optional callback that runs only after a successful login, once this modal has been
        /// popped.
        /// </summary>
        private Action postLoginAction;

        public LoginPage(Action _postLoginAction = null)
        {
            this.InitializeComponent();
            this.viewModel = new LoyaltyLoginViewModel();
            this.BindingContext = this.viewModel;

            this.formInputs = new List<EntryForm>();
            // Each entry is checked by ProcessLogin before a request is sent, with the message
            // shown when that field fails.
            this.formInputs.Add(new EntryForm("textBoxUsername", this, "Email Address or Card Number is required.", EntryForm.validateBasicEntry(), null, false));
            this.formInputs.Add(new EntryForm("textBoxPassword", this, "Password is required.", EntryForm.validateBasicEntry(), null, false));

            // Subscribed in the constructor so that every login result raised later reaches the
            // handler.
            this.viewModel.PropertyChanged += ViewModel_PropertyChanged;
            this.textBoxUsername.Completed += (s, e) => { this.textBoxPassword.Focus(); };
            // Pressing return in the password box takes the same path as tapping Login, including
            // the IsBusy guard.
            this.textBoxPassword.Completed += (s, e) => { this.buttonLogin_Clicked(null, null); };

            this.postLoginAction = _postLoginAction;
        }

        private async void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {            
            // Pending results are ignored, so the overlay stays up until a final result arrives.
            if (e.PropertyName == "LoginResults" && this.viewModel.LoginResults != LoyaltyAuthResult.Pending)
            {
                this.activityOverlay?.DismissPopup(true, false); // Remove Loading Overlay

                switch (this.viewModel.LoginResults)
                {
                    case LoyaltyAuthResult.Pending:
                        break;
                    case LoyaltyAuthResult.Success:
                        // Close LoginPage (Modal)
                        if (this.Navigation.ModalStack.Count > 0)
                        {
                            // The ModalStack check skips the pop when nothing is on the modal
                            // stack.
                            await this.Navigation.PopModalAsync();
                        }

                        // Perform Task if provided (Otherwise do nothing)
                        if (this.postLoginAction != null)
                        {
                            // Runs after the pop, so the action acts on whatever page is now
                            // underneath.
                            this.postLoginAction.Invoke();
                        }
                        break;
                    case LoyaltyAuthResult.InvalidCredentials:
                        await this.DisplayPopup("We couldn't find your loyalty account, or the supplied credentials are invalid.", "OK");
                        break;
                    // Any other result, such as a failed request, gets the generic network
                    // message.
                    default:
                        await this.DisplayPopup("Looks like there was a problem with your sign-in request.\n\nThis may be the result of a bad network connection, please double check that you can access the internet and try again.", "OK");
                        break;
                }                
            }
        }

        protected void buttonLogin_Clicked(object sender, EventArgs e)
        {
            // Prevents a second submission while the view model reports a login in progress.
            if (this.viewModel.IsBusy)
            {
                return;
            }

            // ProcessLogin starts as soon as the list is built, because the argument is evaluated
            // before highlightElement is called.
            this.highlightElement(null, null, null, this.buttonLogin, null, 150, false, new List<Task> { this.ProcessLogin() });
        }

        private async Task ProcessLogin()
        {
            // The network check comes before validation, so offline users get only the connection
            // message.
            if (!App.currentNetworkState)
            {
                async Task DisplayNetworkRequired()
                {
                    await this.DisplayPopup("A network connection is required to log in to your rewards account.");
                }

                await MainThread.InvokeOnMainThreadAsync(DisplayNetworkRequired);
                return;
            }

            bool valid = true;
            // ForEach runs checkInput on every field instead of stopping at the first failure.
            this.formInputs.ForEach(input =>
            {
                if (!input.checkInput()) { valid = false; }
            });

            // Do nothing if form is invalid
            if (!valid)
            {
                return;
            }

            try
            {
                async Task DisplayActivityOverlay()
                {
                    // The overlay reference is kept so the property-change handler can dismiss it
                    // later.
                    this.activityOverlay = await this.DisplayPopup(PopupType.Loading, "Logging you in...", "GOT IT!");
                }

                await MainThread.InvokeOnMainThreadAsync(DisplayActivityOverlay);

                // Execute does not return the outcome; it arrives later through the LoginResults
                // change handled above.
                this.viewModel.Login.Execute(new LoyaltyAuthLoginRequest { username = this.textBoxUsername.Text.Trim(), password = this.textBoxPassword.Text.Trim() });
            }
            catch(Exception e)
            {
                // ApiServiceException is swallowed here; any other exception is reported with the
                // username and the trimmed password length, never the password itself.
                if(e is ApiServiceException) { }
                else
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e, new Dictionary<string, string>
                    {
                        { "usrname", this.textBoxUsername.Text },
                        { "password.length", this.textBoxPassword.Text?.Trim().Length.ToString() }
                    });
                }                
            }            
        }

        private void buttonLogin_Pressed(object sender, EventArgs e)
        {
            // Only the username "dev" in any casing, together with a blank password, starts the
            // hold timer.
            if (this.textBoxUsername.Text?.ToLower() == "dev" && String.IsNullOrWhiteSpace(this.textBoxPassword.Text))
            {
                this.cts = new CancellationTokenSource();
                var runSecret = new Task(async () =>
                {
                    // The button must stay pressed for the full 3000 ms; buttonLogin_Released
                    // cancels the token before then.
                    await Task.Delay(3000);

                    if (!this.cts.IsCancellationRequested)
                    {
                        // Runs on the main thread so that the preference change, the message and
                        // the popup happen on the UI thread.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // The flag is saved under the "Settings" preferences name, and
                            // "DevModeChanged" is broadcast so listeners can react at once.
                            Preferences.Set("DevMode", true, "Settings");
                            MessagingCenter.Send(Application.Current, "DevModeChanged", true);
                            await DisplayPopup("Dev Mode Enabled\n\nYou are now a dev!", 750);
                        });
                    }
                }, this.cts.Token);

                runSecret.Start();
            }
        }
        private void buttonLogin_Released(object sender, EventArgs e)
        {
            // Releasing the button early sets the cancellation flag, so the delayed task skips
            // enabling dev mode.
            if (this.cts != null) { this.cts.Cancel(); }
        }

        protected void buttonForgot_Clicked(object sender, EventArgs e)
        {
            // Passes the trimmed username entered so far to the forgot-password page.
            this.PresentPage(
                new ForgotPasswordPage(this.textBoxUsername?.Text?.Trim()),
                false,
                new HighlightableElementModel { buttons = new List<Button> { this.buttonForgot }, runParallel = false });
        }

        private async void buttonCancel_Clicked(object sender, EventArgs e)
        {
            if (this.Navigation.ModalStack.Count > 0)
            {
                await this.Navigation.PopModalAsync();
            }
        }

        protected void buttonRegister_Clicked(object sender, EventArgs e)
        {
            this.PresentPage(
                new RegistrationPage(),
                false,
                new HighlightableElementModel { buttons = new List<Button> { this.buttonRegister }, runParallel = false });
        }

        // Show error state and show message
        void showInputError(Syncfusion.XForms.TextInputLayout.SfTextInputLayout inputControl, string errorMessage)
        {
            inputControl.ErrorText = errorMessage;
            inputControl.HasError = true;
        }

        // Remove Error State
        void clearInputError(Syncfusion.XForms.TextInputLayout.SfTextInputLayout inputControl)
        {
            inputControl.HasError = false;
        }

        // Lock orientation on appear/disappear
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Portrait is requested on appear, and Unknown is sent on disappear to lift the lock.
            MessagingCenter.Send(this, "SetScreenOrientation", DisplayOrientation.Portrait);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Send(this, "SetScreenOrientation", DisplayOrientation.Unknown);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height); //must be called

            // Caps the content width on wide layouts; for example, at 2000 by 1000 the ratio is
            // 2.0, which is above 1.78, so the content is limited to a width of 1780 and centered.
            if (width / height > 1.78)
            {
                Content.WidthRequest = height * 1.78;
                Content.HorizontalOptions = LayoutOptions.CenterAndExpand;
            }
        }
    }
}

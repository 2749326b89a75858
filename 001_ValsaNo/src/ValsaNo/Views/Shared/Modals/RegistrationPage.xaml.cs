/*
 * Runs a modal rewards-registration form. The constructor builds one EntryForm validator per
 * input, picks a birthday input for the current platform, and binds a LoyaltyRegistrationViewModel
 * whose response command reports back to the page. Tapping register checks the network, gathers
 * the field values into a RegistrationProfile, runs every validator, and only then executes the
 * view model's Register command. The home store is chosen through a LocationsPage picker, not
 * typed, and its id is kept in a field that BuildProfile reads. The response is shown in a popup,
 * and on success the modal closes.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Threading.Tasks;
using ValsaNo.Models;
using ValsaNo.ViewModels;
using ValsaNo.Views.Locations;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace ValsaNo.Views.Shared.Modals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationPage : ZENVARIXContentPage
    {
        /// <summary>
        /// Also serves as the page's BindingContext; its Register command carries the built
        /// profile.
        /// </summary>
        LoyaltyRegistrationViewModel viewModel;
        List<EntryForm> formInputs;
        /// <summary>
        /// Stays null until a store is picked; regHome shows only the store name, so this field is
        /// the sole source of the id sent on registration.
        /// </summary>
        int? homeStoreId;

        public RegistrationPage()
        {
            
            InitializeComponent();
            // Wired after InitializeComponent, because regHome exists only once the XAML has
            // loaded.
            regHome.Focused += homeControl_focused;

            formInputs = new List<EntryForm> {
                new EntryForm("regFName", this, "Please Enter your First Name.", EntryForm.validateBasicEntry(), SubscribeFirstNameChanged),
                new EntryForm("regLName", this, "Please Enter your Last Name.", EntryForm.validateBasicEntry(), SubscribeLastNameChanged),
                new EntryForm("regEmail", this, "Please Enter a valid email address", IsValidEmail, SubscribeEmailChanged),
                new EntryForm("regPhone", this, "Please Enter your phone number.", EntryForm.validateCompleteMaskedEntry(), SubscribePhoneChanged),
                new EntryForm("regPW", this, "Password must be at least 8 characters long", IsValidPassword, SubscribePasswordChanged),
                new EntryForm("regPWConfirm", this, "Passwords do not match", ValidatePasswordConfirm, SubscribePasswordConfirmChanged),
                new EntryForm("regHome", this, "You must select a home store", EntryForm.validateBasicEntry(), SubscribeHomeChanged)
            };

            // The same platform test in BuildProfile reads the birthday from this control, so the
            // field that is validated is the field that gets sent.
            if (Device.RuntimePlatform == Device.iOS)
            {
                formInputs.Add(new EntryForm("regDOBiOS", this, "You must be at least 18 years old to register.", IsValidDOB, SubscribeDOBiOSChanged, true));
            }
            else
            {
                formInputs.Add(new EntryForm("regDOBAndroid", this, "You must be at least 18 years old to register.", IsValidMaskedDOB, SubscribeDOBAndroidChanged, true));
            }
            BindingContext = viewModel = new LoyaltyRegistrationViewModel();
            // Lets the view model hand its save result back to the page for display.
            viewModel.RegistrationResponseCommand = new Command<ProfileSaveResponse>(ShowRegistrationResponse);
        }

        protected void homeControl_focused(object sender, System.EventArgs e)
        {
            // only want to trigger this from the control itself as it needs to be focusable
            regHome.Unfocus();
            // The picker callback sets the id and the visible name together, so the two cannot
            // drift apart.
            PresentPage(new LocationsPage(LocationsPageMode.Picker, "SELECT AS HOME STORE", new Command<Store>(store =>
            {
                homeStoreId = store.id;
                regHome.Text = store.storeName;
            })), true, null);
        }


        async void buttonCancel_Clicked(object sender, System.EventArgs e)
        {
            // Pops only when a modal is present, so the pop is not attempted on an empty modal
            // stack.
            if (Navigation.ModalStack.Count > 0)
            {
                await Navigation.PopModalAsync();
            }
        }

        async void buttonRegister_Clicked(object sender, EventArgs e)
        {
            // Checked before any field is read or validated, so an offline user sees only this
            // popup.
            if (!App.currentNetworkState)
            {
                // Need network connection to save profile / register, no cached option here.
                await DisplayPopup("A network connection is required to register a new rewards account."); return;
            }


            var profile = BuildProfile();
            if (ValidateProfile(profile))
            {
                // Trigger registration request now that error checking is complete
                viewModel.Register?.Execute(profile);
            }
        }

        RegistrationProfile BuildProfile()
        {
            var profile = new RegistrationProfile
            {
                cardNumber = regCard.Value as string,
                firstName = regFName.Text?.Trim(),
                lastName = regLName.Text?.Trim(),
                emailAddress = regEmail.Text?.Trim(),
                phoneNumber = regPhone.Value as string,
                homeStoreId = homeStoreId,
                password = regPW.Text?.Trim(),
                referalCode = regRefer.Text?.Trim()
            };

            if (Device.RuntimePlatform == Device.iOS)
            {
                profile.birthday = regDOBiOS.Date;
            }
            else
            {
                // A full masked value such as 04/15/1990 parses to April 15, 1990; an incomplete
                // one such as 04/15/19 fails to parse and leaves birthday null.
                if (DateTime.TryParseExact(regDOBAndroid.Value as string, "MM/dd/yyyy", new CultureInfo("en-US"), DateTimeStyles.None, out var date))
                {
                    profile.birthday = date;
                }
                else
                {
                    profile.birthday = null;
                }
            }

            return profile;
        }
        bool ValidateProfile(RegistrationProfile profile)
        {
            var valid = true;
            // Every checkInput runs without stopping at the first failure, so each invalid field
            // shows its message in the same pass.
            formInputs.ForEach(input => {
                if (!input.checkInput()) valid = false;
            });

            return valid;
        }

        async Task DisplayRegistrationResponse(ProfileSaveResponse response)
        {
            // A null response is treated as a failed request and gets a generic retry message.
            if (response == null)
            {
                await DisplayPopup("Something went wrong trying to register your account, please try again later");
                return;
            }

            if (response.success)
            {
                await DisplayPopup("Success!\n\nWelcome to the ZENVARIX Rewards program!", "GREAT!", () =>
                {
                    // Closing the modal is marshalled onto the main thread because navigation has
                    // to run on the UI thread.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (Navigation.ModalStack.Count > 0)
                        {
                            await Navigation.PopModalAsync();
                        }
                    });
                });
            }
            else
            {
                // The server's message is shown as is.
                await DisplayPopup(response.message);
            }
        }
    }
}

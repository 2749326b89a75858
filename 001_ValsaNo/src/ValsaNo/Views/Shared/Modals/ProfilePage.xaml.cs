/*
 * Runs a modal profile editor for a logged-in user. The constructor builds a validator for each
 * input, shows a loading overlay and starts loadProfileData, which creates a ProfileViewModel that
 * reports back through ViewModel_PropertyChanged. When the view model signals IsInitialized, the
 * page selects the saved state, adds a date-of-birth validator if no birthday is stored, and
 * dismisses the overlay. Saving checks the network, runs BuildProfile and ValidateProfile, and
 * only if every validator passes hands the profile to the view model's SaveProfile command. The
 * reply comes back through SaveResponseCommand to DisplaySaveResponse.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using ValsaNo.Models;
using ValsaNo.ViewModels;
using ValsaNo.Views.Locations;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.MaskedEdit;

namespace ValsaNo.Views.Shared.Modals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ZENVARIXContentPage
    {
        /// <summary>
        /// Stays null until loadProfileData runs after its 100 ms delay; homeControl_focused and
        /// BuildProfile read it without a null check.
        /// </summary>
        ProfileViewModel viewModel = null;
        /// <summary>
        /// Assigned later on the main thread by DisplayLoading, so it can still be null when the
        /// view model first reports; every dismissal path null-checks it.
        /// </summary>
        PopupPage activityOverlay = null;
        /// <summary>
        /// Validators run together by ValidateProfile; this stays null for guests because the
        /// constructor returns first. The phone needs a masked value of at least 12 characters, a
        /// blank password passes but a non-blank one needs 8 or more, and the confirmation must
        /// equal profilePW's text. Each EntryForm is handed a callback that subscribes its
        /// control's change event.
        /// </summary>
        List<EntryForm> formInputs;

        /// <summary>
        /// When true, the hardware back button is swallowed, and toolbar items are cleared if the
        /// first validation fails.
        /// </summary>
        bool updateMandatory = false;

        public ProfilePage(bool mandatory = false)
        {
            InitializeComponent();
            if (mandatory)
            {
                updateMandatory = true;
            }
            //Close the page if a guest user gets here for some reason.
            if (!UserAuthority.Current.IsLoggedIn)
            {
                // autoClosePage is async void, so this returns at once and the popup closes the
                // modal later; formInputs and viewModel are never set on this path.
                autoClosePage();
                return;
            }
            //Setup their inputs so we can validate them.
            formInputs = new List<EntryForm>
            {
                new EntryForm("profileFName", this, "Please Enter your First Name.", EntryForm.validateBasicEntry(), eh => profileFName.TextChanged += (s, e) => eh(s,e) ),
                new EntryForm("profileLName", this, "Please Enter your Last Name.", EntryForm.validateBasicEntry(), eh => profileLName.TextChanged += (s, e) => eh(s, e) ),
                new EntryForm("profileEmail", this, "Please Enter a valid email address", input => new EmailAddressAttribute().IsValid((input as Entry)?.Text ?? string.Empty), eh => profileEmail.TextChanged += (s, e) => eh(s,e) ),
                new EntryForm("profilePhone", this, "Please Enter your phone number.", input => ((input as SfMaskedEdit)?.Value as string ?? string.Empty).Length >= 12, eh => profilePhone.ValueChanged += (s,e) => eh(s,e) ),
                new EntryForm("profilePW", this, "Password must be at least 8 characters long", input => ((input as Entry)?.Text ?? string.Empty).Length >= 8 || string.IsNullOrWhiteSpace((input as Entry)?.Text), eh => profilePW.TextChanged += (s, e) => eh(s,e) ),
                new EntryForm("profilePWConfirm", this, "Passwords do not match", input => (input as Entry)?.Text == profilePW.Text, eh => profilePWConfirm.TextChanged += (s, e) => eh(s,e) ),
                new EntryForm("profileHome", this, "You must select a home store", EntryForm.validateBasicEntry(), eh => profileHome.TextChanged += (s, e) => eh(s,e) )
            } ;
            //Friendly activity overlay
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The overlay is created on a later main-thread pass while loadProfileData starts
                // right away, so initialization can finish before activityOverlay is set.
                activityOverlay = await DisplayLoading(true);
            });
            // Not awaited; the constructor finishes before the profile loads.
            loadProfileData();
        }

        async void loadProfileData()
        {
            // Delay to allow the main thread to think of other things.
            await Task.Delay(100);

            // Passing the handler is how the view model's property changes reach
            // ViewModel_PropertyChanged.
            viewModel = new ProfileViewModel(ViewModel_PropertyChanged);
            Device.BeginInvokeOnMainThread(() =>
            {
                BindingContext = viewModel;
            });

            // The view model reports a save result here; it is shown on the main thread.
            viewModel.SaveResponseCommand = new Command<ProfileSaveResponse>(response =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplaySaveResponse(response);
                });
            });
            // Items are added in viewModel.States order, and BuildProfile maps SelectedIndex back
            // through GetStateAbbreviation, so the two orders must match.
            foreach (string state in viewModel.States)
            {
                profileStatePicker.Items.Add(state);
            }
            await viewModel.ForceLoadProfile();
        }

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "LoginResults")
            {
                Device.BeginInvokeOnMainThread(async () =>
                 {
                     // A LoginResults change also dismisses the overlay.
                     activityOverlay?.DismissPopup(true, false);
                 });
            }

            if (e.PropertyName == "IsInitialized" && viewModel.IsInitialized)
            {
                profileStatePicker.SelectedItem = viewModel.State;
                //If the Birthday is already set make sure people can see it, but they can't edit it.
                if (!viewModel.DOBSet)
                {
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        // The iOS rule is strict: a date exactly 18 years before now fails, one a
                        // day earlier passes.
                        formInputs.Add(
                        new EntryForm(
                            "profileEditDOBiOS",
                            this,
                            "Please enter your Date of Birth. (18+ required)",
                            input => (input as DatePicker).Date < DateTime.Now.AddYears(-18),
                            eh => profileEditDOBiOS.DateSelected += (s, ev) => eh(s, ev), optional: true
                        ));
                    }
                    else
                    {
                        // The Android masked edit is checked by IsOfAge; the trailing true is
                        // passed positionally.
                        formInputs.Add(
                        new EntryForm(
                            "profileEditDOBAndroid",
                            this,
                            "MM/DD/YYYY Please enter your Date of Birth. (18+ required)",
                            IsOfAge,
                            eh => profileEditDOBAndroid.ValueChanged += (s, ev) => eh(s, ev), true));
                    }
                    viewModel.IsBusy = false;
                    //Interesting the backflipping we have to do to get this done...
                    if (!ValidateProfile() && updateMandatory)
                    {
                        ToolbarItems.Clear();
                    }
                }
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if(activityOverlay != null){
                        activityOverlay.DismissPopup(true,false);
                    }else{
						// if for some reason the page thinks it can just skip through
						// initialization we can wait for it to be set before trying to
						// hide it again.
						await Task.Delay(500);
						// Fallback for when initialization wins the race with DisplayLoading: wait
						// half a second and try once more.
						activityOverlay?.DismissPopup(true, false);
					}
                });
            }
        }


        async void autoClosePage()
        {
            // You shouldn't be able to get to this page as a guest user.
            await DisplayPopup("You must be logged in to edit your profile", () =>
            {
                // Pops only when a modal is present, so the page stays open if it is not on the
                // modal stack.
                if (Navigation.ModalStack.Count > 0)
                {
                    Navigation.PopModalAsync();
                }
            });
        }

        void stateControl_focused(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Toggling visibility before Focus reopens the picker from the read-only state
                // field.
                profileStatePicker.IsVisible = false;
                profileStatePicker.IsVisible = true;
                profileStatePicker.Focus();
            });
        }

        void stateControl_changed(object sender, EventArgs e)
        {
            // Mirrors the picker choice into the visible profileState text field.
            profileState.Text = (profileStatePicker.SelectedItem as string);
        }

        void homeControl_focused(object sender, EventArgs e)
        {
            // The picker returns the chosen store through this command; setting profileHome.Text
            // raises TextChanged, which re-runs the home-store validator.
            PresentPage(new LocationsPage(LocationsPageMode.Picker, "SELECT AS HOME STORE", new Command<Store>(store =>
            {
                viewModel.Profile.homeStoreId = store.id;
                viewModel.Profile.homeStoreName = store.storeName;
                Device.BeginInvokeOnMainThread(() =>
                {
                    profileHome.Text = store.storeName;
                    // Raised on the page itself, using the name "Profile.homeStoreName".
                    OnPropertyChanged("Profile.homeStoreName");
                });
            })), true, null);
        }

        async void buttonCancel_Clicked(object sender, EventArgs e)
        {
            if (Navigation.ModalStack.Count > 0)
            {
                await Navigation.PopModalAsync();
            }
        }

        async void buttonSave_Clicked(object sender, EventArgs e)
        {
            // The network check comes before building or validating anything.
            if (!App.currentNetworkState)
            {
                await DisplayPopup("A network connection is required to save profile changes.");
                return;
            }

            // Built before validation and discarded if validation fails.
            Profile profile = BuildProfile();
            
            if (!ValidateProfile())
            {
                // The popup is awaited while the scroll is only dispatched; Task.Run finishes as
                // soon as the dispatch is queued.
                await Task.WhenAll(
                    Task.Run(() =>
                    {
                        Device.BeginInvokeOnMainThread(() => { mainScrollView.ScrollToAsync(0, 0, true); });
                    }),
                    DisplayPopup(
                        "Validation Error\n\n" +
                        "Some errors were found in the submitted profile, please correct them and try again.",
                        "Ok")
                );
                return;
            }
            else
            {
                // If SaveProfile is unset, nothing happens and no message is shown.
                viewModel.SaveProfile?.Execute(profile);
            }
        }

        Profile BuildProfile()
        {
            //Put all the data into our new profile object.
            Profile newProfile = new Profile();
            newProfile.firstName = profileFName.Text?.Trim();
            newProfile.lastName = profileLName.Text?.Trim();
            newProfile.address1 = profileAddr1.Text?.Trim();
            newProfile.address2 = profileAddr2.Text?.Trim();
            newProfile.city = profileCity.Text?.Trim();
            // SelectedIndex is -1 when nothing is picked and is passed on unchanged.
            newProfile.stateProvince = viewModel.GetStateAbbreviation(profileStatePicker.SelectedIndex);
            newProfile.postalCode = profileZip.Text?.Trim();
            newProfile.emailAddress = profileEmail.Text?.Trim();
            // Stored as the masked edit's value string, as the phone validator reads it.
            newProfile.phoneNumber = (profilePhone.Value as string);
            newProfile.homeStoreId = viewModel.Profile.homeStoreId;
            // Untrimmed and possibly empty, since the password validator accepts a blank field.
            newProfile.password = profilePW.Text;
            if (!viewModel.DOBSet)
            {
                //Setup the Date of Birth, if it's already set you can't change it here.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    newProfile.birthday = profileEditDOBiOS.Date;
                }
                else
                {
                    // Strict en-US MM/dd/yyyy parse: "07/04/1990" succeeds, "7/4/1990" fails and
                    // sets the birthday to null.
                    if(DateTime.TryParseExact(
                        (profileEditDOBAndroid.Value as string), 
                        "MM/dd/yyyy", 
                        new CultureInfo("en-US"), 
                        DateTimeStyles.None, 
                        out DateTime androidDOB
                        ))
                    {
                        newProfile.birthday = androidDOB;
                    }
                    else
                    {
                        newProfile.birthday = null;
                    }
                }
            }
            else
            {
                // A stored birthday cannot be edited here, so the existing value is carried over.
                newProfile.birthday = viewModel.Profile.birthday;
            }
            return newProfile;
        }
        bool ValidateProfile()
        {
            bool valid = true;
            // ForEach checks every input instead of stopping at the first failure, so each
            // validator runs on every call.
            formInputs.ForEach(input =>
            {
                if (!input.checkInput())
                {
                    valid = false;
                }
            });
            return valid;
        }

        async Task DisplaySaveResponse(ProfileSaveResponse response)
        {
            // A null response gets a generic retry message.
            if (response == null)
            {
                await DisplayPopup("Something went wrong trying to save your account, please try again later");
                return;
            }

            if (response.success == true)
            {
                await DisplayPopup("Your Profile was updated successfully!", "GREAT!", async () =>
                {
                    // The profile is reloaded first; then the token's memberName is rebuilt from
                    // the name fields, LoyaltyUserLoggedIn is broadcast, and the modal closes.
                    await viewModel.ForceLoadProfile();
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        UserAuthority.Current.Token.memberName = profileFName.Text?.Trim() + " " + profileLName.Text?.Trim();
                        MessagingCenter.Send<UserAuthority>(UserAuthority.Current, "LoyaltyUserLoggedIn");
                        if (Navigation.ModalStack.Count > 0)
                        {
                            await Navigation.PopModalAsync();
                        }
                    });
                });
            }
            else
            {
                // Any response that is not a success shows its message text as given.
                await DisplayPopup(response.message);
            }
        }

        protected void buttonChangePW_Clicked(object sender, EventArgs e)
        {
            // Opens ForgotPasswordPage with an empty string and highlights the tapped button, with
            // runParallel set to false.
            PresentPage(new ForgotPasswordPage(""), false, new HighlightableElementModel
            {
                buttons = new List<Button>
                {
                    sender as Button
                },
                runParallel = false
            });
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press, so a mandatory update can't be dismissed
            // this way.
            if (updateMandatory)
            {
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }
}

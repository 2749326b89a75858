/*
 * Backs the edit-profile page. It loads the member's loyalty profile, supplies the state picker's
 * choices, converts between full state names and two-letter codes, and saves edits. The page
 * passes in its own PropertyChanged handler. It gets each save's outcome through
 * SaveResponseCommand, which it must set for results to reach it. IsBusy guards saves, so a second
 * tap while a save is running is dropped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using ValsaNo.Models;
using Xamarin.Forms;

namespace ValsaNo.ViewModels
{
    public class ProfileViewModel : BaseViewModel
    {
        /// <summary>
        /// Each entry has the form "Full name|code". States, State and GetStateAbbreviation all
        /// split on the bar, so the picker's index lines up with this array's order.
        /// </summary>
        static readonly string[] stateNames = { "Alabama|AL", "Alaska|AK", "Arizona|AZ", "Arkansas|AR", "California|CA", "Colorado|CO", "Connecticut|CT", "Delaware|DE",
            "District of Columbia|DC", "Florida|FL", "Georgia|GA", "Hawaii|HI", "Idaho|ID", "Illinois|IL", "Indiana|IN", "Iowa|IA", "Kansas|KS", "Kentucky|KY", "Louisiana|LA",
            "Maine|ME", "Maryland|MD", "Massachusetts|MA", "Michigan|MI", "Minnesota|MN", "Mississippi|MS", "Missouri|MO", "Montana|MT", "Nebraska|NE", "Nevada|NV",
            "New Hampshire|NH", "New Jersey|NJ", "New Mexico|NM", "New York|NY", "North Carolina|NC", "North Dakota|ND", "Ohio|OH", "Oklahoma|OK", "Oregon|OR",
            "Pennsylvania|PA", "Rhode Island|RI", "South Carolina|SC", "South Dakota|SD", "Tennessee|TN", "Texas|TX", "Utah|UT", "Vermont|VT", "Virginia|VA",
            "Washington|WA", "West Virginia|WV", "Wisconsin|WI", "Wyoming|WY" };

        LoyaltyProfile profile;

        public LoyaltyProfile Profile { get { return profile; } set { SetProperty(ref profile, value); } }
        /// <summary>
        /// Full names in stateNames order, so a picker index maps straight back through
        /// GetStateAbbreviation. State finds a name by its code suffix: TX gives Texas, and an
        /// unknown or null code gives null.
        /// </summary>
        public List<string> States { get; } = stateNames.Select(s => s.Split('|')[0]).ToList();

        /// <summary>
        /// Full name of the member's state, as the state picker lists it
        /// </summary>
        public string State => stateNames.Where(s => s.EndsWith("|" + Profile?.stateProvince)).Select(s => s.Split('|')[0]).FirstOrDefault();

        /// <summary>
        /// A birthday on file can be seen but not changed here
        /// </summary>
        public bool DOBSet => Profile?.birthday != null && Profile.birthday.Value.Year > 1900;

        public ICommand SaveProfile { get; set; }
        public Command<ProfileSaveResponse> SaveResponseCommand { get; set; }

        public ProfileViewModel(PropertyChangedEventHandler propertyChanged)
        {
            Title = "Edit Profile";
            // The page's handler is attached after Title is set, so it gets no event for the
            // title.
            PropertyChanged += propertyChanged;
            SaveProfile = new Command<Profile>(saveProfile);
        }

        /// <summary>
        /// An index of -1 (nothing picked) or one past the end returns null. Index 0 gives AL.
        /// </summary>
        public string GetStateAbbreviation(int index)
        {
            return index >= 0 && index < stateNames.Length ? stateNames[index].Split('|')[1] : null;
        }

        /// <summary>
        /// Loads the member's profile from the server (the cache only when offline) and tells the page once it is in
        /// </summary>
        public async Task ForceLoadProfile()
        {
            try
            {
                // State and DOBSet are computed from Profile and have no setters, so their change
                // events are raised by hand.
                Profile = await loyaltyService.GetProfileAsync(true);
                OnPropertyChanged(nameof(State));
                OnPropertyChanged(nameof(DOBSet));
                // Setting false and then true forces a PropertyChanged for IsInitialized even when
                // it was already true, because SetProperty ignores equal values.
                IsInitialized = false;
                IsInitialized = true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { "ErrorLocation", "ValsaNo.ViewModels.ProfileViewModel.ForceLoadProfile()" } });
                await DisplayPopup((ex as ApiResponseException)?.ErrorResponse?.userMessage ?? (ex as ApiServiceException)?.UserMessage ??
                    "Unable to load your profile at this time, please try again later.");
            }
        }

        /// <summary>
        /// This is async void because it runs as the command's handler. Failures of the save call
        /// itself are caught here.
        /// </summary>
        async void saveProfile(Profile newProfile)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            var activityOverlay = await DisplayLoading("Saving Your Profile...");
            ProfileSaveResponse response = null;

            try
            {
                await loyaltyService.SetProfileAsync(newProfile);
                response = new ProfileSaveResponse { success = true };
            }
            catch (ApiResponseException ex)
            {
                // The server's error code is passed to the page as errorField, next to its user
                // message.
                response = new ProfileSaveResponse { success = false, message = ex.ErrorResponse.userMessage, errorField = ex.ErrorResponse.errorCode };
            }
            catch (ApiServiceException ex)
            {
                response = new ProfileSaveResponse { success = false, message = ex.UserMessage };
            }
            catch (Exception ex)
            {
                // Unexpected errors are reported but leave response null, so SaveResponseCommand
                // receives null.
                Crashes.TrackError(ex, new Dictionary<string, string> { { "ErrorLocation", "ValsaNo.ViewModels.ProfileViewModel.saveProfile()" } });
            }
            finally
            {
                // Busy is cleared and the overlay is closed before the page hears the result.
                IsBusy = false;
                activityOverlay.DismissPopup();
            }

            SaveResponseCommand?.Execute(response);
        }
    }
}

/*
 * Backs the rewards registration screen. The Register command creates the account through
 * LoyaltyAuthService, then logs in with the same email and password. The outcome goes to
 * RegistrationResponseCommand, which the view can set, and if it is null the outcome is dropped.
 * IsBusy guards against a second registration, and a loading overlay stays up until the finally
 * block clears both on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using ValsaNo.Models;
using ValsaNo.Services;
using ValsaNo.Views.Shared.Modals;
using Xamarin.Essentials;
using Xamarin.Forms;
using AppCenter = Microsoft.AppCenter.AppCenter;
using Crashes = Microsoft.AppCenter.Crashes.Crashes;

namespace ValsaNo.ViewModels
{
    public class LoyaltyRegistrationViewModel: BaseViewModel
    {
        public ICommand Register { get; set; }
        /// <summary>
        /// Receives a success response, a failure with a message and optional error field, or null
        /// for an unexpected exception.
        /// </summary>
        public Command<ProfileSaveResponse> RegistrationResponseCommand { get; set; }

        public LoyaltyRegistrationViewModel()
        {
            Title = "Rewards Registration";
            Register = new Command<RegistrationProfile>(registerUser);
            IsBusy = false;
        }

        private async void registerUser(RegistrationProfile profile)
        {
            if (await MainThread.InvokeOnMainThreadAsync(() =>
            {
                if (IsBusy)
                    return false;

                IsBusy = true;
                return true;
            }) == false)
                return;
            
            // Shown before the try so the finally block can always dismiss it.
            var activityOverlay = await DisplayLoading("Creating Your Account...");

            try
            {
                await new LoyaltyAuthService().RegisterUser(profile);

                // If registration succeeds but this login throws, control goes to a catch below
                // and the view is told the attempt failed.
                await UserAuthority.Current.LoginAsync(new LoyaltyAuthLoginRequest { username = profile.emailAddress, password = profile.password });

                RegistrationResponseCommand?.Execute(new ProfileSaveResponse { success = true });
            }
            catch(ApiResponseException ex)
            {
                // API error responses carry a user message, and their error code is passed as
                // errorField so the view can point at the field. These errors are not reported to
                // Crashes.
                RegistrationResponseCommand?.Execute(new ProfileSaveResponse
                {
                    success = false,
                    message = ex.ErrorResponse.userMessage,
                    errorField = ex.ErrorResponse.errorCode
                });
            }
            catch (ApiServiceException ex)
            {
                // Service-level failures are reported, then shown with their user message but no
                // field.
                Crashes.TrackError(ex, new Dictionary<string, string> {
                    { "ErrorLocation", "ValsaNo.ViewModels.LoyaltyRegistrationViewModel.registerUser()"},
                    { "RegisterDetails.email", profile.emailAddress }
                });
                
                RegistrationResponseCommand?.Execute(new ProfileSaveResponse
                {
                    success = false,
                    message = ex.UserMessage,
                    errorField = null
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> {
                    { "ErrorLocation", "ValsaNo.ViewModels.LoyaltyRegistrationViewModel.registerUser()"},
                    { "RegisterDetails.email", profile.emailAddress }
                });

                // Any other exception sends null, so the handler has to cope with a null response.
                RegistrationResponseCommand?.Execute(null);
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = false;
                    activityOverlay.DismissPopup();
                });
            }
        }
    }
}

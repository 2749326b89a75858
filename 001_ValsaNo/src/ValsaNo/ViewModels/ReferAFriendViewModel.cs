/*
 * Sends a friend invite on the loyalty member's behalf, using the e-mail address and message the
 * page binds to. SendInvite will not start while a send is running or while the device is offline.
 * It shows a loading overlay during the call and clears both fields only after a success.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ValsaNo.Models;
using Xamarin.Forms;

namespace ValsaNo.ViewModels
{
    public class ReferAFriendViewModel : BaseViewModel
    {
        string email = string.Empty;
        string inviteMessage = string.Empty;

        public string Email { get { return email; } set { SetProperty(ref email, value); } }
        public string InviteMessage { get { return inviteMessage; } set { SetProperty(ref inviteMessage, value); } }

        public ReferAFriendViewModel()
        {
            Title = "Refer A Friend";
            IsBusy = false;
        }

        /// <summary>
        /// Sends the invite to the friend's e-mail address (POST /Loyalty/Referral) and tells the member how it went
        /// </summary>
        public async Task SendInvite()
        {
            if (IsBusy)
            {
                return;
            }

            if (!App.currentNetworkState)
            {
                await DisplayPopup("A network connection is required to send an invite to a friend.");
                return;
            }

            IsBusy = true;
            // The overlay is closed in each branch before the next popup, so the result message is
            // not pushed on top of the loading spinner.
            var activityOverlay = await DisplayLoading("Sending Your Invite...");

            try
            {
                // Both fields are trimmed before sending, and the success message shows the
                // trimmed address.
                await loyaltyService.SendReferral(new LoyaltyReferral { recipientEmailAddress = Email?.Trim(), recipientMessage = InviteMessage?.Trim() });
                activityOverlay.DismissPopup();
                await DisplayPopup("Your invite is on its way to " + Email.Trim() + "!", "GREAT!");
                Email = string.Empty;
                InviteMessage = string.Empty;
            }
            catch (ApiResponseException ex)
            {
                // When the server rejects the invite, its own message is shown and nothing goes to
                // crash reporting.
                activityOverlay.DismissPopup();
                await DisplayPopup(ex.ErrorResponse?.userMessage ?? "Unable to send your invite at this time, please try again later.");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> {
                    { "ErrorLocation", "ValsaNo.ViewModels.ReferAFriendViewModel.SendInvite()"}
                });
                activityOverlay.DismissPopup();
                // Other failures are reported, then show the service's user message when there is
                // one.
                await DisplayPopup((ex as ApiServiceException)?.UserMessage ?? "Unable to send your invite at this time, please try again later.");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}

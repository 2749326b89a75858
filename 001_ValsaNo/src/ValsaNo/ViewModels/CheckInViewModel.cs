/*
 * Drives the check-in screen: it shows the member's name, card and store, requests a short
 * check-in code for the current store, saves it to preferences, and animates a countdown ring
 * until the code lapses. GetCheckInCode sets the expiration and starts UpdateExpirationTime, a
 * one-second loop that shrinks the last gauge scale, refreshes ExpirationString and raises
 * CodeExpired at the end; StopUpdates ends that loop. Login, logout and store change messages keep
 * the shown member and store in step.
 */
using System;
using System.Linq;
using System.Net;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Syncfusion.SfGauge.XForms;

using Xamarin.Essentials;
using Newtonsoft.Json;
using Plugin.Calendars.Abstractions;
using Plugin.Calendars;
using Refit;

using ValsaNo.Models;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ValsaNo.Services;

namespace ValsaNo.ViewModels
{
    public class CheckInViewModel : BaseViewModel
    {
        private string fullName = "Rewards Member";
        public string FullName
        {
            get { return this.fullName; }
            set { SetProperty(ref this.fullName, value); }
        }

        private string cardNumber = "00000 0000 00000";
        public string CardNumber
        {
            get { return this.cardNumber; }
            set { SetProperty(ref this.cardNumber, value); }
        }

        private string storeName = "Your Local ZENVARIX";
        public string StoreName
        {
            get { return this.storeName; }
            set { SetProperty(ref this.storeName, value); }
        }

        private string shortCode = null;
        public string ShortCode
        {
            // A null code reads as "000".
            get { return this.shortCode ?? "000"; }
            set { SetProperty(ref this.shortCode, value); }
        }

        public DateTime expiration = DateTime.Now;

        public string ExpirationString
        {
            // Counts down to one minute before the real expiration, matching the timer's cutoff;
            // with 15 minutes left until expiration it shows 0:14:00.
            get { return "Check In code expires in " + (expiration.AddMinutes(-1) - DateTime.Now).ToString(@"h\:mm\:ss"); }
        }

        /// <summary>
        /// Guards UpdateExpirationTime so only one countdown loop runs at a time.
        /// </summary>
        private bool timerActive = false;
        public event EventHandler CodeExpired;

        public ObservableCollection<Scale> ExpiryCircleScales { get; set; }
        public Command LocationChangedCommand { get; set; }


        /// <summary>
        /// The store name is read once here; name and card come from the token only when a member
        /// is already logged in.
        /// </summary>
        public CheckInViewModel()
        {            
            StoreName = App.currentStoreName;

            if(UserAuthority.Current?.IsLoggedIn ?? false)
            {
                FullName = UserAuthority.Current.Token?.memberName;
                CardNumber = UserAuthority.Current.Token?.cardFormatted;
            }

            try
            {
                // The last of these two full circles is the one the countdown shrinks. If the
                // resources cannot be read, the catch builds the same rings from fixed colours.
                ExpiryCircleScales = new ObservableCollection<Scale>()
                {
                    getScale(0, 360, (Color)Application.Current.Resources["BgUnderlay1"]),
                    getScale(0, 360,(Color)Application.Current.Resources["Accent"])
                };
            }
            catch
            {
                ExpiryCircleScales = new ObservableCollection<Scale>()
                {
                    getScale(0, 360, Color.FromHex("#36332f")),
                    getScale(0, 360, Color.FromHex("#DAAA00"))
                };
            }

            OnPropertyChanged("ExpiryCircleScales");

            // Login fills in the member's name and card, logout restores the placeholders, and a
            // store change is passed to LocationChangedCommand when one is set.
            MessagingCenter.Subscribe<UserAuthority>(this, "LoyaltyUserLoggedIn", (sender) =>
            {
                FullName = UserAuthority.Current.Token?.memberName;
                CardNumber = UserAuthority.Current.Token?.cardFormatted;
            });

            MessagingCenter.Subscribe<UserAuthority>(this, "LoyaltyUserLoggedOut", (sender) =>
            {
                FullName = "Rewards Member";
                CardNumber = "00000 0000 00000";
            });

            MessagingCenter.Subscribe<StoreService, Store>(this, "LocationChanged", (sender,store) =>
            {
                LocationChangedCommand?.Execute(store);
            });
        }

        /// <summary>
        /// Requests a check-in code for the current store and starts its expiration countdown
        /// </summary>
        public async Task<CheckIn> GetCheckInCode()
        {
            try
            {
                var checkIn = await loyaltyService.GetCheckInCode(App.currentStoreId);

                // A missing expiration is replaced with 15 minutes from now and flagged as not
                // valid.
                if (checkIn.expirationTime == DateTime.MinValue)
                {
                    checkIn.expirationTime = DateTime.Now.AddMinutes(15);
                    checkIn.validExpiration = false;
                }

                ShortCode = checkIn.shortCode;
                expiration = checkIn.expirationTime;

                // Stores the store id, code and card number as one JSON tuple under CheckInCode in
                // the LoyaltyMember preferences before the countdown starts.
                var storeCheckIn = JsonConvert.SerializeObject(new Tuple<int, CheckIn, string>(App.currentStoreId, checkIn, UserAuthority.Current.Token.cardNumber));
                Preferences.Set("CheckInCode", storeCheckIn, "LoyaltyMember");
                UpdateExpirationTime();
                // Records the check-in with card number, store id and store name.
                Analytics.TrackEvent("App.StoreCheckIn", new Dictionary<string, string> { 
                    { "Loyalty.CardNumber", UserAuthority.Current.Token?.cardNumber },
                    { "Store.StoreID", App.currentStoreId.ToString() },
                    { "Store.StoreName", App.currentStoreName }});

                return checkIn;
            }
            catch (WebException)
            {
                // A WebException shows a popup only when the app believes it is offline; otherwise
                // it is silent. Every failure path ends by returning null.
                if (!App.currentNetworkState)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayPopup("Unable to check in with current store, please check your internet connection.");
                    });
                }
            }
            catch(ApiResponseException ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Falls back to a generic message when the server sends no usable text.
                    await DisplayPopup(string.IsNullOrWhiteSpace(ex.ErrorResponse.userMessage)
                                        ? "Unable to check in at this time, please try again later."
                                        : ex.ErrorResponse.userMessage);
                });
            }
            catch(ApiServiceException e)
            {
                Crashes.TrackError(e, new Dictionary<string, string> { { "ErrorLocation", "ValsaNo.ViewModels.CheckInViewModel.GetCheckInCode() -> Error getting short code" },
                                                                       { "CardNumber", UserAuthority.Current?.Token?.cardNumber } });

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayPopup("Unable to check in with local store due to an unexpected network error, please try again later.");
                });
            }
            catch(Exception e)
            {
                Crashes.TrackError(e, new Dictionary<string, string> { { "ErrorLocation", "ValsaNo.ViewModels.CheckInViewModel.GetCheckInCode() -> Error getting short code" },
                                                                       { "CardNumber", UserAuthority.Current?.Token?.cardNumber } });

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayPopup("An unexpected error occured while trying to check in, please try again later.");
                });
            }

            return null;
        }

        /// <summary>
        /// Counts down to the code expiration, shrinking the outer circle and updating the expiration text every second.
        /// </summary>
        public async void UpdateExpirationTime()
        {
            // Captured once, so the scale present when the loop starts is the one resized for the
            // whole loop.
            var lastScale = ExpiryCircleScales.LastOrDefault();

            if (!timerActive)
            {
                timerActive = true;
                while (timerActive)
                {
                    // Treats the code as expired one minute early, or at once when no expiration
                    // was ever set, then raises CodeExpired and lets the loop end after its last
                    // delay.
                    if (expiration == DateTime.MinValue || expiration.AddMinutes(-1) <= DateTime.Now)
                    {
                        CodeExpired.Invoke(this, null);
                        timerActive = false;
                    }
                    else
                    {
                        if (lastScale != null)
                        {
                            // A full circle stands for 120 remaining minutes, so 14 minutes left
                            // gives 360 * 14 / 120 = 42 degrees.
                            lastScale.SweepAngle = 360 * (expiration.AddMinutes(-1) - DateTime.Now).TotalMinutes / 120;
                            OnPropertyChanged("ExpirationString");
                        }
                    }
                    await Task.Delay(System.TimeSpan.FromSeconds(1d));
                }
            }
        }

        /// <summary>
        /// The loop sees the cleared flag on its next check, up to a second later.
        /// </summary>
        public void StopUpdates()
        {
            timerActive = false;
        }

        private Scale getScale(double start, double size, Color color)
        {
            double startFix = (start + 270) % 360;

            try
            {
                return new Scale
                {
                    StartAngle = startFix,
                    SweepAngle = size,
                    RimThickness = (double)Application.Current.Resources["Spacing2x"],
                    RadiusFactor = 0.86,
                    ShowLabels = false,
                    ShowTicks = false,
                    RimColor = color
                };
            }
            catch
            {
                // Same scale with a fixed rim thickness of 10, used when the Spacing2x resource
                // cannot be read.
                return new Scale
                {
                    StartAngle = startFix,
                    SweepAngle = size,
                    RimThickness = 10,
                    RadiusFactor = 0.86,
                    ShowLabels = false,
                    ShowTicks = false,
                    RimColor = color
                };
            }
        }
    }
}

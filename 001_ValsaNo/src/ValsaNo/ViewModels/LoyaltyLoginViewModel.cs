/*
 * Backs the loyalty login screen. The Login command takes a LoyaltyAuthLoginRequest, signs in
 * through UserAuthority and publishes the outcome in LoginResults. IsBusy is checked and set on
 * the main thread so only one login runs at a time, and it is cleared on the main thread whatever
 * the result. NetworkAvailable mirrors the app's network state and is announced again whenever a
 * NetworkChanged message arrives.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using ValsaNo.Sensors;
using ValsaNo.Models;
using AppCenter = Microsoft.AppCenter.AppCenter;
using System.Windows.Input;

namespace ValsaNo.ViewModels
{
    class LoyaltyLoginViewModel: BaseViewModel
    {
        public bool NetworkAvailable
        {
            get => App.currentNetworkState;
        }

        public ICommand Login { get; set; }
        /// <summary>
        /// Starts at None. loginUser moves it to Pending, then to the login result, or back to None
        /// on an exception.
        /// </summary>
        private LoyaltyAuthResult loginResult = LoyaltyAuthResult.None;

        public LoyaltyLoginViewModel()
        {
            Title = "Loyalty Member Login";
            Login = new Command<LoyaltyAuthLoginRequest>(loginUser);
            // The subscription only raises a change notification, and the value itself is always
            // read from App.currentNetworkState.
            MessagingCenter.Subscribe<NetworkDetector, bool>(this, "NetworkChanged", (sender, hasInternet) => 
            {
                OnPropertyChanged("NetworkAvailable");
            });
            IsBusy = false;
        }

        public LoyaltyAuthResult LoginResults
        {
            get => loginResult;
            set 
            {
                SetProperty(ref loginResult, value);
            }
        }

        private async void loginUser(LoyaltyAuthLoginRequest loginDetails)
        {
            // The check and the set run together on the main thread, so two quick taps cannot both
            // pass. A second call returns early while busy.
            if(await MainThread.InvokeOnMainThreadAsync(() => 
            {
                    if (IsBusy) 
                        return false;

                    IsBusy = true;
                    return true;
                }) == false) 
                return;
            

            LoginResults = LoyaltyAuthResult.Pending;
            try
            {
                LoginResults = await UserAuthority.Current.LoginAsync(loginDetails);
                // The login event is sent only after LoginAsync returns without throwing. The card
                // number entry is null when no token is set.
                Analytics.TrackEvent("App.LoggedIn",
                    new Dictionary<string, string>
                    {
                        { "Loyalty.CardNumber", UserAuthority.Current.Token?.cardNumber },
                        { "Store.StoreID", App.currentStoreId.ToString()},
                        { "Store.StoreName", App.currentStoreName}
                    }
                );
            }
            catch(Exception ex)
            {
                // An exception resets the result to None rather than to a failure value, and is
                // reported to Crashes.
                LoginResults = LoyaltyAuthResult.None;
                Crashes.TrackError(ex, new Dictionary<string, string> {
                    { "ErrorLocation", "ValsaNo.ViewModels.LoyaltyLoginViewModel.loginUser()"},
                    { "loginDetails.username", loginDetails.username },
                    { "loginDetails.password.Length", loginDetails.password.Length.ToString() }
                });
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() => 
                {
                    IsBusy = false;
                });
            }
        }
    }
}

/*
 * Shows the result of a store lookup: the loading indicator gives way to the location label, and
 * the button reads CHECK IN or CHOOSE LOCATION depending on whether a store was found.
 */
using AdvancedTimer.Forms.Plugin.Abstractions;
using Newtonsoft.Json.Linq;
using Plugin.Calendars;
using Syncfusion.XForms.TextInputLayout;
using System;
using Syncfusion.SfGauge.XForms;
using ValsaNo.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Polly;
using Refit;
using Microsoft.AppCenter.Analytics;
using Rg.Plugins.Popup.Extensions;

namespace ValsaNo.Views.CheckIn 
{
    public partial class CheckInPage : ZENVARIXContentPage {
        

        /// <summary>
        /// Event-handler form of HideCode; the sender and event args are ignored.
        /// </summary>
        private void HideCode(object sender, EventArgs e) {
            HideCode();
        }

        private void SetLocationName(Store store) {
            // Marshalled to the main thread so callers off the UI thread can use it.
            Device.BeginInvokeOnMainThread(() => {
                if (store != null) {
                    // A store with a null storeName still shows Unavailable but keeps CHECK IN.
                    currentLocation.Text = store?.storeName ?? "Unavailable";
                    locationLoading.IsVisible = false;
                    currentLocation.IsVisible = true;

                    checkInButton.Text = "CHECK IN";
                    checkInButton.IsVisible = true;
                }
                else
                {
                    currentLocation.Text = "Unavailable";
                    locationLoading.IsVisible = false;
                    currentLocation.IsVisible = true;

                    checkInButton.Text = "CHOOSE LOCATION";
                    checkInButton.IsVisible = true;
                }
            });
        }
    }
}

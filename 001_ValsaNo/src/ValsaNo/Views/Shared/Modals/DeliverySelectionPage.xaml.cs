/*
 * Shows a modal with one button per delivery service found in a key-to-URL dictionary, and opens
 * the matching URL in the system browser when a button is tapped. The constructor sets the view
 * model's visibility flags from the dictionary's keys. Each click handler looks up its own key and
 * passes the URL to a shared helper, which shows a popup instead when the URL is missing or blank.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Shared.Modals {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliverySelectionPage : ZENVARIXContentPage {

        private Dictionary<string, string> deliveryServices = new Dictionary<string, string>();

        /// <summary>
        /// The argument must not be null, because ContainsKey is called on it straight away.
        /// </summary>
        public DeliverySelectionPage(Dictionary<string, string> _deliveryServices) {
            InitializeComponent();
            deliveryServices = _deliveryServices;

            var vm = new ViewModels.DeliverySelectionViewModel() {
            };

            if (deliveryServices.ContainsKey("ubereats")) { vm.ShowUE = true; }
            if (deliveryServices.ContainsKey("grubhub")) { vm.ShowGH = true; }
            if (deliveryServices.ContainsKey("doordash")) { vm.ShowDD = true; }
            // The "other" key drives ShowWD and is served by wobdirect_Clicked.
            if (deliveryServices.ContainsKey("other")) { vm.ShowWD = true; }

            BindingContext = vm;
        }

        protected async void buttonClose_Clicked(object sender, EventArgs e) {
            // The count check keeps the close button from popping when no modal is open.
            if (Navigation.ModalStack.Count > 0) {
                await Navigation.PopModalAsync();
            }
        }

        protected void ubereats_Clicked(object sender, EventArgs e) {
            openDeliveryPage(sender as VisualElement, deliveryServices.ContainsKey("ubereats") ? deliveryServices["ubereats"] : null);
        }

        protected void grubhub_Clicked(object sender, EventArgs e) {
            openDeliveryPage(sender as VisualElement, deliveryServices.ContainsKey("grubhub") ? deliveryServices["grubhub"] : null);
        }

        protected void doordash_Clicked(object sender, EventArgs e) {
            openDeliveryPage(sender as VisualElement, deliveryServices.ContainsKey("doordash") ? deliveryServices["doordash"] : null);
        }

        protected void wobdirect_Clicked(object sender, EventArgs e) {
            openDeliveryPage(sender as VisualElement, deliveryServices.ContainsKey("other") ? deliveryServices["other"] : null);
        }

        private void openDeliveryPage(VisualElement btn, string url) {

            // A missing key, or a blank value such as " ", both lead to the popup.
            if (!string.IsNullOrWhiteSpace(url)) {

                // OpenAsync starts the browser launch as soon as the list is built, and the task
                // is handed over with the tapped button.
                highlightElement(
                    background: btn,
                    transition: new List<System.Threading.Tasks.Task> { Xamarin.Essentials.Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred) });
            } else {

                Device.BeginInvokeOnMainThread(async () => {
                    await DisplayPopup("Sorry! That delivery service isn't available at this time.");
                });
            }
        }
    }
}

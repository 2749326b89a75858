using System;
using System.Threading.Tasks;
using ValsaNo.Models;
using ValsaNo.ViewModels;
using ValsaNo.Views.Locations;
using ValsaNo.Views.Shared.Modals;
using Xamarin.Forms;

namespace ValsaNo.Views
{
    /// <summary>
    /// Implements the logic to force user-interaction when current store id is <= 0. Enabled with pages like Sales/Events/Catalogs that have stores
    /// as children in the selection heirarchy.
    /// </summary>
    public class ZENVARIXLocationContentPage<T,M,G> : ZENVARIXContentPage where T : BaseCollectionViewModel<M,G> where M: ICollectionModel {
        #region Private members

        private bool locationModalPresented = false;

        #endregion

        #region Protected members

        /// <summary>
        /// Convenience property for page level model binding.
        /// </summary>
        public T ViewModel {
            // Null when the binding context is not a T.
            get { return base.BindingContext as T; }
        }

        protected bool locationRequired = true;
        protected string locationDependentItem = "data";

        #endregion

        #region Constructors

        public ZENVARIXLocationContentPage() {
            // Sets the default binding context to the specific view model so we don't have to cast everywhere.
            base.BindingContext = ViewModel;
        }

        #endregion

        #region Overridden members

        /// <summary>
        /// Logic should happen here, overriding the base class. Despite being in OnAppearing, we should checked for model == null here to force the
        /// user's interation before loading the table AND stop the user from swiping back to avoid making a selection.
        /// </summary>
        protected override async void OnAppearing() {
            base.OnAppearing();
            // A store id of -1 means no store is set. If the picker is already open, it is
            // watched. If it was shown and closed without a choice, the user goes home. Otherwise
            // a prompt is shown.
            if (App.currentStoreId == -1 && locationRequired) {
                // This is an attempt to stop the page from rendering states below the locations page.
                if (Navigation.ModalStack.Count > 0) {
                    // Unsubscribing first stops repeated appearances from attaching the handler
                    // more than once.
                    if (Device.RuntimePlatform == Device.Android && (Navigation.ModalStack[0] as NavigationPage).CurrentPage is LocationsPage) {
                        ((NavigationPage)Navigation.ModalStack[0]).CurrentPage.Disappearing -= ZENVARIXLocationContentPage_Disappearing;
                        ((NavigationPage)Navigation.ModalStack[0]).CurrentPage.Disappearing += ZENVARIXLocationContentPage_Disappearing;
                    }
                }
                else if (locationModalPresented) {
                    // The flag is reset so the next visit prompts again instead of going home.
                    locationModalPresented = false;
                    await ((MainPage)Application.Current.MainPage).NavigateFromMenu(MenuItemType.Home);
                }
                else {
                    Device.BeginInvokeOnMainThread(async () => {
                        locationModalPresented = true;
                        // Dismissing the popup opens the store picker.
                        await DisplayPopup("You must have a location set to view the local " + locationDependentItem + ".", () => {
                            buttonSelectLocation_Clicked(this, new EventArgs());
                        });
                    });
                }
            }
            else if (App.currentStoreId > -1 || !locationRequired) {
                // The collection loads only once per view model, with the command run off the main
                // thread.
                if (!ViewModel.IsInitialized) {
                    await Task.Run(() => {
                        if (ViewModel is BaseCollectionViewModel<M,G> model) {
                            model.LoadCollectionCommand.Execute(null);
                        }
                    });
                }
            }
        }

        private async void ZENVARIXLocationContentPage_Disappearing(object sender, EventArgs e) {
            // Leaving the picker with no store chosen sends the user home.
            if (App.currentStoreId == -1 && locationModalPresented) {
                locationModalPresented = false;
                await ((MainPage)Application.Current.MainPage).NavigateFromMenu(MenuItemType.Home);
            }
        }

        #endregion

        protected void buttonSelectLocation_Clicked(object sender, EventArgs e) {
            PresentPage(new LocationsPage(LocationsPageMode.Picker, "SET AS CURRENT STORE"), isModal: true);
        }
    }
}

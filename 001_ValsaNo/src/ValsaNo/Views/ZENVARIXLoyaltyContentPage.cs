/*
 * Gates a page on the loyalty login state. Each time it appears while logged out, it alternates:
 * first a popup whose dismissal opens a login page modally, then on the next appearance a jump to
 * the home menu item. loginModalDisplayed carries that alternation and is reset once the user is
 * logged in. The constructor also listens for a logout message so that whichever page sits on top
 * of this one sends the user home when it next appears.
 */
using System;
using System.Linq;
using ValsaNo.Models;
using ValsaNo.ViewModels;
using ValsaNo.Views.Shared.Modals;
using Xamarin.Forms;

namespace ValsaNo.Views {
    /// <summary>
    /// Implements the logic to force account verification.
    /// </summary>
    public class ZENVARIXLoyaltyContentPage<T> : ZENVARIXContentPage where T: BaseViewModel {
        #region Private members

        private bool loginModalDisplayed = false;

        #endregion

        #region Protected members

        /// <summary>
        /// Convenience property for page level model binding.
        /// </summary>
        public T ViewModel {
            get { return base.BindingContext as T; }
        }

        /// <summary>
        /// The item that requires this loyalty page to be loaded. Used for popup messages.
        /// </summary>
        public string loyaltyDependentItem = "account details";

        #endregion

        public ZENVARIXLoyaltyContentPage() {
            base.BindingContext = ViewModel;

            MessagingCenter.Subscribe<UserAuthority>(this, "LoyaltyUserLoggedOut", (sender) => {
                if (Navigation.NavigationStack.Contains(this)) {
                    Page lastPage = Navigation.NavigationStack.LastOrDefault();
                    if (lastPage != null) {
                        // Only the direct base type is checked, so a top page derived straight
                        // from ZENVARIXLoyaltyContentPage<> is skipped, since its own OnAppearing
                        // handles the logged-out case.
                        if (lastPage.GetType().BaseType.IsGenericType && lastPage.GetType().BaseType.GetGenericTypeDefinition() == typeof(ZENVARIXLoyaltyContentPage<>)) {
                            return;
                        }

                        // Navigation home waits until the top page appears again, and the handler
                        // unsubscribes itself so it fires only once per page.
                        lastPage.Appearing += ZENVARIXLoyaltyContentPage_KickToHome;
                    }
                }
            });
        }

        /// <summary>
        /// Kicks the user back to the home screen if they log out while on a page.
        /// </summary>
        private void ZENVARIXLoyaltyContentPage_KickToHome(object sender, EventArgs e) {
            (sender as Page).Appearing -= ZENVARIXLoyaltyContentPage_KickToHome;
            Device.BeginInvokeOnMainThread(async () => {
                await ((MainPage)Application.Current.MainPage).NavigateFromMenu(MenuItemType.Home);
            });
        }

        protected override void OnAppearing() {
            base.OnAppearing();

            if (!UserAuthority.Current.IsLoggedIn) {
                // A true flag means the login prompt was already shown and the user came back
                // still logged out, so they are sent home instead of being prompted again.
                if (loginModalDisplayed) {
                    loginModalDisplayed = false;
                    Device.BeginInvokeOnMainThread(async () => {
                        await ((MainPage)Application.Current.MainPage).NavigateFromMenu(MenuItemType.Home);
                    });
                }
                else {
                    if (ViewModel != null) {
                        ViewModel.IsInitialized = false;
                    }
                    loginModalDisplayed = true;

                    Device.BeginInvokeOnMainThread(async () => {
                        await DisplayPopup("You must be signed into your loyalty account to view " + loyaltyDependentItem + ".", () => {
                            // PresentPage wraps the login page in a NavigationPage for the modal
                            // push and returns false, doing nothing, while a transition is already
                            // running.
                            PresentPage(new LoginPage(), true, null);
                        });
                    });
                }
            }
            else {
                loginModalDisplayed = false;
            }
        }
    }
}

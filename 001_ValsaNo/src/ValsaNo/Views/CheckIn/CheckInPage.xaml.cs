/*
 * Runs a full-screen check-in card page. The card has a front and a back side and flips between
 * them when the login state changes or the user swipes. While the page is visible the screen stays
 * on, and OnAppearing works out the state each time: it dismisses the page, picks a store, syncs
 * the login side, or restores a cached code. That cached code is kept in preferences as a JSON
 * tuple of store id, check-in and card number. A new code comes from the view model on the
 * check-in tap, and the view model's CodeExpired event hides it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using ValsaNo.Models;
using ValsaNo.ViewModels;
using ValsaNo.Sensors;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValsaNo.Views.Shared.Modals;
using Newtonsoft.Json;
using ValsaNo.Views.Locations;
using Syncfusion.SfGauge.XForms;
using AdvancedTimer.Forms.Plugin.Abstractions;
using Plugin.Calendars.Abstractions;
using Plugin.Calendars;
using Microsoft.AppCenter.Analytics;

namespace ValsaNo.Views.CheckIn
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckInPage : ZENVARIXContentPage
    {
        /// <summary>
        /// loggedIn holds the login state seen at the last appearance, so OnAppearing can tell when
        /// the user logged in or out. isAnimating is true while FlipCard runs.
        /// </summary>
        CheckInViewModel viewModel;
        bool loggedIn, isAnimating;
        public bool dismissOnAppear;

        public CheckInPage()
        {
            loggedIn = true;
            InitializeComponent();

            BindingContext = viewModel = new CheckInViewModel();

            // When Current is null the comparison gives null, not false, so the sides stay as the
            // XAML sets them and loggedIn stays true.
            if (UserAuthority.Current?.IsLoggedIn == false)
            {
                loggedIn = false;
                frontSide.IsVisible = true;
                backSide.IsVisible = false;
            }

            viewModel.CodeExpired += (sender, e) =>
            {
                HideCode();
            };

            // The view model calls this command with the new Store, and LoadClosestLocation calls
            // the same method with null when no store is found.
            viewModel.LocationChangedCommand = new Command<Store>(SetLocationName);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if(dismissOnAppear)
            {
                // The pop is queued on the main thread and not awaited, so OnAppearing returns
                // first. The early return also skips KeepScreenOn.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopModalAsync(false);
                });
                
                return;
            }

            // A store id above -1 means a store is already chosen. Otherwise the button and label
            // are hidden behind a loading indicator until the closest store is found.
            if (App.currentStoreId > -1)
            {
                viewModel.StoreName = App.currentStoreName;
                checkInButton.Text = "CHECK IN";
            }
            else
            {
                checkInButton.IsVisible = false;
                currentLocation.IsVisible = false;
                locationLoading.IsVisible = true;
                LoadClosestLocation();
            }

            // The first branch flips to the code side after a login, and the second resets to the
            // front after a logout. The cached code is restored only when the user stays logged in
            // across appearances.
            if (!loggedIn && UserAuthority.Current.IsLoggedIn)
            {
                loggedIn = true;
                signInButton.IsVisible = false;
                FlipCard(frontSide, backSide);
            }
            else if (loggedIn && !UserAuthority.Current.IsLoggedIn)
            {
                loggedIn = false;
                signInButton.IsVisible = true;
                frontSide.IsVisible = true;
                backSide.IsVisible = false;
            }
            else if (loggedIn)
            {
                signInButton.IsVisible = false;

                string file = Preferences.Get("CheckInCode", null, "LoyaltyMember");

                // With nothing cached, the code and no-code blocks keep their current visibility.
                if (file != null)
                {
                    try
                    {
                        //Storing the card number will ensure that we don't show a generated code from a new user if one was cached from another user

                        var data = JsonConvert.DeserializeObject<Tuple<int, global::ValsaNo.Models.CheckIn, string>>(file);

                        // The cache is used only if all three items match. For example, a code
                        // cached for store 12 is dropped once the current store is 15, and so is
                        // any code whose expiry has passed in local time or that was cached under
                        // another card number.
                        if (data.Item1 == App.currentStoreId && data.Item2.expirationTime > DateTime.Now && data.Item3 == UserAuthority.Current.Token.cardNumber)
                        {
                            viewModel.ShortCode = data.Item2.shortCode;
                            viewModel.expiration = data.Item2.expirationTime;

                            if (data.Item2.validExpiration)
                            {
                                timerCircle.Opacity = 1;
                                expirationLabel.Opacity = 0.75;
                            }
                            else
                            {
                                timerCircle.Opacity = 0;
                                expirationLabel.Opacity = 0;
                            }

                            // This runs after expiration is set, so the shown countdown starts
                            // from the restored time.
                            viewModel.UpdateExpirationTime();

                            if (!codeBlock.IsVisible)
                            {
                                noCodeBlock.IsVisible = false;
                                codeBlock.IsVisible = true;
                            }
                        }
                        else
                        {
                            // Clearing ShortCode and setting expiration to MinValue leaves the
                            // view model with no live code.
                            viewModel.ShortCode = null;
                            viewModel.expiration = DateTime.MinValue;

                            if (codeBlock.IsVisible)
                            {
                                codeBlock.IsVisible = false;
                                noCodeBlock.IsVisible = true;
                            }
                        }
                    }
                    catch
                    {
                        // Malformed JSON or a null Token or Item2 land here and get the same reset
                        // as a mismatch.
                        viewModel.ShortCode = null;
                        viewModel.expiration = DateTime.MinValue;

                        if (codeBlock.IsVisible)
                        {
                            codeBlock.IsVisible = false;
                            noCodeBlock.IsVisible = true;
                        }
                    }
                }
            }

            DeviceDisplay.KeepScreenOn = true;
        }

        protected override void OnDisappearing()
        {
            // This undoes the KeepScreenOn set in OnAppearing. StopUpdates then halts the view
            // model's expiration updates while the page is hidden.
            DeviceDisplay.KeepScreenOn = false;
            base.OnDisappearing();
            viewModel.StopUpdates();
        }

        async void LoadClosestLocation()
        {
            Store result = null;

            // Any exception from the lookup is swallowed, so the result stays null and falls into
            // the no-store branch.
            try
            {
                result = await LocationDetector.GetClosestLocation();
            } catch
            {

            }

            if(result != null)
            {
                App.SetCurrentStore(result);
            } else
            {
                SetLocationName(null);
            }
        }

        /// <summary>
        /// This is a two-stage flip of 200 ms each. First the card turns edge-on to ±90 degrees
        /// while it shrinks to half size. At that point the sides swap, and the card jumps to the
        /// opposite angle and turns back to 0 while it grows to full size. For example, a forward
        /// flip goes 0 → -90, jumps to 90, then goes 90 → 0.
        /// </summary>
        async void FlipCard(StackLayout fromSide, StackLayout toSide, bool reverseDirection = false)
        {
            isAnimating = true;
            cardFrame.RotationY = 0;

            await Task.WhenAll(new List<Task>()
            {
                cardFrame.RotateYTo(reverseDirection ? 90 : -90, 200, Easing.CubicIn),
                cardFrame.ScaleTo(0.5, 200, Easing.CubicIn)
            });

            fromSide.IsVisible = false;
            toSide.IsVisible = true;
            cardFrame.RotationY = reverseDirection ? -90 : 90;

            await Task.WhenAll(new List<Task>()
            {
                cardFrame.RotateYTo(0, 200, Easing.CubicOut),
                cardFrame.ScaleTo(1, 200, Easing.CubicOut)
            });
            isAnimating = false;
        }

        /// <summary>
        /// In portrait the card is hidden. In landscape, wider ratios are capped: at 2000×1000 the
        /// ratio is 2.0, above 1.78, so the width request becomes 1700 and the card is centered in
        /// the 2000-wide page. At 1600×1000 the ratio is 1.6, so no width is set.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            if (height > width)
            {
                cardFrame.IsVisible = false;
            }
            else
            {
                if (width / height > 1.78)
                {
                    cardFrame.WidthRequest = height * 1.7;

                    if (width > cardFrame.WidthRequest)
                    {
                        cardFrame.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    }
                }
                cardFrame.IsVisible = true;
            }
            base.OnSizeAllocated(width, height);
        }

        void Signin_Button_Clicked(System.Object sender, System.EventArgs e)
        {
            // This opens the login page with the sign-in button passed as the highlighted element.
            // The callback hides the card.
            PresentPage(new LoginPage(), true, new HighlightableElementModel()
            {
                buttons = new List<Button>() { sender as Button },
                callback = () =>
                {
                    cardFrame.IsVisible = false;
                }
            });
        }

        async void Check_In_Button_Clicked(System.Object sender, System.EventArgs e)
        {
			// Without a current store, the tap opens the store picker instead of asking for a
			// code.
			if (App.currentStoreId > -1)
			{
				await checkInButton.FadeTo(0, 150, Easing.CubicIn);
				checkInButton.IsVisible = false;

				codeLoading.Opacity = 0;
				codeLoading.IsVisible = true;

				await codeLoading.FadeTo(1, 150, Easing.CubicOut);

				var code = await viewModel.GetCheckInCode();

				// A null result or a blank short code counts as failure. The check-in button comes
				// back, and a server message is shown only if it has a body.
				if (code == null || string.IsNullOrWhiteSpace(code.shortCode))
				{
					codeLoading.IsVisible = false;
					checkInButton.IsVisible = true;
					checkInButton.Opacity = 1;

					if(code != null && code.userMessage != null)
					{
						if (!string.IsNullOrWhiteSpace(code.userMessage.Value.messageBody))
						{
							await DisplayPopup(new PopupConfig()
							{
								title = code.userMessage.Value.messageTitle,
								message = code.userMessage.Value.messageBody
							});
						}
					}
					
					return;
				}

				// The short pauses pace the change from spinner to code. The follow-up popup
				// appears about 500 ms after the code has faded in.
				await Task.Delay(500);

				codeLoading.IsVisible = false;
				noCodeBlock.IsVisible = false;
				checkInButton.IsVisible = true;
				checkInButton.Opacity = 1;

				if (code.validExpiration)
				{
					timerCircle.Opacity = 0;
					expirationLabel.Opacity = 0.75;
				}
				else
				{
					timerCircle.Opacity = 0;
					expirationLabel.Opacity = 0;
				}

				codeBlock.Opacity = 0;
				codeBlock.IsVisible = true;

				await codeBlock.FadeTo(1, 400, Easing.CubicInOut);

				// The timer circle fades in only for codes that have a usable expiration.
				if (code.validExpiration)
				{
					await timerCircle.FadeTo(1, 200, Easing.CubicInOut);
				}

				await Task.Delay(500);

                if (code.userMessage != null)
                {
                    if (!string.IsNullOrWhiteSpace(code.userMessage.Value.messageBody))
                    {
                        await DisplayPopup(new PopupConfig()
                        {
                            title = code.userMessage.Value.messageTitle,
                            message = code.userMessage.Value.messageBody
                        });
                    }
                }
			} else
			{
                // The check-in button is passed as the highlighted element of the picker.
                PresentPage(new LocationsPage(LocationsPageMode.Picker, "SET AS CURRENT STORE", null), true, new HighlightableElementModel()
                {
                    buttons = new List<Button>() { checkInButton }
                });
            }
        }

        /// <summary>
        /// This is run by the view model's CodeExpired event to swap back to the no-code block.
        /// </summary>
        void HideCode()
        {
            codeBlock.IsVisible = false;
            noCodeBlock.IsVisible = true;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the hardware back press as handled, so it does not leave this
            // page.
            return true;
        }

        void Card_Swiped(System.Object sender, Xamarin.Forms.SwipedEventArgs e)
        {
            // Swipes are ignored while logged out and while a flip is running, so flips cannot
            // overlap. An up swipe flips forward, a left swipe flips in reverse, and other
            // directions do nothing.
            if (UserAuthority.Current.IsLoggedIn)
            {
                if (isAnimating)
                    return;

                if (e.Direction == Xamarin.Forms.SwipeDirection.Up)
                {
                    if (frontSide.IsVisible)
                    {
                        FlipCard(frontSide, backSide);
                    }
                    else
                    {
                        FlipCard(backSide, frontSide);
                    }
                }
                else if (e.Direction == Xamarin.Forms.SwipeDirection.Left)
                {
                    if (frontSide.IsVisible)
                    {
                        FlipCard(frontSide, backSide, true);
                    }
                    else
                    {
                        FlipCard(backSide, frontSide, true);
                    }
                }
            }
        }

        void Location_Clicked(System.Object sender, System.EventArgs e)
        {
            // This opens the same store picker as the check-in button, but highlights the
            // current-location label.
            PresentPage(new LocationsPage(LocationsPageMode.Picker, "SET AS CURRENT STORE", null), true, new HighlightableElementModel()
            {
                labels = new List<Label>() { currentLocation }
            });
        }

        async void Help_Button_Clicked(System.Object sender, System.EventArgs e)
        {
            // The arguments are passed by position to the PopupConfig constructor. Apart from the
            // type, title, message and button text, their meaning is set by that constructor.
            await DisplayPopup(new PopupConfig(PopupType.Message,
                "ZENVARIX Quick Check In",
                "Getting rewards has never been easier! Tap the check in button as you enter your local ZENVARIX and give your server the code that populates. No more fumbling for a card or writing down a long loyalty number. You are one tap away from getting rewarded!",
                "GOT IT!",
                null,
                null,
                null,
                null,
                true,
                true,
                null,
                false));
        }
    }
}

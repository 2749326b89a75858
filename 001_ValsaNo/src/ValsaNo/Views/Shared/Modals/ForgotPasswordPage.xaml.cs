/*
 * Presents a page where a user asks for a password reset using an email address or loyalty card
 * number. The constructor fills the field from its optional argument and binds a new view model.
 * Pressing reset starts a background task that checks the input, awaits the view model's reset
 * call and turns the result or failure into a popup posted to the main thread. A shared
 * isTransitioning flag turns away repeat presses until that task finishes. On success, closing the
 * popup pops the navigation stack, while cancel pops the modal stack.
 */
using ValsaNo.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Microsoft.AppCenter.Crashes;
using ValsaNo.Models;

namespace ValsaNo.Views.Shared.Modals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage : ZENVARIXContentPage
    {
        /// <summary>
        /// Kept so the click handler calls the reset request on the same instance that serves as
        /// the binding context.
        /// </summary>
        private ForgotPasswordViewModel viewModel;

        /// <summary>
        /// The default empty string leaves the field blank; passing a known username spares the
        /// user from typing it again.
        /// </summary>
        public ForgotPasswordPage(string username = "")
        {
            InitializeComponent();
            BindingContext = viewModel = new ForgotPasswordViewModel();

            // Set after InitializeComponent, because textBoxUsername exists only once the XAML has
            // loaded.
            textBoxUsername.Text = username;
        }

        protected void buttonReset_Clicked(object sender, EventArgs e)
        {
            // Guards against double taps: while an earlier reset task is still running, the press
            // is ignored, so only one request is in flight at a time.
            if (isTransitioning)
            {
                return;
            }

            isTransitioning = true;

            highlightElement(
                button: buttonReset,
                transition: new List<Task>
                {
                    Task.Run(async () =>
                    {
                        // The task runs off the UI thread, so each popup below is posted through
                        // BeginInvokeOnMainThread. Input that is only whitespace counts as empty,
                        // and no request is sent.
                        if (String.IsNullOrWhiteSpace(textBoxUsername.Text))
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await DisplayPopup(
                                    message: "You must enter your email address or loyalty card number to reset the account password.",
                                    buttonText: "OK"
                                );

                            });
                        }
                        else
                        {
                            try
                            {
                                // Trimming means ' 12345 ' and '12345' reach the view model as the
                                // same value. Any exception here skips the success popup and falls
                                // into the catch blocks below.
                                await viewModel.ResetPassword(textBoxUsername.Text.Trim());

                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await DisplayPopup(
                                        message: "The password reset request has been sent, please check your email for more details.",
                                        buttonText: "OK",
                                        dismissCallback: () =>
                                        {
                                            // Runs only after the user closes the success popup,
                                            // then posts the pop back to the main thread; the
                                            // count check keeps PopAsync from running on an empty
                                            // stack.
                                            Device.BeginInvokeOnMainThread(async () =>
                                            {
                                                if ((this.Navigation.NavigationStack.Count) > 0)
                                                {
                                                    await this.Navigation.PopAsync();
                                                }
                                            });
                                        }
                                    );
                                });
                            }
                            catch (ApiResponseException apiEx)
                            {
                                // Because of the null-conditional, an exception with no
                                // ErrorResponse gives null and falls to the default case.
                                switch (apiEx.ErrorResponse?.statusCode)
                                {
                                    case System.Net.HttpStatusCode.BadRequest:
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            await DisplayPopup(
                                                message: "Bad password reset request, ensure you supplied an email address or account number.",
                                                buttonText: "OK"
                                            );

                                        });
                                        break;

                                    case System.Net.HttpStatusCode.NotFound:
                                        if (textBoxUsername.Text.Contains("@"))
                                        {
                                            Device.BeginInvokeOnMainThread(async () =>
                                            {
                                                await DisplayPopup(
                                                    message: "We weren't able to find your email address, try using your loyalty account number.",
                                                    buttonText: "OK"
                                                );

                                            });
                                        }
                                        else
                                        {
                                            Device.BeginInvokeOnMainThread(async () =>
                                            {
                                                await DisplayPopup(
                                                    message: apiEx.ErrorResponse?.userMessage ??
                                                        "We weren't able to find your account.  You may try again with different details, or register a new account.",
                                                    buttonText: "OK"
                                                );

                                            });
                                        }
                                        break;

                                    default:
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            await DisplayPopup(
                                                message: "Unable to reset the password on the entered account at this time, please try again later.",
                                                buttonText: "OK"
                                            );
                                        });
                                        break;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Unlike the API errors above, unexpected failures are reported to
                                // App Center before the generic message is shown.
                                Crashes.TrackError(ex);

                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await DisplayPopup(
                                        message: "Unable to reset the password on the entered account at this time, please try again later.",
                                        buttonText: "OK"
                                    );
                                });
                            }
                        }
                        // Reached after whichever branch ran, since both catch blocks absorb the
                        // failure; it does not wait for the posted popup to be shown or closed.
                        isTransitioning = false;
                    })
                }
            );
        }

        private async void buttonCancel_Clicked(object sender, EventArgs e)
        {
            // Closes the page from the modal stack, unlike the success path, which uses PopAsync;
            // the count check avoids popping when nothing is modal.
            if ((this.Navigation.ModalStack.Count) > 0)
            {
                await this.Navigation.PopModalAsync();
            }
        }
    }
}

/*
 * Shows a configurable popup on the Rg.Plugins.Popup stack, bound to a PopupViewModel built from a
 * PopupConfig. Button taps and the back button lead into DismissPopup, which queues the page's
 * removal on the main thread and then runs either the accept or the dismissed callback. Layout
 * overrides size the content to the page width and decide whether the frame takes touches.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using ValsaNo.Models;
using ValsaNo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Shared.Modals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        //Popup Config
        PopupViewModel viewModel;

        //Other Props
        bool animated, showFrame;

        public PopupPage(PopupConfig config)
        {
            animated = true;
            InitializeComponent();

            // Message popups close on a background tap whatever ignoreIfBackground says.
            CloseWhenBackgroundIsClicked = config.ignoreIfBackground || config.type == PopupType.Message;
            BindingContext = viewModel = new PopupViewModel(config);
            animated = config.animated;
            showFrame = config.showFrame;
            BackgroundClicked += PopupPage_BackgroundClicked;
        }

        void PopupPage_BackgroundClicked(object sender, EventArgs e)
        {
            if (CloseWhenBackgroundIsClicked)
            {
                // Only the dismissed callback runs here; this handler does not remove the page
                // itself.
                viewModel.dismissedCallback?.Invoke();
            }
        }

        /// <summary>
        /// Removal is queued and not awaited, so the chosen callback usually runs before the page
        /// leaves the stack; exactly one callback runs, picked by accept.
        /// </summary>
        public void DismissPopup(bool animated = true, bool accept = false)
        {
            //We do this first, because dismissing can quickly lead to further popups being opened.
            Device.BeginInvokeOnMainThread(async () =>
            {
                //Dismiss the window
                try
                {
                    IPopupNavigation navigator = PopupNavigation.Instance;

                    // The check turns a repeat dismiss of a page already removed into a no-op.
                    if (navigator.PopupStack.Contains(this))
                    {
                        await navigator.RemovePageAsync(this, animated);
                    }
                }
                catch (Exception e)
                {
                    // Failures are reported with the popup's message text and not rethrown, so
                    // callbacks still run.
                    Crashes.TrackError(e, new System.Collections.Generic.Dictionary<string, string> {
                        { "ErrorLocation", "ValsaNo.Views.Shared.Modals.PopupPage.DismissPopup() -> Error dismissing popup" },
                        { "Popup Message", viewModel.MessageText }
                    });
                }
            });

            //Run any callbacks
            if (accept)
            {
                viewModel.acceptCallback?.Invoke();
            }
            else
            {
                viewModel.dismissedCallback?.Invoke();
            }
        }

        async void Dismiss_Clicked(object sender, EventArgs e)
        {
            Button btn = sender as Button;

            Action onClickHandler = null;
            if (btn == dismissButton)
            {
                // The handler is only built here; it runs below alongside the highlight delay.
                onClickHandler = () => DismissPopup(animated);
            }
            else if (btn == acceptButton)
            {
                onClickHandler = () => DismissPopup(animated, accept: true);
            }
            else if (btn == null)
            {
                // A null sender comes from the back button and dismisses with no highlight.
                DismissPopup(animated);
                return;
            }

            //Animate the selection
            btn.BorderColor = (Color)Application.Current.Resources["Accent"];
            btn.TextColor = (Color)Application.Current.Resources["Accent"];

            // The 150 ms delay keeps the accent colours visible at least that long; Task.Run puts
            // the handler, and so the callbacks DismissPopup runs, on a thread pool thread.
            await Task.WhenAll(Task.Run(onClickHandler), Task.Delay(150));

            //Reset the animation
            btn.BorderColor = (Color)Application.Current.Resources["Fg"];
            btn.TextColor = (Color)Application.Current.Resources["Fg"];
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width > 0)
            {
                // A width of 400 gives 360 with a frame and 300 without.
                popupContent.WidthRequest = (float)(width * (showFrame ? .9 : .75));
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // While the spinner shows, the back press is swallowed.
            if (!viewModel.ShowSpinner)
            {
                Dismiss_Clicked(null, null);
            }
            // Returning true stops the platform handling back itself.
            return true;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);
            // When the scroll area is at least as tall as its content, nothing needs scrolling, so
            // the frame lets touches pass through.
            contentFrame.InputTransparent = frameScrollArea.Height >= frameScrollContent.Height;
        }
    }
}

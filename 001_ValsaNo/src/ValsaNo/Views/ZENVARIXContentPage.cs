using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Rg.Plugins.Popup.Services;
using ValsaNo.Models;
using ValsaNo.ViewModels;
using ValsaNo.Views.Locations;
using ValsaNo.Views.Shared.Modals;
using Xamarin.Forms;

namespace ValsaNo.Views {
    /// <summary>
    /// Base page for the app. It guards against double navigation, highlights tapped elements and
    /// shows popups.
    /// </summary>
    public class ZENVARIXContentPage : ContentPage {
        #region Protected members

        /// <summary>
        /// Set by PresentPage and OnDisappearing, and cleared only by OnAppearing. Once a page is
        /// presented, further presents are refused until this page appears again.
        /// </summary>
        protected bool isTransitioning = false;
        protected bool hasAppeared = false;

        #endregion

        #region Public methods

        /// <summary>
        /// Presents the given Page while disabling subsequent calls to prevent double taps while the UI is transitioning.
        /// Optionally highlights an element on the current page before transitioning.
        /// </summary>
        /// <param name="newPage">The new Page to display.</param>
        /// <param name="isModal">Should the Page be displayed modally?</param>
        /// <param name="highlightAction">An optional model containing all UI elements that should be highlighted, plus various properties that control things like
        /// frame rate and transition callbacks (as an extension of a ZENVARIXHighlightAction).</param>
        public bool PresentPage(Page newPage, bool isModal = false, HighlightableElementModel highlightAction = null) {
            // Returns false when a transition is already under way, so callers can tell nothing
            // was pushed.
            if (isTransitioning) {
                return false;
            }

            isTransitioning = true;

            Func<Task> transition = async () => {
                // On Android the push waits 100 ms before starting.
                if (Device.RuntimePlatform == Device.Android) {
                    await Task.Delay(100);
                }

                // The push always runs on the main thread, whichever thread runs the transition.
                await Device.InvokeOnMainThreadAsync(async () => {
                    if (isModal) {
                        // Modal pages are wrapped in a NavigationPage so they get their own
                        // navigation stack.
                        await Navigation.PushModalAsync(new NavigationPage(newPage));
                    }
                    else {
                        await Navigation.PushAsync(newPage);
                    }
                });
            };
            // With a highlight, the push starts now on the thread pool and joins the model's
            // transitions. The colors revert only after the push and the highlight delay both
            // finish.
            if (highlightAction != null) {
                if (highlightAction.transitions != null) {
                    highlightAction.transitions.Add(Task.Run(transition));
                }
                else {
                    highlightAction.transitions = new List<Task> { Task.Run(transition) };
                }

                highlightElement(highlightAction);
            }
            else {
                // The transition is not awaited, so true is returned before the push completes.
                transition();
            }

            return true;
        }

        /// <summary>
        /// Re-enables page transitioning when the page appears and tracks the page view.
        /// </summary>
        protected override void OnAppearing() {
            base.OnAppearing();

            isTransitioning = false;
            hasAppeared = true;
            
            // The event name is the type's full name without the "ValsaNo.Views." prefix. For
            // example, ValsaNo.Views.Support.FAQPage is tracked as "View.Support.FAQPage".
            Analytics.TrackEvent("View." + this.GetType().ToString().Replace("ValsaNo.Views.", string.Empty));
        }

        /// <summary>
        /// Disables further page transitioning while this page disappears.
        /// </summary>
        protected override void OnDisappearing() {
            base.OnDisappearing();

            // This blocks presenting from a page that is leaving.
            isTransitioning = true;
        }

        /// <summary>
        /// Highlights the selected item within the app. Supports all base elements plus list items using
        /// the HighlightAction model for mapping. A custom callback method can also be wrapped up after
        /// the highlight is completed, and you can turn on parallel transitions in the setup to have them
        /// run at the same time.
        /// 
        /// This method saves the original colors and only supports the settings of the final color via
        /// the HighlightAction model. This is to prevent subsequent calls from getting the temporary color
        /// as the key, as well as to ensure that the presentation of one action doesn't cause its own
        /// color to be unset.
        /// </summary>
        /// <param name="model">A mapping of the elements being highlighted and the attributes of the highlight action (color and fade time).</param>
        protected void highlightElement(HighlightableElementModel model) {
            // The originals are read only from the first background and first label. Every
            // element, frames and buttons included, reverts to these colors. The theme's "Bg" and
            // "Fg" are used when those lists are null or empty.
            Color bgOriginal = model.backgrounds?.FirstOrDefault()?.BackgroundColor ?? (Color)Application.Current.Resources["Bg"];
            Color fgOriginal = model.labels?.FirstOrDefault()?.TextColor ?? (Color)Application.Current.Resources["Fg"];

            // The highlight colors default to the theme's "BgOverlay2" and "Accent".
            model.bgHighlight = model.bgHighlight ?? (Color)Application.Current.Resources["BgOverlay2"];
            model.fgHighlight = model.fgHighlight ?? (Color)Application.Current.Resources["Accent"];

            // If any of the element lists were left null, replace them explicitly with empty enumerables so a null error won't be thrown.
            if (model.backgrounds == null) {
                model.backgrounds = new List<VisualElement>();
            }
            if (model.labels == null) {
                model.labels = new List<Label>();
            }
            if (model.frames == null) {
                model.frames = new List<Frame>();
            }
            if (model.buttons == null) {
                model.buttons = new List<Button>();
            }

            // Coloring, waiting and reverting all happen in this main-thread callback. The method
            // returns before any of it completes.
            Device.BeginInvokeOnMainThread(async () => {
                // Set the initial colors for everything.
                foreach (VisualElement background in model.backgrounds) {
                    background.BackgroundColor = (Color)model.bgHighlight;
                }
                foreach (Label label in model.labels) {
                    label.TextColor = (Color)model.fgHighlight;
                }
                foreach (Frame frame in model.frames) {
                    frame.BorderColor = (Color)model.fgHighlight;
                }
                foreach (Button button in model.buttons) {
                    button.BorderColor = (Color)model.fgHighlight;
                    button.TextColor = (Color)model.fgHighlight;
                }

                if (model.listItem != null) {
                    model.listItem.IsSelected = true;
                }

                if (model.transitions == null) {
                    model.transitions = new List<Task>();
                }
                // The delay is created here, so the animation time counts from when the highlight
                // colors are set.
                model.transitions.Insert(0, Task.Delay(model.animationTime));

                // Waits for the highlight delay and all transitions, either in parallel or one after another.
                if (model.runParallel == true) {
                    await Task.WhenAll(model.transitions);
                }
                else {
                    foreach (Task transition in model.transitions) {
                        await transition;
                    }
                }

                // Revert the colors.
                foreach (VisualElement background in model.backgrounds) {
                    background.BackgroundColor = bgOriginal;
                }
                foreach (Label label in model.labels) {
                    label.TextColor = fgOriginal;
                }
                foreach (Frame frame in model.frames) {
                    frame.BorderColor = fgOriginal;
                }
                foreach (Button button in model.buttons) {
                    button.BorderColor = fgOriginal;
                    button.TextColor = fgOriginal;
                }

                // Call the callback as required.
                model.callback?.Invoke();
            });
        }

        /// <summary>
        /// Single-element shortcut. It defaults to 150 ms and parallel waiting, and a null
        /// transition list becomes empty.
        /// </summary>
        protected void highlightElement(VisualElement background = null, Label label = null, Frame frame = null, Button button = null, SelectableListItem listItem = null,
                                        int animationTime = 150, bool runParallel = true, List<Task> transition = null, Action callback = null, Color? bgHighlight = null, Color? fgHighlight = null) {
            HighlightableElementModel highlightAction = new HighlightableElementModel {
                backgrounds = background != null ? new List<VisualElement> { background } : null,
                labels = label != null ? new List<Label> { label } : null,
                frames = frame != null ? new List<Frame> { frame } : null,
                buttons = button != null ? new List<Button> { button } : null,
                listItem = listItem,
                animationTime = animationTime,
                runParallel = runParallel,
                transitions = transition ?? new List<Task>(),
                callback = callback,
                bgHighlight = bgHighlight,
                fgHighlight = fgHighlight
            };

            highlightElement(highlightAction);
        }

        /// <summary>
        /// Dislays a popup with all of the configurable properties.
        /// </summary>
        public async Task<PopupPage> DisplayPopup(PopupConfig config) {
            PopupPage popupPage = new PopupPage(config);
            await PopupNavigation.Instance.PushAsync(popupPage, config.animated);

            // Auto-dismiss is not awaited, so the popup is returned right after it is pushed.
            if (config.autoDismissTime != null) {
                AutoDismissPopup(popupPage, (int)config.autoDismissTime);
            }

            return popupPage;
        }

        /// <summary>
        /// Dislays a popup with all of the configurable properties.
        /// </summary>
        public async Task<PopupPage> DisplayPopup(PopupType type = PopupType.Message, string message = "Loading...", string buttonText = "GOT IT!", string imageURL = null,
                                                  string acceptText = null, bool animated = true, Action callback = null, Action acceptCalback = null, Int32? autoDismisstime = null,
                                                  string title = null, bool showFrame = false, bool ignoreIfBackground = false) {
            PopupPage popupPage = new PopupPage(new PopupConfig(type, title, message, buttonText, imageURL, acceptText, callback, acceptCalback, animated, showFrame, autoDismisstime, ignoreIfBackground));
            await PopupNavigation.Instance.PushAsync(popupPage, animated);

            if (autoDismisstime != null) {
                AutoDismissPopup(popupPage, (int)autoDismisstime);
            }

            return popupPage;
        }

        /// <summary>
        /// Dislays a popup with the given message and a simple popup configuration. User must hit back or click
        /// button to dismiss. Does nothing extra.
        /// </summary>
        public async Task<PopupPage> DisplayPopup(string message) {
            return await DisplayPopup(PopupType.Message, message);
        }

        /// <summary>
        /// Dislays a popup with the given message and a simple popup configuration. User must hit back or click
        /// button to dismiss. Does nothing extra. Also calls an optional callback when the popup is dismissed.
        /// </summary>
        public async Task<PopupPage> DisplayPopup(string message, Action dismissCallback = null) {
            return await DisplayPopup(PopupType.Message, message, "GOT IT!", null, null, true, dismissCallback);
        }

        public async Task<PopupPage> DisplayPopup(string message, string buttonText) {
            return await DisplayPopup(PopupType.Message, message, buttonText);
        }

        /// <summary>
        /// Dislays a popup with the given message and a simple popup configuration. User must hit back or click
        /// button to dismiss. Does nothing extra.
        /// </summary>
        public async Task<PopupPage> DisplayPopup(string title, string message, string buttonText) {
            return await DisplayPopup(PopupType.Message, message, buttonText, title: title);
        }

        /// <summary>
        /// Dislays a popup with the given message and a simple popup configuration. User must hit back or click
        /// button to dismiss. Does nothing extra. Also calls an optional callback when the popup is dismissed.
        /// </summary>
        public async Task<PopupPage> DisplayPopup(string message, string buttonText, Action dismissCallback = null) {
            return await DisplayPopup(PopupType.Message, message, buttonText, null, null, true, dismissCallback);
        }

        /// <summary>
        /// Dislays a popup with the given message and a simple popup configuration. User must hit back or click
        /// button to dismiss. Does nothing extra.
        /// </summary>
        public async Task<PopupPage> DisplayPopup(string message, string dismissText, string acceptText, Action dismissCallback = null, Action acceptCallback = null) {
            return await DisplayPopup(PopupType.Message, message, dismissText, null, acceptText, true, dismissCallback, acceptCallback);
        }

        /// <summary>
        /// Displays a popup with the given message and a simple popup configuration that will be dismissed automatically
        /// after the delay timer elapses.
        /// </summary>
        public async Task<PopupPage> DisplayPopup(string message, int dismissTime) {
            // This popup has empty button text and closes itself after dismissTime milliseconds.
            return await DisplayPopup(PopupType.Message, message, "", null, null, true, null, null, dismissTime);
        }

        /// <summary>
        /// Shows the popup with a simple message. Automatically sets the message responsively for the current, selected menu item.
        /// </summary>
        public async Task<PopupPage> DisplayLoading(bool animate = true) {
            return await DisplayPopup(PopupType.Loading, "Loading...", "GOT IT!", animated: animate);
        }

        /// <summary>
        /// Shows the popup with a simple message and the simple configuration.
        /// </summary>
        public async Task<PopupPage> DisplayLoading(String message, bool animate = true) {
            return await DisplayPopup(PopupType.Loading, message, "GOT IT!", animated: animate);
        }

        /// <summary>
        /// Removes the popup from the stack.
        /// </summary>
        public async Task DismissPopup(Rg.Plugins.Popup.Pages.PopupPage page, bool animated) {
            if (page != null) {
                await PopupNavigation.Instance.RemovePageAsync(page, animated);
            }
        }

        /// <summary>
        /// Dismisses the popup with a small delay and callback if successful.
        /// </summary>
        private async void AutoDismissPopup(PopupPage page, Int32 delay) {
            // The delay is in milliseconds. The dismissal is posted to the main thread after it.
            await Task.Delay(delay);

            Device.BeginInvokeOnMainThread(() => {
                page.DismissPopup(true, false);
            });
        }

        #endregion
    }
}

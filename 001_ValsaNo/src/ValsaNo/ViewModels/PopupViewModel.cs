/*
 * Turns a PopupConfig into bindable state for the shared popup view: which parts show (spinner,
 * buttons, image), the texts, the alignment and the callbacks for dismiss and accept. Font, size
 * and background come from app resources and depend on the showFrame flag. That flag is set
 * without a change notification, so those three values are only settled when the view first binds
 * after construction.
 */
using System;
using Xamarin.Forms;

namespace ValsaNo.ViewModels
{
    public class PopupViewModel : BaseViewModel
    {
        string messageTitle = string.Empty;
        string messageText = string.Empty;
        string buttonText = string.Empty;
        string imagePath = string.Empty;
        string acceptText = string.Empty;
        bool showSpinner;
        bool showButton;
        bool showAcceptButton;
        bool showImage;
        /// <summary>
        /// A plain field, not raised through SetProperty, so changing it later would not update the
        /// three computed properties below.
        /// </summary>
        bool showFrame;
        TextAlignment messageAlignment = TextAlignment.Center;

        /// <summary>
        /// Public so the view can invoke them when the user dismisses or accepts.
        /// </summary>
        public Action dismissedCallback;
        public Action acceptCallback;

        public bool ShowSpinner { get { return showSpinner; } set { SetProperty(ref showSpinner, value); } }
        public bool ShowButton { get { return showButton; } set { SetProperty(ref showButton, value); } }
        public bool ShowAcceptButton { get { return showAcceptButton; } set { SetProperty(ref showAcceptButton, value); } }
        public bool ShowImage { get { return showImage; } set { SetProperty(ref showImage, value); } }
        public string MessageTitle { get { return messageTitle; } set { SetProperty(ref messageTitle, value); } }
        public string MessageText { get { return messageText; } set { SetProperty(ref messageText, value); } }
        public string ButtonText { get { return buttonText; } set { SetProperty(ref buttonText, value); } }
        public string ImagePath { get { return imagePath; } set { SetProperty(ref imagePath, value); } }
        public string AcceptText { get { return acceptText; } set { SetProperty(ref acceptText, value); } }
        /// <summary>
        /// Each computed property looks up its app resource key on every read; a missing key
        /// throws.
        /// </summary>
        public Color FrameBackground => showFrame ? (Color)Application.Current.Resources["Bg"] : Color.Transparent;
        /// <summary>
        /// Framed popups use the body font and size, and unframed ones use the larger display
        /// style.
        /// </summary>
        public string MessageFont => (string)(showFrame ? (OnPlatform<string>)Application.Current.Resources["RobotoLight"] : (OnPlatform<string>)Application.Current.Resources["Antonio"]);
        public double MessageSize => (double)(showFrame ? Application.Current.Resources["FontSizeBody"] : Application.Current.Resources["FontSizeXL"]);
        public TextAlignment MessageAlignment { get { return messageAlignment; } set { SetProperty(ref messageAlignment, value); } }

        public PopupViewModel(Models.PopupConfig config)
        {
            // A Loading popup shows only the spinner: both buttons are hidden even if their texts
            // are set. For other types, a button appears only when its text is not blank.
            ShowSpinner = config.type == PopupType.Loading;
            ShowButton = (config.type != PopupType.Loading && !string.IsNullOrWhiteSpace(config.buttonText));
            ShowAcceptButton = (config.type != PopupType.Loading && !string.IsNullOrWhiteSpace(config.acceptText));
            // The image is shown for any image URL that is not blank, whatever the popup type.
            ShowImage = !string.IsNullOrWhiteSpace(config.imageURL);

            MessageTitle = config.title;
            MessageText = config.message;
            MessageAlignment = config.messageAlignment;
            ButtonText = config.buttonText;
            ImagePath = config.imageURL;
            AcceptText = config.acceptText;
            dismissedCallback = config.callback;
            acceptCallback = config.acceptCalback;
            // Assigned last and directly, before any binding reads the computed style properties.
            showFrame = config.showFrame;
        }
    }
}

/*
 * Bundles the settings for one popup: its type, text, image, button labels, callbacks and timing
 * flags, with defaults set in the field initialisers.
 */
using System;
using ValsaNo.ViewModels;
using Xamarin.Forms;

namespace ValsaNo.Models
{
    public class PopupConfig
    {
        public PopupType type = PopupType.Message;
        public string title;
        public string message = "Loading...";
        public string buttonText = "GOT IT!";
        public string imageURL;
        public string acceptText;
        public Action callback;
        public Action acceptCalback;
        public bool animated = true;
        /// <summary>
        /// Can only be changed by assigning the field, since neither constructor takes it.
        /// </summary>
        public TextAlignment messageAlignment = TextAlignment.Center;
        public bool showFrame;
        public int? autoDismissTime;
        public bool ignoreIfBackground;

        /// <summary>
        /// Leaves every field at its initialiser default; a call with no arguments binds here
        /// rather than to the optional-parameter constructor.
        /// </summary>
        public PopupConfig()
        {
        }

        /// <summary>
        /// The parameter defaults mirror the field defaults. Several names differ: dismissed sets
        /// callback, accepted sets acceptCalback, animate sets animated and dismissTime sets
        /// autoDismissTime, while messageAlignment can't be set here and stays centred.
        /// </summary>
        public PopupConfig(PopupType type = PopupType.Message,
                             string title = null,
                             string message = "Loading...",
                             string buttonText = "GOT IT!",
                             string imageURL = null,
                             string acceptText = null,
                             Action dismissed = null,
                             Action accepted = null,
                             bool animate = true,
                             bool showFrame = false,
                             int? dismissTime = null,
                             bool ignoreIfBackground = false)
        {
            this.type = type;
            this.title = title;
            this.message = message;
            this.buttonText = buttonText;
            this.imageURL = imageURL;
            this.acceptText = acceptText;
            this.callback = dismissed;
            this.acceptCalback = accepted;
            this.animated = animate;
            this.showFrame = showFrame;
            this.autoDismissTime = dismissTime;
            this.ignoreIfBackground = ignoreIfBackground;
        }
    }
}

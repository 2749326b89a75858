using System;
using Syncfusion.XForms.MaskedEdit;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;

namespace ValsaNo.Models
{
    /// <summary>
    /// A validated form input, found on its page by name. The optional "{name}Control" input layout shows the error,
    /// the optional "{name}Helper" label is hidden while it does.
    /// </summary>
    public class EntryForm
    {
        public string name { get; }
        public string errorText { get; }
        public bool optional { get; }

        private readonly Page page;
        private readonly Func<VisualElement, bool> validate;

        public EntryForm(string name, Page page, string errorText, Func<VisualElement, bool> validate, Action<EventHandler<EventArgs>> subscribe = null, bool optional = false)
        {
            this.name = name;
            this.page = page;
            this.errorText = errorText;
            this.validate = validate;
            this.optional = optional;

            // Re-check the input as the user changes it
            subscribe?.Invoke((s, e) => checkInput());
        }

        public VisualElement Input => page.FindByName<VisualElement>(name);

        /// <summary>
        /// Validates the input and shows or clears its error. Returns true when the input is valid.
        /// </summary>
        public bool checkInput()
        {
            VisualElement input = Input;
            bool valid = (optional && isBlank(input)) || (input != null && validate(input));

            if (page.FindByName<SfTextInputLayout>(name + "Control") is SfTextInputLayout control)
            {
                control.HasError = !valid;
                control.ErrorText = valid ? null : errorText;
            }
            if (page.FindByName<Label>(name + "Helper") is Label helper)
            {
                helper.IsVisible = valid;
            }

            return valid;
        }

        private static bool isBlank(VisualElement input)
        {
            switch (input)
            {
                case null: return true;
                case Entry entry: return string.IsNullOrWhiteSpace(entry.Text);
                case SfMaskedEdit masked: return string.IsNullOrWhiteSpace(masked.Value as string);
                default: return false;
            }
        }

        public static Func<VisualElement, bool> validateBasicEntry()
        {
            return input => !string.IsNullOrWhiteSpace((input as Entry)?.Text);
        }

        public static Func<VisualElement, bool> validateCompleteMaskedEntry()
        {
            return input => input is SfMaskedEdit masked && masked.Value != null && masked.IsMaskCompleted;
        }
    }
}

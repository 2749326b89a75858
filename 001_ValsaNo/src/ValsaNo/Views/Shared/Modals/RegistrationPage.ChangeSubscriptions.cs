/*
 * Wires the registration form's controls to change handlers and checks their values. Each
 * Subscribe method adapts a control's own event (text, value or date) to one
 * EventHandler<EventArgs> shape. The validators take a VisualElement and report whether it passes:
 * an email address, a password of at least eight characters, a matching confirmation, and a birth
 * date more than 18 years back.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using Syncfusion.XForms.MaskedEdit;
using ValsaNo.Models;
using Xamarin.Forms;

namespace ValsaNo.Views.Shared.Modals
{
    public partial class RegistrationPage
        : ZENVARIXContentPage
    {
        #region Change subscriptions

        /// <summary>
        /// Each call adds a new forwarding lambda that cannot be removed later, so subscribing
        /// twice runs the handler twice.
        /// </summary>
        void SubscribeFirstNameChanged(EventHandler<EventArgs> eh)
            => regFName.TextChanged += (s, e) => eh(s, e);

        void SubscribeLastNameChanged(EventHandler<EventArgs> eh)
            => regLName.TextChanged += (s, e) => eh(s, e);

        void SubscribeEmailChanged(EventHandler<EventArgs> eh)
            => regEmail.TextChanged += (s, e) => eh(s, e);

        void SubscribePhoneChanged(EventHandler<EventArgs> eh)
            => regPhone.ValueChanged += (s, e) => eh(s, e);

        void SubscribePasswordChanged(EventHandler<EventArgs> eh)
            => regPW.TextChanged += (s, e) => eh(s, e);

        void SubscribePasswordConfirmChanged(EventHandler<EventArgs> eh)
            => regPWConfirm.TextChanged += (s, e) => eh(s, e);

        void SubscribeHomeChanged(EventHandler<EventArgs> eh)
            => regHome.TextChanged += (s, e) => eh(s, e);

        void SubscribeDOBiOSChanged(EventHandler<EventArgs> eh)
            => regDOBiOS.DateSelected += (s, e) => eh(s, e);

        void SubscribeDOBAndroidChanged(EventHandler<EventArgs> eh)
            => regDOBAndroid.ValueChanged += (s, e) => eh(s, e);

        #endregion Change subscriptions

        async void ShowRegistrationResponse(ProfileSaveResponse response)
        {
            await DisplayRegistrationResponse(response);
        }

        #region Validators

        static bool IsValidEmail(VisualElement input)
            => new EmailAddressAttribute().IsValid(
                (input as Entry)?.Text ?? string.Empty);

        /// <summary>
        /// A missing text counts as empty. "abc12345" passes with eight characters, while "abc1234"
        /// fails.
        /// </summary>
        static bool IsValidPassword(VisualElement input)
            => ((input as Entry)?.Text ?? string.Empty).Length >= 8;

        bool ValidatePasswordConfirm(VisualElement input)
            => (input as Entry)?.Text == regPW.Text;

        static bool IsValidDOB(VisualElement input)
            => (input as DatePicker).Date < DateTime.Now.AddYears(-18);

        static bool IsValidMaskedDOB(VisualElement input)
        {
            // Only an exact en-US MM/dd/yyyy string parses. "02/29/2001" and a Value that is not a
            // string both return false.
            if (DateTime.TryParseExact(
                ((SfMaskedEdit)input).Value as string,
                "MM/dd/yyyy",
                new CultureInfo("en-US"),
                DateTimeStyles.None,
                out DateTime dateTime))
            {
                // The parsed date is at midnight while the cutoff keeps the current time of day,
                // so someone turning 18 today passes.
                return dateTime < DateTime.Now.AddYears(-18);
            }

            return false;
        }

        #endregion Validators
    }
}

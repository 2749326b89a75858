/*
 * Checks whether a masked date field holds a birth date at least eighteen years ago; other
 * controls or unparsable text count as under age.
 */
using System;
using System.Globalization;

using Syncfusion.XForms.MaskedEdit;
using Xamarin.Forms;

namespace ValsaNo.Views.Shared.Modals
{
    public partial class ProfilePage : ZENVARIXContentPage
    {
        private static bool IsOfAge(VisualElement input)
        {
            DateTime birthDate;
            if (DateTime.TryParseExact((input as SfMaskedEdit)?.Value as string, "MM/dd/yyyy", new CultureInfo("en-US"), DateTimeStyles.None, out birthDate))
            {
                // Parsed dates fall at midnight, so the eighteenth birthday itself passes once
                // that day has begun.
                return birthDate < DateTime.Now.AddYears(-18);
            }
            return false;
        }
    }
}

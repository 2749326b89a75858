/*
 * Converts a bound value to capital letters for display, in one direction only.
 */
using System;
using Xamarin.Forms;

namespace ValsaNo.Converters
{
    /// <summary>
    /// Shows the bound text in capitals
    /// </summary>
    public class StringUppercaseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null stays null rather than becoming a string. Other values use their ToString,
            // uppercased with invariant rules so the result does not change with the device
            // language.
            return value?.ToString().ToUpperInvariant();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

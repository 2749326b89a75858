/*
 * Inverts a boolean for bindings in both directions.
 */
using System;
using Xamarin.Forms;

namespace ValsaNo.Converters
{
    /// <summary>
    /// Flips a boolean binding both ways
    /// </summary>
    public class InvertBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything that is not a bool, null included, counts as false and so converts to true.
            // ConvertBack applies the same rule.
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}

/*
 * Maps an integer grouping flag to styling for a Xamarin.Forms binding, choosing colour, margin or
 * font by the binding's target type. A flag of 1 picks the "Accent", zero-margin, "Antonio" look;
 * any other value picks "FgTrans", side margins and "RobotoCondensedLight". All values come from
 * the application's resource dictionary.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ValsaNo.Views.Support
{
    public class FAQGroupingConverter : IValueConverter
    {
        /// <summary>
        /// Converts the grouping flag to a colour, margin or font for the FAQ list
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Target types are matched by name only, and anything that is not Color or Thickness
            // falls through to the font branch.
            if (targetType.Name == "Color")
            {
                // The value is unboxed as int, so a null or non-int bound value throws here.
                if ((int)value == 1)
                    return (Color)Application.Current.Resources["Accent"];
                else
                    return (Color)Application.Current.Resources["FgTrans"];
            }
            else if (targetType.Name == "Thickness")
            {
                if ((int)value == 1)
                    return new Thickness(0);
                else
                {
                    // Example: with Spacing3x at 12, the margin is 12 left and right and 0 top and
                    // bottom.
                    var spacing = (double)Application.Current.Resources["Spacing3x"];
                    return new Thickness(spacing, 0, spacing, 0);
                }
            }
            else // font
            {
                if ((int)value == 1)
                    return Application.Current.Resources["Antonio"];
                else
                    return Application.Current.Resources["RobotoCondensedLight"];
            }
        }

        /// <summary>
        /// Only one-way bindings are supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}

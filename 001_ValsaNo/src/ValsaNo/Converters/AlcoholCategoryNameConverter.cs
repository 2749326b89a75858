using System;
using System.Linq;
using Xamarin.Forms;

namespace ValsaNo.Converters
{
    /// <summary>
    /// Unpack alcohol category description from an API field that contains multiple "types"
    /// </summary>
    public class AlcoholCategoryNameConverter : IValueConverter
    {
        /// <summary>
        /// Keeps only the text after the last comma; input without a comma comes back whole, and
        /// non-string input gives null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (value as string)?.Split(',').Last();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

using System;
using System.Linq;
using Xamarin.Forms;

namespace ValsaNo.Converters
{
    /// <summary>
    /// Unpack Food Ordering Service food category description from an API field that contains multiple "types"
    /// </summary>
    public class FoodCategoryNameConverter : IValueConverter
    {
        /// <summary>
        /// Returns the part after the last comma, e.g. "A,B" gives "B". Spaces after the comma are
        /// kept, and non-string values give null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // it's always the last thing in the split
            return (value as string)?.Split(',').Last();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

using System;
using Xamarin.Forms;

namespace ValsaNo.Converters
{
    /// <summary>
    /// True when an int is zero or more; a parameter of "True" inverts the answer
    /// </summary>
    public class PositiveIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool positive = value is int i && i >= 0;
            return bool.TryParse(parameter as string, out bool invert) && invert ? !positive : positive;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

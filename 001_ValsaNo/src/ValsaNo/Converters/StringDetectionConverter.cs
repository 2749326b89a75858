using System;
using Xamarin.Forms;

namespace ValsaNo.Converters
{
    /// <summary>
    /// True when the bound value holds something to show: a non-blank string, or any other non-null value
    /// </summary>
    public class StringDetectionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is string s ? !string.IsNullOrWhiteSpace(s) : value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

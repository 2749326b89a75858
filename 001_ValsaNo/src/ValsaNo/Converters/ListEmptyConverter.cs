using System;
using System.Collections;
using Xamarin.Forms;

namespace ValsaNo.Converters
{
    /// <summary>
    /// True when the bound list is missing or holds nothing (shows a list's empty text)
    /// </summary>
    public class ListEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !((value as IEnumerable)?.GetEnumerator().MoveNext() ?? false);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Reports whether a value's ToString text is empty. Null and "" give true, while 0 gives false
 * because its text is "0".
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BeldaRo.Converters
{
    public class StringIsNullOrEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

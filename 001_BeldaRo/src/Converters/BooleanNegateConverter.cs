/*
 * Inverts a bool in both directions. Anything that is not a true bool, including null, counts as
 * false and yields true.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BeldaRo.Converters
{
    public class BooleanNegateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Uses the same inversion as Convert, so a two-way binding round-trips.
            return !(value is bool b && b);
        }
    }
}

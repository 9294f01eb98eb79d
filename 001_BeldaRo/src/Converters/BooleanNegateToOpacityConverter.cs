/*
 * Turns a bool into an opacity; null or a non-bool gives 0.5.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BeldaRo.Converters
{
    /// <summary>
    /// True gives full opacity, false half.
    /// </summary>
    public class BooleanNegateToOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? 1.0 : 0.5;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Going back, any double of 1.0 or more is true, so 0.8 maps to false.
            return value is double opacity && opacity >= 1.0;
        }
    }
}

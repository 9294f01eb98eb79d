/*
 * Maps a bound bool to a Thickness. ConvertBack returns Binding.DoNothing, so a two-way binding
 * never writes a value back.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace BeldaRo.Converters
{
    /// <summary>
    /// True gives the thickness in the parameter ("left|top|right|bottom"), false none.
    /// </summary>
    public class BoolBlessingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool b && b) || parameter == null)
            {
                return new Thickness(0);
            }
            // The parameter needs four '|'-separated numbers using a decimal point, for example
            // "10|0|10|5", which gives left 10, top 0, right 10 and bottom 5.
            var sides = parameter.ToString().Split('|').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new Thickness(sides[0], sides[1], sides[2], sides[3]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

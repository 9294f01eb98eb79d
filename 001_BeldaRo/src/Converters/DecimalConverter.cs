using System;
using System.Globalization;
using Xamarin.Forms;

namespace BeldaRo.Converters
{
    /// <summary>
    /// Shows an amount as text and reads typed text back as a number; blank text is null.
    /// </summary>
    public class DecimalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? string.Empty : string.Format(culture, "{0}", value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            // A number still being typed ("12.") is left alone so the separator stays in the entry.
            if (text.EndsWith(culture.NumberFormat.NumberDecimalSeparator) || !decimal.TryParse(text, NumberStyles.Number, culture, out var number))
            {
                return Binding.DoNothing;
            }
            return System.Convert.ChangeType(number, Nullable.GetUnderlyingType(targetType) ?? targetType, culture);
        }
    }
}

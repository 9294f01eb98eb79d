using System;
using System.Globalization;
using BeldaRo.Localization;
using Xamarin.Forms;

namespace BeldaRo.Converters
{
    /// <summary>
    /// Looks the bound text up as an AppResources key; text that is no key is shown as it is.
    /// </summary>
    public class LanguageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var key = value as string;
            return string.IsNullOrEmpty(key) ? key : AppResources.ResourceManager.GetString(key, AppResources.Culture) ?? key;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

using BeldaRo.Localization;
using System;
using System.Text;
using Xamarin.Forms;

namespace BeldaRo.Helpers
{
    /// <summary>
    /// Localization wrapper to simplify accessing translated strings from Xaml
    /// </summary>
    public class Localization
    {
        public Localization()
        {
           
        }

        public static String Localize(String key)
        {
            // Returns null when the key has no entry. The lookup uses the current UI culture.
            var value = AppResources.ResourceManager.GetString(key);

            return value;
        }
    }
}

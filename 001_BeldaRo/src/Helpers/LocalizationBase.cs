/*
 * Internal class whose only code is an empty parameterless constructor.
 */
using BeldaRo.Localization;
using Xamarin.Forms;

namespace BeldaRo.Helpers
{
    internal class LocalizationBase
    {
        public LocalizationBase()
        {
        }
    }
}

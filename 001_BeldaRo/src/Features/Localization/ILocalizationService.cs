/*
 * Returns localized text by key through its indexer and exposes the current culture. SetCulture
 * takes a language string, and as an INotifyPropertyChanged the service can signal bindings when
 * values change.
 */
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using BeldaRo.Features.Localization;
using Xamarin.Forms;

namespace BeldaRo.Features.Localization
{
    public interface ILocalizationService : INotifyPropertyChanged

    {
        string this[string text] { get; }

        CultureInfo CurrentCulture { get; }

        void SetCulture(string language);

        void SetDefaultLanguage();
    }
}

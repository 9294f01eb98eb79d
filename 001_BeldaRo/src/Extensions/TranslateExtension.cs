/*
 * XAML markup extension that looks Text up in the embedded AppResources resources for the culture
 * the Multilingual plugin reports, and falls back to showing the key itself.
 */
using System;
using System.Reflection;
using System.Resources;
using BeldaRo.Enums;
using Plugin.Multilingual;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Extensions
{
    /// <summary>
    /// Lets XAML give the key positionally without writing Text=.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public const string en_US = "en-US";
        public const string es_MX = "es-MX";

        const string ResourceId = "BeldaRo.Localization.AppResources";

        private static readonly Lazy<ResourceManager> resmgr = new Lazy<ResourceManager>(
            () => new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));

        public string Text { get; set; }
        public LetterCase LetterCase { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A missing key yields an empty string.
            if (Text == null)
                return "";

            var ci = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;

            string translation = resmgr.Value.GetString(Text, ci);

            if (translation == null)
            {
                translation = Text; // returns the key, which GETS DISPLAYED TO THE USER
            }
            return translation;
        }

        /// <summary>
        /// The same lookup for code, but it returns null instead of the key when no resource
        /// exists.
        /// </summary>
        public static string GetString(string name)
        {

            var ci = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;

            return resmgr.Value.GetString(name, ci);
        }
    }
}

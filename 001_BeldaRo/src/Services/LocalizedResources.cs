/*
 * The culture is fixed at construction, and the ResourceManager locates its data through the given
 * type. A key missing from that culture and its fallbacks makes the indexer return null.
 */
using System;
using System.Globalization;
using System.Resources;

namespace BeldaRo.Services
{
    /// <summary>
    /// The app's strings in one culture, by key.
    /// </summary>
    public class LocalizedResources
    {
        readonly ResourceManager resourceManager;
        readonly CultureInfo culture;

        public LocalizedResources(Type resourceType, CultureInfo culture)
        {
            resourceManager = new ResourceManager(resourceType);
            this.culture = culture;
        }

        public string this[string key] => resourceManager.GetString(key, culture);
    }
}

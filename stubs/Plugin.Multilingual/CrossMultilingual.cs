// Stand-in for Plugin.Multilingual: the current culture is the culture and UI culture of the process.
using System.Globalization;

namespace Plugin.Multilingual
{
    /// <summary>
    /// Entry point of the plugin.
    /// </summary>
    public static class CrossMultilingual
    {
        public static IMultilingual Current { get; } = new Multilingual();
    }

    public interface IMultilingual
    {
        CultureInfo CurrentCultureInfo { get; set; }
    }

    internal class Multilingual : IMultilingual
    {
        /// <summary>
        /// Reads CultureInfo.CurrentUICulture; sets the UI and the formatting culture of the thread and of new threads.
        /// </summary>
        public CultureInfo CurrentCultureInfo
        {
            get => CultureInfo.CurrentUICulture;
            set
            {
                CultureInfo.CurrentUICulture = value;
                CultureInfo.DefaultThreadCurrentUICulture = value;
                CultureInfo.CurrentCulture = value;
                CultureInfo.DefaultThreadCurrentCulture = value;
            }
        }
    }
}

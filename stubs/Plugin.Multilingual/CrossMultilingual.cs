// Stand-in for Plugin.Multilingual: the current culture is the UI culture of the process.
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
        /// Reads and sets CultureInfo.CurrentUICulture and DefaultThreadCurrentUICulture.
        /// </summary>
        public CultureInfo CurrentCultureInfo
        {
            get => CultureInfo.CurrentUICulture;
            set
            {
                CultureInfo.CurrentUICulture = value;
                CultureInfo.DefaultThreadCurrentUICulture = value;
            }
        }
    }
}

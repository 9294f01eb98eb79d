// Stand-in for the missing app-settings singleton used by the onboarding pages.
using Xamarin.Essentials;

namespace BeldaRo
{
    /// <summary>
    /// Settings kept in Preferences.
    /// </summary>
    public class SettingsService
    {
        public static SettingsService Instance { get; } = new SettingsService();

        /// <summary>
        /// Records that the first-launch tour has been seen.
        /// </summary>
        public void MarkFirstTimeDone()
        {
            Preferences.Set("IsFirstLaunchEver", false);
        }
    }
}

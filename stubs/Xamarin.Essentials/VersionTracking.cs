// Stand-in for Xamarin.Essentials VersionTracking: the versions seen are kept in Preferences.
using System.Linq;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        private const string VersionsKey = "VersionTracking.Versions";
        private static bool tracked;
        private static bool firstLaunchEver;

        public static string CurrentVersion => "1.0.0";

        public static string CurrentBuild => "1";

        /// <summary>
        /// True when no version had been recorded before this run's Track.
        /// </summary>
        public static bool IsFirstLaunchEver
        {
            get
            {
                Track();
                return firstLaunchEver;
            }
        }

        /// <summary>
        /// Records the current version once per run.
        /// </summary>
        public static void Track()
        {
            if (tracked)
            {
                return;
            }
            tracked = true;
            string versions = Preferences.Get(VersionsKey, string.Empty);
            firstLaunchEver = versions.Length == 0;
            if (!versions.Split('|').Contains(CurrentVersion))
            {
                Preferences.Set(VersionsKey, firstLaunchEver ? CurrentVersion : versions + "|" + CurrentVersion);
            }
        }
    }
}

// Stand-in for Xamarin.Essentials Permissions: every permission is granted; location is disabled while the phone's location is off (BELDARO_LOCATION unset).
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>()
        {
            bool location = typeof(TPermission) == typeof(LocationWhenInUse) || typeof(TPermission) == typeof(LocationAlways);
            bool off = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("BELDARO_LOCATION"));
            return Task.FromResult(location && off ? PermissionStatus.Disabled : PermissionStatus.Granted);
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>()
        {
            // Always Granted at once with no prompt, while Essentials asks the user.
            return Task.FromResult(PermissionStatus.Granted);
        }

        public class Camera
        {
        }

        public class Media
        {
        }

        public class LocationWhenInUse
        {
        }

        public class LocationAlways
        {
        }
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted,
        Restricted
    }
}

// Stand-in for Xamarin.Essentials Permissions: every permission is granted.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>()
        {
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

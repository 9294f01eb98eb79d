/*
 * Reads the app-tracking permission status, and requests it, delivering the result through a
 * callback.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BeldaRo.Abstractions
{
    public interface IAppTrackingTransparencyPermission
    {
        Task<PermissionStatus> CheckStatusAsync();

        void RequestAsync(Action<PermissionStatus> completion);
    }
}

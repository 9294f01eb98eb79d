/*
 * Platform-neutral access to push-notification device data: a settable token, a support flag, a
 * device id and an installation built from optional tags.
 */
using BeldaRo.Models;

namespace BeldaRo.Abstractions
{
    public interface IDeviceInstallationService
    {
        string Token { get; set; }

        bool NotificationsSupported { get; }

        string GetDeviceId();

        DeviceInstallation GetDeviceInstallation(params string[] tags);
    }
}

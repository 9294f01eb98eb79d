// Stand-in for Plugin.DeviceInfo: answers as an Android phone with an id fixed for this machine and user.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Plugin.DeviceInfo
{
    /// <summary>
    /// Entry point of the plugin.
    /// </summary>
    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new DeviceInfoImpl();
    }

    public interface IDeviceInfo
    {
        string Id { get; }

        string Version { get; }

        string Manufacturer { get; }
    }

    internal class DeviceInfoImpl : IDeviceInfo
    {
        /// <summary>
        /// 16 hex digits, like an Android id, derived from the machine and user names.
        /// </summary>
        public string Id { get; } = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName)), 0, 8).ToLowerInvariant();

        public string Version => "13";

        public string Manufacturer => "Google";
    }
}

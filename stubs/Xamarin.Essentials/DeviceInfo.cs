// Stand-in for Xamarin.Essentials DeviceInfo and AppInfo: answers as an Android phone.
using System;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        /// <summary>
        /// Every value is fixed here, while Essentials reads the real device; ShowSettingsUI below
        /// only prints a line instead of opening the settings.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;

        public static string Model => "Pixel 7";

        public static DeviceType DeviceType => DeviceType.Physical;

        public static string VersionString => "13";
    }

    /// <summary>
    /// A platform name, compared by value.
    /// </summary>
    public readonly record struct DevicePlatform(string Name)
    {
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public override string ToString() => Name;
    }

    public enum DeviceType
    {
        Unknown,
        Physical,
        Virtual
    }

    public static class AppInfo
    {
        public static string PackageName => "com.beldaro.app";

        public static void ShowSettingsUI()
        {
            Console.WriteLine("[opens] app settings of " + PackageName);
        }
    }
}

/*
 * Platform hook that opens app settings and reports authorization states as booleans.
 */
namespace BeldaRo.DependencyServices
{
    public interface IOpenAppSettingsHelper
    {
        void OpenAppSettings();
        bool IOSGetCameraAthorizationStatus();
        bool IsAthorized();
    }
}

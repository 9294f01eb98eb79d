/*
 * Platform hook to check whether GPS is on and to open settings screens.
 */
namespace BeldaRo.DependencyServices
{
    public interface IGpsDependencyService
    {
        void OpenSettings();
        bool IsGpsEnable();
        void OpenApplicationSetting();
    }
}

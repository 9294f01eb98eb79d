/*
 * Sets the status bar's font color and whether its background is black.
 */
namespace BeldaRo.Platform
{
    public interface IDeviceStatusBarService
    {
        void SetColorFontStatusBar(StatusBarColor targetStatusBarColor);

        void SetBGStatusBar(bool isBlack);
    }
}

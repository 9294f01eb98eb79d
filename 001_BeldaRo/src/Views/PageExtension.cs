using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace BeldaRo.Views
{
    public static class PageExtension
    {
        /// <summary>
        /// The page's margins from the device, as the pages set them: on iOS with a safe area the
        /// footer's padding at the bottom, none elsewhere.
        /// </summary>
        public static void SetMargins(this ContentPage page)
        {
            page.Padding = new Thickness(0, 0, 0, page.On<iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0);
        }
    }
}

// Stand-in for Xamarin.CommunityToolkit's NavigationExtensions: shows a Popup (see Popup.cs).
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Extensions
{
    /// <summary>
    /// Shows popups over the current page, whichever INavigation is passed.
    /// </summary>
    public static class NavigationExtensions
    {
        public static void ShowPopup(this INavigation navigation, Popup popup)
        {
            popup.Show();
        }

        /// <summary>
        /// Completes with the value passed to Dismiss, or null on light dismiss.
        /// </summary>
        public static Task<object> ShowPopupAsync(this INavigation navigation, Popup popup)
        {
            return popup.Show();
        }
    }
}

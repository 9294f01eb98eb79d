// Stand-in for Rg.Plugins.Popup's PopupNavigation: popup pages are pushed on the host's modal stack.
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    /// <summary>
    /// Shows and closes PopupPages as modal pages of the application.
    /// </summary>
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        /// <summary>
        /// The host's modal stack: a popup is shown by the platform, not by the Shell's navigation.
        /// </summary>
        static INavigation Navigation => Application.Current.NavigationProxy;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            return Navigation.PushModalAsync(page, false);
        }

        /// <summary>
        /// Closes the top popup page.
        /// </summary>
        public async Task PopAsync(bool animate = true)
        {
            if (Navigation.ModalStack.LastOrDefault() is PopupPage)
            {
                await Navigation.PopModalAsync(false);
            }
        }

        /// <summary>
        /// Closes the popup pages on top of the modal stack.
        /// </summary>
        public async Task PopAllAsync(bool animate = true)
        {
            var popups = Navigation.ModalStack.Reverse().TakeWhile(page => page is PopupPage).ToList();
            foreach (var popup in popups)
            {
                await Navigation.PopModalAsync(false);
            }
        }
    }
}

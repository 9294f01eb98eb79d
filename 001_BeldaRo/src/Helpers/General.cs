// Stand-in for the missing help actions of HelpPopUp (support e-mail, chat, FAQ); in the root namespace, which its caller sees.
using System.Threading.Tasks;
using BeldaRo.Views.PopUps;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaRo
{
    public static class AppUtilities
    {
        public const string WebMailTo = "mailto:";
    }

    /// <summary>
    /// Customer-service actions offered from the help popup.
    /// </summary>
    public static class General
    {
        public const string TelbedorEmail = Constants.IM_Email_Support;

        /// <summary>
        /// Opens the chat popup over the current page.
        /// </summary>
        public static Task UseChat(bool animated)
        {
            Application.Current.MainPage.Navigation.ShowPopup(new ChatPopUp());
            return Task.CompletedTask;
        }

        /// <summary>
        /// Opens the FAQ in the browser, in English only for en-US.
        /// </summary>
        public static Task UseFAQ(bool animated)
        {
            var url = Preferences.Get("Language", "en-MX") == "en-US" ? Constants.IM_URI_Faq_ENG : Constants.IM_URI_Faq_ESP;
            return Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
        }
    }
}

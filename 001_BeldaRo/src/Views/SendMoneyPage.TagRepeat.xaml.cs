using BeldaRo.Views.Interface;
using Xamarin.Forms;

namespace BeldaRo.Views
{
    /// <summary>
    /// página send money xaml
    /// </summary>
    public partial class SendMoneyPage : ContentPage, IBackPage
    {
        /// <summary>
        /// Fixed tag that identifies this screen; keep it stable for lookups.
        /// </summary>
        public static string TAG = "SendMoneyPage";
    }
}

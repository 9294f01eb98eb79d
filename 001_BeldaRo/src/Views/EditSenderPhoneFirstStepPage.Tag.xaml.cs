/*
 * Gives the page a static TAG holding its class name.
 */
using BeldaRo.Views.Interface;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    public partial class EditSenderPhoneFirstStepPage : ContentPage, IBackPage
    {
        /// <summary>
        /// nameof yields the bare class name, without the namespace.
        /// </summary>
        public static string TAG = nameof(EditSenderPhoneFirstStepPage);
    }
}

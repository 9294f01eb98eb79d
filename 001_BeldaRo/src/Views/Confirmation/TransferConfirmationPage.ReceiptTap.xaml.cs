using BeldaRo.ViewModels.Confirmation;
using Xamanimation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BeldaRo.Views.Confirmation
{
    public partial class TransferConfirmationPage : ContentPage
    {
        public TransferConfirmationPage()
        {
            InitializeComponent();
        }

        private async void ViewReceipt_Tapped(System.Object sender, Xamarin.CommunityToolkit.UI.Views.TappedEventArgs e)
        {
            // Assumes BindingContext is a TransferConfirmationViewModel; any other type makes
            // this cast throw. SystemPreferred uses the in-app system browser when the platform
            // offers one.
            await Browser.OpenAsync(((TransferConfirmationViewModel)BindingContext).Receipt, BrowserLaunchMode.SystemPreferred);
        }
    }
}

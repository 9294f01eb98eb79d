using BeldaRo.Localization;
using BeldaRo.ViewModels.Confirmation;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;


namespace BeldaRo.Views.Confirmation
{
    /// <summary>
    /// Page that shows the result of tranfer.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferConfirmationPage : ContentPage
    {
        /// <summary>
        /// Constructor that obtains the message if the transfer was sucessful or not.
        /// </summary>
        /// <param name="isCancelable">  If the view can be cancelled. </param>
        /// <param name="msgToShow">  The message to show. </param>
        /// <param name="pinNumber">  The pin number of the transfer. </param>
        /// <param name="deliveryDate">  TDhe estimated delivery date of the transfer. </param>
        public TransferConfirmationPage(bool isCancelable = false, string msgToShow = "", string pinNumber = "", string deliveryDate = "")
        {
            // The binding context is created by the XAML, so it exists only after this call; the
            // casts below assume it is a TransferConfirmationViewModel.
            InitializeComponent();

            (BindingContext as TransferConfirmationViewModel).Navigation = Navigation;
            (BindingContext as TransferConfirmationViewModel).IsCancelable = isCancelable;
            (BindingContext as TransferConfirmationViewModel).MsgToShow = msgToShow;
            (BindingContext as TransferConfirmationViewModel).PinNumber = pinNumber;
            (BindingContext as TransferConfirmationViewModel).DeliveryDate = deliveryDate;

            AttachEventhandlers();
        }

        /// <summary>
        /// This method attaches the eventhandlers for the current view.
        /// </summary>
        private void AttachEventhandlers()
        {
            // Control the events of the page.
            this.Appearing += (sender, e) =>
            {
                // Subscribing on each appearance pairs with the unsubscribe on disappearing, so
                // language changes reach only a visible page and subscriptions do not pile up.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) => UpdateControls());
                if (BindingContext is TransferConfirmationViewModel viewModel)
                {
                    // The header reads the page's safe-area flag before it is switched off below,
                    // so it keeps the value the page started with.
                    header.UseSafeArea = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UsingSafeArea(this.On<Xamarin.Forms.PlatformConfiguration.iOS>());
                    // Only when no bottom padding is set on iOS: the page padding is cleared and
                    // the button row gets 35 units at the bottom instead.
                    if (this.Padding.Bottom == default && Device.RuntimePlatform == Device.iOS)
                    {
                        this.Padding = new Thickness(0, 0, 0, 0);
                        this.WrappBtns.Padding = new Thickness(0, 0, 0, 35);
                    }
                    // Safe area is turned off for the page itself after the header has copied the
                    // setting, so the header applies it rather than the page.
                    Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
                    UpdateControls();
                    viewModel.OnAppearing();
                }
            };

            this.Disappearing += (sender, e) =>
            {
                MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
                if (BindingContext is TransferConfirmationViewModel viewModel)
                {
                    viewModel.OnDisappearing();
                }
            };
        }

        /// <summary>  Updates the strings of the current view. </summary>
        /// <param name="s">  The optional string.  </param>
        private void UpdateControls(object s = null)
        {
            // The header title is always left empty, whatever the language.
            this.header.Title = "";
            this.L1.Text = AppResources.TransferConfirmation_ExpectedDeliveryLabel;
            this.L3.Text = AppResources.OnHold_TrackingNumber;
            this.ViewTransferDetailsBtn.Text = AppResources.OnHold_TransferDetails;
            this.NotifyRecipientBtn.SetBinding(Button.TextProperty, new Binding("ConvertedSqlData.RecipientInfo.FullName", stringFormat: AppResources.Transfer_Notify_Receipt));
            this.ViewReceiptBtn.Text = AppResources.Transfer_View_Receipt;
        }
    }
}

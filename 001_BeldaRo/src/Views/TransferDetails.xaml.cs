/*
 * Shows the details of one transfer, using a TransferDetailsViewModel as the binding context. The
 * constructor hands the page's navigation to the view model and registers an Appearing handler. On
 * each appearance, that handler subscribes to language-change messages, adjusts iOS safe-area
 * padding, passes the transfer to the view model, fills every label from localized resources and
 * sets the analysing flag. OnDisappearing removes the subscription. The two IBackPage methods
 * route back navigation to the view model's BackCommand.
 */
using System;
using System.Collections.Generic;
using BeldaRo.Localization;
using BeldaRo.Views.Interface;
using BeldaRo.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferDetails : ContentPage, IBackPage
    {
        /// <summary>
        /// The cast relies on BindingContext already being a TransferDetailsViewModel once
        /// InitializeComponent returns; otherwise it throws InvalidCastException.
        /// </summary>
        public TransferDetails(TransferViewModel transfer)
        {
            InitializeComponent();
            ((TransferDetailsViewModel)BindingContext).Navigation = Navigation;
            AttachEventhandlers(transfer);
        }
        /// <summary>
        /// Reapplies every label from AppResources so a language change shows without rebuilding
        /// the page, then has the view model reload its details.
        /// </summary>
        private void UpdateControls(object s = null)
        {
            header.Title = AppResources.Transfer_DetailsTitle;
            transferTrack.Text = AppResources.Transfer_Tracking_Number;
            transferDate.Text = AppResources.Transfer_Date;
            transferFrom.Text = AppResources.Transfer_From;
            transferTo.Text = AppResources.Transfer_To;
            transferAmount.Text = AppResources.Transfer_Amount;
            transferFees.Text = AppResources.Transfer_Fees;
            transferTaxes.Text = AppResources.Transfer_Taxes;
            transferTotalDue.Text = AppResources.Transfer_Total_Due;
            TransferTotalToRecipient.Text = AppResources.Transfer_Total_To_Recipient;
            transferRecipientInfo.Text = AppResources.Transfer_Recipient_Info;
            transferRecipientName.Text = AppResources.Transfer_Recipient_Name;
            transferRecipientPhone.Text = AppResources.Transfer_Recipient_Phone;
            transferRecipientAddress.Text = AppResources.Transfer_Recipient_Address;
            transferBankLabel.Text = AppResources.Transfer_Bank_Label;
            transferCashOption.Text = AppResources.Transfer_CashOption;
            transferAnyBranch.Text = AppResources.Transfer_Any_Branch;
            transferPaymentDetails.Text = AppResources.Transfer_Payment_Details;
            ViewReceiptBtn.Text = AppResources.Transfer_View_Receipt;
            // string.Format turns a null argument into an empty string, so a missing
            // CurrentTransfer leaves the name slot blank.
            NextBtn.Text = string.Format(AppResources.Transfer_Notify_Receipt, ((TransferDetailsViewModel)BindingContext).CurrentTransfer?.RecipientName);
            CallUsBtn.Text = AppResources.Transfer_Call_Us;
            ((TransferDetailsViewModel)BindingContext).LoadDetails();
        }

        private void AttachEventhandlers(TransferViewModel transfer)
        {
            Appearing += (sender, e) =>
            {
                // The subscription is made on every appearance and removed in OnDisappearing, so
                // at most one is active while the page is shown.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
                {
                    UpdateControls();
                });

                var vm = BindingContext as TransferDetailsViewModel;
                if (vm != null)
                {

                    header.UseSafeArea = On<Xamarin.Forms.PlatformConfiguration.iOS>().UsingSafeArea();

                    // The Padding.Bottom check keeps repeated appearances from adding the footer
                    // padding more than once.
                    if (Padding.Bottom == 0 && Device.RuntimePlatform == "iOS")
                    {
                        Padding = new Thickness(0, 0, 0, On<Xamarin.Forms.PlatformConfiguration.iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0);
                    }

                    // Safe area is turned off only after its value has been copied to the header
                    // and the padding.
                    On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(false);

                    // The transfer is passed in before UpdateControls runs, because UpdateControls
                    // reads CurrentTransfer for the button text.
                    vm.OnAppearing(transfer);
                    UpdateControls();

                    var tr = (TransferDetailsViewModel)BindingContext;
                    // The status match ignores case. For example, "Analysing" with any StatusId
                    // gives true, "Voided" with StatusId 10 gives false, and "Anulado" with
                    // StatusId 3 gives true.
                    if (transfer.StatusName.ToLower().Contains("analysing") || ((transfer.StatusName.ToLower().Contains("void") || transfer.StatusName.ToLower().Contains("anulado")) && transfer.StatusId != 10))
                        tr.IsAnalysingStatus = true;
                    else
                        tr.IsAnalysingStatus = false;
                }
            };
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Uses the same subscriber string and message as Subscribe, so the subscription made
            // on appearing is found and removed.
            MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
        }

        /// <summary>
        /// Returns a new dictionary on each call, with both defaultGoBack and exceptionGoBack set
        /// to false.
        /// </summary>
        public Dictionary<string, bool> isDefaultGoBack()
        {
            return new Dictionary<string, bool>{
                {
                    "defaultGoBack",false
                },
                {
                    "exceptionGoBack",false
                }
            };
        }

        /// <summary>
        /// Executes the view model's BackCommand with a null parameter.
        /// </summary>
        public void executeGoBack()
        {
            ((TransferDetailsViewModel)BindingContext).BackCommand.Execute(null);
        }
    }
}

namespace BeldaRo.Views.PopUps
{
    using System;
    using BeldaRo.Localization;
    using BeldaRo.ViewModels;
    using Microsoft.AppCenter.Crashes;
    using Xamarin.CommunityToolkit.UI.Views;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// AmountPopup class.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AmountPopup : Popup
    {
        /// <summary>
        /// Build a new instance of AmountPopup class.
        /// </summary>
        /// <param name="originAmount">The origin amount.</param>
        /// <param name="destinationAmount">The destination amount.</param>
        /// <param name="destinyFlag">The destiny flag.</param>
        /// <param name="destCurrency">The destination currency.</param>
        /// <param name="availableAmount">The available amount.</param>
        public AmountPopup(double? originAmount, double? destinationAmount, string destinyFlag, string destCurrency, double availableAmount)
        {
            this.InitializeComponent();
            double width = Application.Current.MainPage.Width;
            // The popup is kept 20 units clear of each screen edge: on a 400-wide page it is 360
            // by 245. MainPage must already be laid out, or Width is still -1.
            this.Size = new Size(width - 40, 245);
            (this.BindingContext as AmountsViewModel).OriginAmount = originAmount;
            (this.BindingContext as AmountsViewModel).DestinationAmount = destinationAmount;
            (this.BindingContext as AmountsViewModel).DestinyFlag = destinyFlag;
            (this.BindingContext as AmountsViewModel).DestCurrency = destCurrency;
            (this.BindingContext as AmountsViewModel).AvailableAmount = availableAmount;
            try
            {
                // This handler refreshes the localized button and limit texts when a
                // "ChangeLanguage" message is sent from any page. This class never unsubscribes
                // it.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (string s) =>
                {
                    this.UpdateControls();
                });

                // Only "DismissPopup" messages sent by this popup's own view model are handled, so
                // other open AmountPopup instances are not closed by it.
                MessagingCenter.Subscribe<AmountsViewModel>(this.BindingContext as AmountsViewModel, "DismissPopup", (AmountsViewModel s) =>
                {
                    this.DismissPopup(s);
                });
                // This call fills in the texts right away, because no language message is sent
                // when the popup opens.
                this.UpdateControls();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Dismiss the mode popup.
        /// </summary>
        /// <param name="s">AmountsViewModel instance.</param>
        private void DismissPopup(AmountsViewModel s = null)
        {
            // Saves return the view model when either amount is above zero; both null or zero
            // close the popup with null, the same result as the close icon.
            if ((s.OriginAmount != null && s.OriginAmount > 0) || (s.DestinationAmount != null && s.DestinationAmount > 0))
            {
                this.Dismiss(s);
            }
            else
            {
                this.Dismiss(null);
            }
        }

        /// <summary>
        /// Update Controls method.
        /// </summary>
        /// <param name="s">The taget.</param>
        private void UpdateControls(object s = null)
        {
            this.ModifyBtn.Text = AppResources.Save;
            this.ls1.Text = AppResources.Amount_Limit;
            // The limit is always shown in USD with two decimals: an AvailableAmount of 1500
            // becomes "$1500.00USD".
            if (this.BindingContext as AmountsViewModel != null)
            {
                (this.BindingContext as AmountsViewModel).DestAmountAvailable =
                        "$" + (this.BindingContext as AmountsViewModel).AvailableAmount.ToString("F2") + "USD";
            }
        }

        /// <summary>
        /// TapGestureRecognizer_Tapped method.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event argument.</param>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Closing through the icon always returns null, whatever amounts were typed.
            this.Dismiss(null);
        }

        /// <summary>
        /// OriginAmount_Focused method.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event argument.</param>
        private void OriginAmount_Focused(object sender, FocusEventArgs e)
        {
            (this.BindingContext as AmountsViewModel).OriginAmount = null;
        }

        /// <summary>
        /// DestinationAmount_Focused method.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event argument.</param>
        private void DestinationAmount_Focused(object sender, FocusEventArgs e)
        {
            (this.BindingContext as AmountsViewModel).DestinationAmount = null;
        }

        /// <summary>
        /// OriginAmount_Unfocused method.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event argument.</param>
        private void OriginAmount_Unfocused(object sender, FocusEventArgs e)
        {
            this.DirectionImg.Source = "ic_arrow";
            if (double.TryParse(this.OriginAmount.Text, out double originValue))
            {
                (this.BindingContext as AmountsViewModel).GetFees_Rates(originValue, null);
            }
            else
            {
                (this.BindingContext as AmountsViewModel).OriginAmount = 0;
            }
        }

        /// <summary>
        /// DestinationAmount_Unfocused method.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event argument.</param>
        private void DestinationAmount_Unfocused(object sender, FocusEventArgs e)
        {
            // The arrow points left to show the converted amount is being worked out from the
            // destination amount.
            this.DirectionImg.Source = "ic_arrow_left";
            if (double.TryParse(this.DestinationAmount.Text, out double destinationValue))
            {
                (this.BindingContext as AmountsViewModel).GetFees_Rates(null, destinationValue);
            }
            else
            {
                (this.BindingContext as AmountsViewModel).DestinationAmount = 0;
            }
        }
    }
}

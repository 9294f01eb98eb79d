/*
 * A confirmation popup sized from the main page that closes with an amounts view model only when
 * an amount is positive, otherwise with null.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaRo.ViewModels;
using BeldaRo.Extensions;
using Xamarin.CommunityToolkit.UI.Views;

namespace BeldaRo.Views.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmAmountPopup : Popup
    {
        #region Constructor
        public ConfirmAmountPopup()
        {
            InitializeComponent();

            var width = Application.Current.MainPage.Width;
            var height = Application.Current.MainPage.Height;

            // Leaves 40 units of margin: a 400-wide page gives a 360 by 395 popup.
            this.Size = new Size(width - 40, 395);
            this.boxView.WidthRequest = width - 40;
        }

        void DismissPopup(AmountsViewModel s = null)
        {
            // Null, zero or negative amounts both fall through to a null result.
            if(s != null && (s.OriginAmount != null && s.OriginAmount > 0 || s.DestinationAmount != null && s.DestinationAmount > 0))
            {
                Dismiss(s);
                return;
            }
            Dismiss(null);
        }
        #endregion

        /// <summary>
        /// A tap always dismisses with null.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Dismiss(null);
        }
    }
}

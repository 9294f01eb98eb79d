using Xamarin.Forms;

namespace BeldaRo.ViewModels
{
    /// <summary>
    /// One transfer style tile on Send money: the fields of DeliveryMethodsOutput.StyleOptionList
    /// plus what the tile shows (colour, opacity, bank or card icon).
    /// </summary>
    public class StyleOptionViewModel : BaseViewModel
    {
        private bool isDefault;
        private Color textColor;
        private double opacity = 1;

        public long StyleId { get; set; }
        public string StyleName { get; set; }
        public string PaymentMethodTxt { get; set; }
        public string DeliveryTxt { get; set; }
        public bool IsAvailable { get; set; }
        public string BankImg { get; set; }
        public string CardImg { get; set; }
        public bool ShowBankImg { get; set; }
        public bool ShowCardImg { get; set; }

        /// <summary>
        /// The selected tile; notifies so the radio buttons follow a new selection.
        /// </summary>
        public bool IsDefault
        {
            get => isDefault;
            set => SetProperty(ref isDefault, value);
        }

        public Color TextColor
        {
            get => textColor;
            set => SetProperty(ref textColor, value);
        }

        public double Opacity
        {
            get => opacity;
            set => SetProperty(ref opacity, value);
        }
    }
}

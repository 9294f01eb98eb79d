using CreditCardValidator;
using BeldaRo.Controls;
using BeldaRo.CustomForms;
using BeldaRo.Utils;
using BeldaRo.ViewModels;
using BeldaRo.Views.Interface;
using Plugin.Multilingual;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    public partial class EditRecipientPhoneAddressPage : ContentPage, IBackPage
    {
        /// <summary>
        /// Holds the class name through nameof, so the tag follows a rename of the page.
        /// </summary>
        public static string TAG = nameof(EditRecipientPhoneAddressPage);

        public EditRecipientPhoneAddressPage()
        {
            // Builds the controls declared in XAML; named elements stay null until this call
            // returns.
            InitializeComponent();
        }
    }
}

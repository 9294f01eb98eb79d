/*
 * Supplies the page's parameterless constructor, which only loads its XAML-declared layout.
 */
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
        public EditRecipientPhoneAddressPage()
        {
            // InitializeComponent creates the XAML-named controls, so they stay null until this
            // call runs.
            InitializeComponent();
        }
    }
}

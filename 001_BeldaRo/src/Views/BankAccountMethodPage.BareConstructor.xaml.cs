/*
 * Partial page class whose parameterless constructor builds only the XAML-defined layout and does
 * no other setup.
 */
using BeldaRo.Languages;
using BeldaRo.Services;
using BeldaRo.ViewModels;
using Plugin.Multilingual;
using CreditCardValidator;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static BeldaRo.Constants;
using BeldaRo.Useful;
using BeldaRo.Views.Interface;

namespace BeldaRo.Views
{
    public partial class BankAccountMethodPage : ContentPage, IBackPage
    {
        public BankAccountMethodPage()
        {
            // InitializeComponent loads the XAML-declared controls; named elements stay null until
            // it runs.
            InitializeComponent();
        }
    }
}

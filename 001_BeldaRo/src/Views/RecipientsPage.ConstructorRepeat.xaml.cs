/*
 * Sets up the recipients page by loading its XAML, binding a fresh RecipientsViewModel, then
 * applying margins.
 */
using BeldaRo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    public partial class RecipientsPage : ContentPage, BeldaRo.Views.Interface.IBackPage
    {
        public RecipientsPage()
        {
            InitializeComponent();
            // Each page instance gets its own view model.
            this.BindingContext = new RecipientsViewModel();
            this.SetMargins();
        }
    }
}

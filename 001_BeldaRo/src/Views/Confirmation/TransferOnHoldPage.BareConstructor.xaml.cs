/*
 * Loads the on-hold transfer page layout and binds it to a newly created view model.
 */
using BeldaRo.ViewModels.Confirmation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views.Confirmation
{
    public partial class TransferOnHoldPage : ContentPage
    {
        public TransferOnHoldPage()
        {
            InitializeComponent();
            // Each page instance gets its own view model, so pages share no binding state.
            BindingContext = new TransferOnHoldViewModel();
        }
    }
}

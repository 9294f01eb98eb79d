/*
 * Shows validation errors in a popup: the constructor sets its width to the main page width less
 * 40 and its height by error count, then hands the list to the bound view model; the tap handler
 * dismisses it.
 */
using System.Collections.Generic;
using BeldaRo.Utils;
using BeldaRo.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorsPopup : Popup
    {
        public static string TAG = "ErrorsPopup";
        readonly RowDefinition _errorRowDefinition;
        public ErrorsPopup(List<Errors> errors)
        {


            InitializeComponent();
            UpdateControls();
            // Row 1 holds the error list; its height is tuned below together with the popup
            // height.
            _errorRowDefinition = GridPpal.RowDefinitions[1];
            var w = Application.Current.MainPage.Width;
            double h = 0;
            if(errors.Count == 1)
            {
                h = 250;
                _errorRowDefinition.Height = new GridLength(90);
            }
            else if (errors.Count == 2)
            {
                h = 300;
                _errorRowDefinition.Height = new GridLength(135);
            }
            else
            {
                // Three or more errors, or none, get the tallest layout.
                h = 450;
                _errorRowDefinition.Height = new GridLength(280);
            }
            Size = new Size(w - 40, h);
            (BindingContext as ErrorsViewModel).OnAppearing(errors);
        }

        void UpdateControls(object s = null)
        {
            LV0.Text = Localization.AppResources.WarningTitle_Validation;
        }

        void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            // Closes the popup with true as its result.
            Dismiss(true);
        }
    }
}

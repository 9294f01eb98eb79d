/*
 * Binds the page to a new MoreViewModel and turns the shell bar white with the "Blue" resource as
 * foreground; when the page disappears, it sets a translucent blue bar background and a blue
 * foreground.
 */
using Acr.UserDialogs;
using BeldaRo.Controls;
using BeldaRo.CustomForms;
using BeldaRo.Helpers;
using BeldaRo.ViewModels;
using Xamanimation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    public partial class MorePage : ContentPage
    {

        #region
        private MoreViewModel _viewModel;
        #endregion

        #region General
        public MorePage()
        {
            InitializeComponent();
            _viewModel = new MoreViewModel();
            BindingContext = _viewModel;

            #region
            // These colors are set only in the constructor, not on each appearance.
            Shell.SetBackgroundColor(AppShell.Current, Color.White);
            Shell.SetForegroundColor(AppShell.Current, (Color)Application.Current.Resources["Blue"]);
            #endregion

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // The components are fractions of 255, so 104 / 255.0 is about 0.41; alpha 0.1 leaves
            // the bar mostly transparent.
            Shell.SetBackgroundColor(AppShell.Current, Color.FromRgba(0, 104 / 255.0, 183 / 255.0, 0.1));
            Shell.SetForegroundColor(AppShell.Current, Color.FromRgba(0, 104, 183, 1));
        }
        #endregion

        #region Navigation

        #endregion

        #region Methods

        #endregion
    }
}

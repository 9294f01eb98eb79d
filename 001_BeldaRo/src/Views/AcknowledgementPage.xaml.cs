/*
 * Shows the acknowledgements page and passes the page's Navigation to its
 * AcknowledgementViewModel. While the page is visible, a "ChangeLanguage" message from
 * "FromAllPages" refreshes the title and the licence list, and that subscription is removed when
 * the page disappears. For back handling, the page reports both go-back flags as false and hands
 * the back action to the view model's BackCommand.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using BeldaRo.Localization;
using BeldaRo.ViewModels;
using BeldaRo.Views.Interface;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AcknowledgementPage : ContentPage, IBackPage
    {
        #region Constructor
        public AcknowledgementPage()
        {
            // The binding context is read only after this call; if it is not an
            // AcknowledgementViewModel, the cast gives null and the next line throws.
            InitializeComponent();

            (this.BindingContext as AcknowledgementViewModel).Navigation = this.Navigation;
        }

        #endregion

        #region OnAppearing
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscribing here and unsubscribing in OnDisappearing limits language refreshes to
            // while the page is shown.
            MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage",
                (s) => { this.UpdateControls(); });

            this.UpdateControls();

            //Para que el el color de la barra superior quede en el color deseado
            Header.UseSafeArea = On<iOS>().UsingSafeArea();

            // Padding is set only while the bottom is zero, so later appearances do not apply it
            // again.
            if (Padding.Bottom == 0 && Device.RuntimePlatform == "iOS")
            {
                Padding = new Thickness(0, 0, 0, On<iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0);
            }

            // The header and padding above read the safe-area flag before it is cleared here.
            On<iOS>().SetUseSafeArea(false);
        }
        #endregion

        #region OnDisappearing
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
        }
        #endregion

        #region UpdateControls
        void UpdateControls(object s = null)
        {
            Header.Title = AppResources.Acknowledgements_Title;

            (this.BindingContext as AcknowledgementViewModel).SetLicenceList();
        }
        #endregion

        #region isDefaultGoBack
        public Dictionary<string, bool> isDefaultGoBack()
        {
            return new Dictionary<string, bool>()
            {
                {"defaultGoBack", false },
                {"exceptionGoBack", false }
            };
        }
        #endregion

        #region executeGoBack
        /// <summary>
        /// The command runs with a null parameter.
        /// </summary>
        public void executeGoBack()
        {
            (this.BindingContext as AcknowledgementViewModel).BackCommand.Execute(null);
        }
        #endregion
    }
}

/*
 * Shows the profile's payment-options page, localizes its labels and has its view model load the
 * payment methods. Each time the page appears, it subscribes to language-change messages, sets up
 * the iOS safe area and bottom padding, refreshes the text, and calls the view model's
 * OnAppearing. On disappearing it drops the subscription again. Back navigation goes through the
 * view model's BackCommand.
 */
using BeldaRo.Controls;
using BeldaRo.CustomForms;
using BeldaRo.ViewModels;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Localization = BeldaRo.Localization.AppResources;
using Global.Libs.Extensions;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManagePaymentOptionsPage : ContentPage, Interface.IBackPage
    {
        public ManagePaymentOptionsPage()
        {
            InitializeComponent();
            (BindingContext as ManagePaymentOptionsViewModel).Navigation = Navigation;
            this.AttachEventhandlers();
        }


        #region UI
        /// <summary>
        /// Re-reads the localized strings, so it gives the current language after a change, then
        /// asks the view model to fetch the payment methods again.
        /// </summary>
        void UpdateControls(object s = null)
        {
            Header.Title = BeldaRo.Localization.AppResources.ManageProfile_PaymentOptionsTitle;
            L1.Text = BeldaRo.Localization.AppResources.ManageProfile_PaymentOptions_With_Data;
            L2.Text = BeldaRo.Localization.AppResources.ManageProfile_PaymentOptions_Without_Data;
            (BindingContext as ManagePaymentOptionsViewModel)?.GetPaymentsMethods();
        }
        #endregion
        #region ChangeLanguage

        void AttachEventhandlers()
        {
            this.Appearing += (sender, e) =>
            {
                // Keyed by the subscriber string and message name, which must match the
                // Unsubscribe call in OnDisappearing.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
                {
                    UpdateControls();
                });

                if (BindingContext is ManagePaymentOptionsViewModel vm)
                {
                    // Reads the page's safe-area setting before it is switched off below.
                    Header.UseSafeArea = this.On<iOS>().UsingSafeArea();

                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        // Once the footer padding is set, the bottom is nonzero, so later
                        // appearings skip this.
                        if (this.Padding.Bottom == 0)
                        {
                            var paddingLeft = this.On<iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0;
                            this.Padding = new Thickness(0, 0, 0, paddingLeft);
                        }
                    }

                    this.On<iOS>().SetUseSafeArea(false);
                    UpdateControls();
                    vm.OnAppearing();
                }
            };
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
        }

        /// <summary>
        /// Reports both back-navigation flags as false.
        /// </summary>
        public Dictionary<string, bool> isDefaultGoBack()
        {
            return new Dictionary<string, bool>() { { "defaultGoBack", false }, { "exceptionGoBack", false } };
        }
        public void executeGoBack()
        {
            (this.BindingContext as ManagePaymentOptionsViewModel).BackCommand.Execute(null);
        }

        #endregion
    }
}

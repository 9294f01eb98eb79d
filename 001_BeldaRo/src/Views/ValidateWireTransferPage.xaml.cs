/*
 * Xamarin.Forms page for confirming a wire transfer. It builds its XAML, gives the view model the
 * page's navigation, marks it as the current view, and hooks the page's Appearing and Disappearing
 * events. While the page is visible, it listens for a language-change message; on that message it
 * reapplies localized texts and, when data is loaded, reruns validation. On leaving, it drops that
 * subscription and lets the view model tear down.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaRo.Helpers;
using BeldaRo.ViewModels;
using Acr.UserDialogs;
using BeldaRo.Controls;
using BeldaRo.Localization;
using BeldaRo.Models;
using BeldaRo.Platform;
using Microsoft.AppCenter.Analytics;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ValidateWireTransferPage : ContentPage
    {
        public ValidateWireTransferPage()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            // InitializeComponent must run before the casts below, which assume the XAML sets
            // BindingContext to a ValidateWireTransferViewModel; a different type makes them
            // throw.
            InitializeComponent();
            ((ValidateWireTransferViewModel)BindingContext).Navigation = Navigation;
            ((ValidateWireTransferViewModel)BindingContext).IsCurrentView = true;
            AttachEventhandlers();
        }

        /// <summary>
        /// The optional argument lets this serve as the message callback; the sent value is
        /// ignored.
        /// </summary>
        void UpdateControls(object s = null)
        {
            header.Title = "";
            LV0.Text = AppResources.WarningTitle_Validation;
            BtnModify.Text = AppResources.Modify;
            BtnCancel.Text = AppResources.Cancel_Wire;
            BtnTryAgain.Text = AppResources.Try_Again;
            BtnCallus.Text = AppResources.Transfer_Call_Us;
            LE0.Text = AppResources.ErrorTitle_Validation;
            LE1.Text = AppResources.ErrorSubtitle_Validation;

            var viewModel = (BindingContext as ValidateWireTransferViewModel);
            if (viewModel != null)
            {
                // Validation reruns only when data is already loaded and the page is still flagged
                // as current.
                if(viewModel.SqlData != null  && viewModel.IsCurrentView)
                {
                    viewModel.ValidateWireTransfer();
                }
            }
        }

        void AttachEventhandlers()
        {
            Analytics.TrackEvent(TAG + "-AttachEventHandlers");
            Appearing += (object sender, EventArgs e) =>
            {
                // The subscription exists only while the page is shown, so language changes while
                // it is hidden trigger no validation.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", UpdateControls);
                if(Device.RuntimePlatform == Device.iOS)
                {
                    DependencyService.Get<IDeviceStatusBarService>().SetColorFontStatusBar(StatusBarColor.White);
                }
            };
            Disappearing += (sender, e) =>
            {
                // Uses the same subscriber and message as the Subscribe call in Appearing, so that
                // handler is removed.
                MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
                var viewModel = (BindingContext as ValidateWireTransferViewModel);
                if (viewModel != null)
                {
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        DependencyService.Get<IDeviceStatusBarService>().SetColorFontStatusBar(StatusBarColor.White);
                    }
                    viewModel.OnDisappearing();
                }
            };
        }
    }
}

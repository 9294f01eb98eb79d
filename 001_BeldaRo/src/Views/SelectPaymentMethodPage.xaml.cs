/*
 * Code-behind for the payment step of a multi-step flow; its header shows step 4. The constructor
 * passes navigation, the validate-info flag and the level into the view model set as
 * BindingContext. On each appearance the page subscribes to language changes, relabels its
 * controls, reloads payments and adjusts iOS bottom padding before calling the view model's
 * OnAppearing. Disappearing removes the subscription and calls OnDisappearing.
 */
using System.Collections.Generic;
using BeldaRo.Controls;
using BeldaRo.Localization;
using BeldaRo.ViewModels;
using BeldaRo.Views.Interface;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Page = Xamarin.Forms.Page;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions
        .Compile)]
    public partial class SelectPaymentMethodPage : IBackPage
    {
        public SelectPaymentMethodPage(bool fromValidateInfo = false, int? level = null)
        {
            // After InitializeComponent, BindingContext must already be a
            // SelectPaymentMethodViewModel, or the casts below throw InvalidCastException.
            InitializeComponent();

            ((SelectPaymentMethodViewModel)BindingContext).Navigation = Navigation;
            ((SelectPaymentMethodViewModel)BindingContext).FromValidateInfo = fromValidateInfo;
            ((SelectPaymentMethodViewModel)BindingContext).Level = level;

            AttachEventhandlers();
        }

        private void AttachEventhandlers()
        {
            this.Appearing += (sender, e) =>
            {
                // The page subscribes here on every appearance and unsubscribes on disappearance,
                // so a language change relabels it only while it is shown.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
                {
                    UpdateControls();
                });

                header.ShowsProgress = true;
                header.CurrentStep = 4;
                if (BindingContext is SelectPaymentMethodViewModel vm)
                {
                    UpdateControls();
                    header.UseSafeArea = this.On<iOS>().UsingSafeArea();

                    // Bottom padding is set only while it is still zero. It becomes
                    // AppShell.PaddingBottomFooter if the safe area was on, else 0. The safe area
                    // is then turned off, so this padding takes its place.
                    if (Padding.Bottom == 0 && Device.RuntimePlatform == Device.iOS)
                    {
                        Padding = new Thickness(0, 0, 0, (double)(this.On<iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0));
                    }
                    this.On<iOS>().SetUseSafeArea(false);

                    vm.OnAppearing();
                }
            };

            this.Disappearing += (sender, e) =>
            {
                MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
                if (BindingContext is SelectPaymentMethodViewModel vm)
                {
                    vm.OnDisappearing();
                }
            };
        }

        /// <summary>
        /// Runs on appearance and on each language change: it reapplies the localized texts and
        /// then reloads the payments.
        /// </summary>
        private void UpdateControls(object s = null)
        {
            header.Title = AppResources.Payment;
            L0.Text = AppResources.TransferStylesAndAmount_ChooseExistingPaymentMethodLabel;
            L1.Text = AppResources.TransferStylesAndAmount_AddNewPaymentOption;
            SkipButton.Text = AppResources.Common_BackButton;
            NextBtn.Text = AppResources.Common_NextButton;

            if (BindingContext is SelectPaymentMethodViewModel vm)
            {
                vm.GetPayments();
            }
        }

        /// <summary>
        /// Both flags are false for this page, and executeGoBack hands back navigation to the view
        /// model's BackCommand.
        /// </summary>
        public Dictionary<string, bool> isDefaultGoBack()
        {
            return new Dictionary<string, bool>()
            {
                { "defaultGoBack", false },
                { "exceptionGoBack", false }
            };
        }

        public void executeGoBack()
        {
            ((SelectPaymentMethodViewModel)BindingContext).BackCommand.Execute(null);
        }
    }
}

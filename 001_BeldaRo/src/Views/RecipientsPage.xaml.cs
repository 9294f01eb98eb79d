/*
 * Shows the recipients list as a Xamarin.Forms page, either on its own or as a step inside a
 * transfer flow. Each constructor creates a RecipientsViewModel, sets its mode flags and
 * Navigation, and binds it as the page's BindingContext. OnAppearing subscribes to the
 * language-change message, fits the iOS safe area, sets the header, refreshes localized texts and
 * reloads recipients, while OnDisappearing removes the subscription. Back navigation through
 * IBackPage is handed to the view model's BackCommand.
 */
using BeldaRo.Controls;
using BeldaRo.Localization;
using BeldaRo.Views.Interface;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using static BeldaRo.ViewModels.RecipientsViewModel;
namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecipientsPage : ContentPage, IBackPage
    {
        private ViewModels.RecipientsViewModel vm;
        /// <summary>
        /// Unlike the other constructor, this one leaves FromValidateInfo, tab bar visibility and
        /// the header image at their defaults. A call with no arguments binds here rather than to
        /// the optional-parameter overload.
        /// </summary>
        public RecipientsPage()
        {
            InitializeComponent();
            vm = new ViewModels.RecipientsViewModel();
            vm.FromTransferProcess = false;
            vm.Navigation = Navigation;
            BindingContext = vm;
            this.SetMargins();
        }
        /// <summary>
        /// The fromTransferProcess flag drives tab bar visibility, the header icon (close vs. back
        /// arrow) and, later, the header title and progress display.
        /// </summary>
        public RecipientsPage(bool fromTransferProcess = false, bool fromValidateInfo = false)
        {
            InitializeComponent();
            if(fromTransferProcess)
            {
                Shell.SetTabBarIsVisible(this, false);
            }
            else{
                Shell.SetTabBarIsVisible(this, true);
            }

            vm = new ViewModels.RecipientsViewModel();
            vm.FromTransferProcess = fromTransferProcess;
            vm.FromValidateInfo = fromValidateInfo;
            vm.Navigation = Navigation;
            BindingContext = vm;

            if (fromTransferProcess)
            {
                header.Image = "ic_close.png";
            }
            else
            {
                header.Image = "ic_arrow_left.png";
            }
        }
        /// <summary>
        /// Reapplies every localized string, so a language switch shows up without rebuilding the
        /// page. Failures are reported to App Center instead of being thrown.
        /// </summary>
        private void UpdateControls(object s = null)
        {
            try
            {
                header.Title = vm.FromTransferProcess ? AppResources.Recipient_Title : AppResources.Recipients_Title;
                selectLabel.Text = AppResources.Recipients_SelectLabel;
                L1.Text = AppResources.TransferRecipientInfo_TitleLabel;
                L2.Text = AppResources.TransferRecipientInfo_NewRecipientButtonLabel;
                SkipButton.Text = AppResources.Common_BackButton;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);                
            }
        }
        protected override void OnAppearing()
        {
            try
            {
                 base.OnAppearing();
                    // Paired with the Unsubscribe in OnDisappearing, using the same subscriber and
                    // message, so repeated appearances do not stack handlers.
                    MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
                        {
                            UpdateControls();
                        });

                    header.UseSafeArea = On<iOS>().UsingSafeArea();

                    // Relleno inferior manual para el botón ("Skip") sólo iOS
                    if (Padding.Bottom == 0 && Device.RuntimePlatform == Device.iOS)
                    {
                        // The zero-bottom check keeps this from reapplying once padding is set.
                        // Later appearances would read UsingSafeArea as false anyway.
                        Padding = new Thickness(0, 0, 0, On<iOS>().UsingSafeArea()
                                                 ? AppShell.PaddingBottomFooter
                                                 : 0);
                    }

                    On<iOS>().SetUseSafeArea(false);

                    vm.FromTransferProcessBK = vm.FromTransferProcess;
                    header.Title = vm.FromTransferProcess ? AppResources.Recipient_Title : AppResources.Recipients_Title;
                    header.ShowsProgress = vm.FromTransferProcess;
                    // Marks this page as step 3, shown only when ShowsProgress is true in the
                    // transfer flow.
                    header.CurrentStep = 3;
                    UpdateControls();
                    vm.LoadRecipients();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
        }

        public Dictionary<string, bool> isDefaultGoBack()
        {
            return new Dictionary<string, bool>{
                {"defaultGoBack", false },
                {"exceptionGoBack", false }
            };
        }

        public void executeGoBack()
        {
            // The cast throws InvalidCastException if BindingContext was replaced with anything
            // other than the view model set in the constructors.
            ViewModels.RecipientsViewModel viewModel = (ViewModels.RecipientsViewModel)BindingContext;
            viewModel.BackCommand.Execute(null);
        }
    }
}

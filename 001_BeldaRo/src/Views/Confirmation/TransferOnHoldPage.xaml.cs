/*
 * Shows the confirmation screen for a transfer placed on hold. It fills the screen's labels and
 * buttons from localized resources, and hands the navigation, the message and a PIN flag to the
 * view model. On Appearing the page subscribes to language changes and refreshes its text; on
 * Disappearing it drops that subscription, so refreshes only run while the page is visible. On iOS
 * the page turns off safe-area insets and pads the button area instead.
 */
using BeldaRo.Data;
using BeldaRo.Localization;
using BeldaRo.Platform;
using BeldaRo.ViewModels;
using BeldaRo.ViewModels.Confirmation;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace BeldaRo.Views.Confirmation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferOnHoldPage : ContentPage
    {
        /// <summary>
        /// msgToShow is replaced by UpdateControls whenever GlobalValues.PinNumber is null or
        /// empty, so the caller's text only stays on screen when a PIN exists.
        /// </summary>
        public TransferOnHoldPage(string msgToShow = "")
        {
            InitializeComponent();

            DependencyService.Get<IDeviceStatusBarService>().SetColorFontStatusBar(StatusBarColor.Black);

            (BindingContext as TransferOnHoldViewModel).Navigation = Navigation;
            (BindingContext as TransferOnHoldViewModel).MsgToShow = msgToShow;
            (BindingContext as TransferOnHoldViewModel).ShowPinNumber = !string.IsNullOrEmpty(GlobalValues.PinNumber);

            AttachEventhandlers();
        }

        private void AttachEventhandlers()
        {
            //On appearing page
            this.Appearing += (object sender, EventArgs e) =>
            {
                // The handler is removed in Disappearing, so each visit leaves a single language
                // subscription.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) => {
                    UpdateControls();
                });

                UpdateControls();

                var viewModel = this.BindingContext as TransferOnHoldViewModel;
	            if (viewModel != null) {
	                // The header copies the page's current safe-area setting before it is disabled
	                // for the page below.
	                header.UseSafeArea = Page.UsingSafeArea(this.On<iOS>());
	
	                // With no bottom padding on iOS, 35 units go to the button wrapper instead,
	                // because safe-area insets are switched off next.
	                if (this.Padding.Bottom == 0 && Device.RuntimePlatform == Device.iOS)
	                {
	                    this.Padding = new Thickness(0, 0, 0, 0);	
	                    
	                    this.WrappBtns.Padding = new Thickness(0, 0, 0, 35);
	                }
	
	                Page.SetUseSafeArea(this.On<iOS>(), false);
		
	                viewModel.OnAppearing();
	            }
            };
		
	            //Fires on closing(Really passing to the next page or recently pops the page out from stack)
	            this.Disappearing += (object sender, EventArgs e) =>
	            {
                    MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");

                    var viewModel = this.BindingContext as TransferOnHoldViewModel;
		
		            if (viewModel != null)
		            {
		                viewModel.OnDisappearing();
	                }
	            };
        }

        void UpdateControls(object s = null)
        {
            header.Title = "";
            this.L0.Text = AppResources.OnHold_TransferCreated;

            if (string.IsNullOrEmpty(GlobalValues.PinNumber))
                (BindingContext as TransferOnHoldViewModel).MsgToShow = AppResources.OnHold_TransferDetails_MessageToShow;

            this.L2.Text = AppResources.OnHold_TrackingNumber;
            this.L3.Text = AppResources.OnHold_IfyouPrefer;

            this.ViewTransfersBtn.Text = AppResources.OnHold_TransferDetails_NoPin;
            this.ViewTransferDetailsBtn.Text = AppResources.OnHold_TransferDetails;
            this.CallUsBtn.Text = AppResources.OnHold_CallUs;
        }
    }
}

/*
 * Shows a bank-selection step of a transfer flow, passing navigation, the validate-info flag and
 * the level to its view model after the XAML builds it. Handlers for appearing and disappearing
 * relabel the controls for the current language, fit the iOS safe-area padding and forward the
 * page's life-cycle to the view model. Back navigation runs the view model's back command.
 */
using System.Collections.Generic;
using BeldaRo.Controls;
using BeldaRo.Localization;
using BeldaRo.Views.Interface;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace BeldaRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BankSelectionPage : ContentPage, IBackPage
    {
        public BankSelectionPage(bool fromValidateInfo = false, int? level = null)
        {
            // InitializeComponent must run first: the XAML sets BindingContext, and the casts
            // below throw if it is not a BankSelectionViewModel.
            InitializeComponent();
            ((ViewModels.BankSelectionViewModel)BindingContext).Navigation = Navigation;
            ((ViewModels.BankSelectionViewModel)BindingContext).FromValidateInfo = fromValidateInfo;
            ((ViewModels.BankSelectionViewModel)BindingContext).Level = level;
            BankList.ItemTemplate = new DataTemplate(LoadBankItemTemplate);
            FadeInBankList();
            AttachEventhandlers();
        }

        private void AttachEventhandlers()
        {
            // Subscribing here and unsubscribing on Disappearing keeps language-change updates
            // limited to while the page is on screen.
            Appearing += (sender, e) =>
            {
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
                {
                    UpdateControls();
                });

                if (BindingContext is ViewModels.BankSelectionViewModel vm)
                {
                    UpdateControls();
                    this.header.CurrentStep = 4;

                    header.UseSafeArea = this.On<iOS>().UsingSafeArea();

                    var padding = Padding;

                    // Adds the footer padding only while the bottom padding is still zero, which
                    // stops it from being added twice.
                    if (Padding.Bottom == 0 && Xamarin.Forms.Device.RuntimePlatform == "iOS")
                    {
                        Padding = new Thickness(0, 0, 0, this.On<iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0);
                    }

                    Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<iOS>(), false);
                    vm.OnAppearing();
                }
            };

            Disappearing += (sender, e) =>
            {
                MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");

                if (BindingContext is ViewModels.BankSelectionViewModel vm)
                {
                    vm.OnDisappearing();
                }
            };
        }

        /// <summary>
        /// The parameter is not used; each control just gets the current language's string from
        /// AppResources.
        /// </summary>
        private void UpdateControls(object s = null)
        {
            this.header.Title = AppResources.Transfer_BankDepositStepTitle;
            this.L1.Text = AppResources.RBP_SelectRecipientBank;

            this.L2.Placeholder = AppResources.BankSelection_Search_Placeholder;
            this.L3.Text = AppResources.RBP_NotFound_Label;
            this.L4.Text = AppResources.RBP_NotFound_Label2;
           
            this.SkipButton.Text = AppResources.Common_BackButton;
            this.NextBtn.Text = AppResources.Common_NextButton;
        }

        public Dictionary<string, bool> isDefaultGoBack()
        {
            // Returns both back-navigation flags as false.
            return new Dictionary<string, bool> { { "defaultGoBack", false }, { "exceptionGoBack", false } };
        }
        public void executeGoBack()
        {
            ((ViewModels.BankSelectionViewModel)BindingContext).BackCommand.Execute(null);
        }
    }
}

/*
 * Code-behind for a page that the header marks as step 4 of a transfer. The constructor hands
 * navigation and its options to the view model that the XAML creates, then wires the page events.
 * Each time the page appears, it listens for language changes, refreshes its localized texts, sets
 * the header and iOS safe-area padding, and notifies the view model. Each time it disappears, it
 * stops listening and notifies the view model again.
 */
using System.Collections.Generic;
using BeldaRo.Converters;
using BeldaRo.Extensions;
using BeldaRo.Localization;
using BeldaRo.ViewModels;
using BeldaRo.Views.Interface;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using SelectionMode = Xamarin.Forms.SelectionMode;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecipientBankPage : ContentPage, IBackPage
    {
        public RecipientBankPage(bool fromValidateInfo = false, int? level = null)
        {
            // This must run first because it creates the BindingContext. The casts below assume a
            // RecipientBankViewModel and throw NullReferenceException otherwise.
            InitializeComponent();
            (BindingContext as RecipientBankViewModel).Navigation = Navigation;
            (BindingContext as RecipientBankViewModel).FromValidateInfo = fromValidateInfo;
            (BindingContext as RecipientBankViewModel).Level = level;
            AttachEventhandlers();
        }

        /// <summary>
        /// Reapplies every localized text, including RecipientName built from the full name, so a
        /// language switch shows without rebuilding the page.
        /// </summary>
        private void UpdateControls(object s = null)
        {
            header.Title = AppResources.Transfer_BankDepositStepTitle;
            L1.Text = AppResources.RBP_WhichBank;
            L2.Text = AppResources.RBP_NewRecacc;
            SkipButton.Text = AppResources.Common_BackButton;
            var vm = BindingContext as RecipientBankViewModel;
            if (vm != null)
            {
                vm.RecipientName = string.Format(AppResources.RBP_SavedAccounts, vm.RecipientFullName);
            }
        }

        private void AttachEventhandlers()
        {
            Appearing += (sender, e) =>
            {
                // The subscription is added on each appearance and removed in Disappearing, so
                // only the visible page reacts.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
                {
                    UpdateControls();
                });
                var vm = BindingContext as RecipientBankViewModel;
                if (vm != null)
                {
                    UpdateControls();
                    this.header.CurrentStep = 4;
                    this.header.UseSafeArea = Page.UsingSafeArea(base.On<iOS>());
                    if (this.Padding.Bottom == 0 && Device.RuntimePlatform == Device.iOS)
                    {
                        this.Padding = new Thickness(0, 0, 0, Page.UsingSafeArea(base.On<iOS>()) ? AppShell.PaddingBottomFooter : 0);
                    }
                    Page.SetUseSafeArea(base.On<iOS>(), false);
                    vm.OnAppearing();
                }
            };
            Disappearing += (sender, e) =>
            {
                MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
                var vm = BindingContext as RecipientBankViewModel;
                if (vm != null)
                {
                    vm.OnDisappearing();
                }
            };
        }

        public Dictionary<string, bool> isDefaultGoBack()
        {
            // Both flags are false, and back navigation goes through executeGoBack to the view
            // model's BackCommand.
            Dictionary<string, bool> options = new Dictionary<string, bool>()
            {
                { "defaultGoBack",false },{ "exceptionGoBack",false }
            };
            return options;
        }

        public void executeGoBack()
        {
            (BindingContext as RecipientBankViewModel).BackCommand.Execute(null);
        }
    }
}

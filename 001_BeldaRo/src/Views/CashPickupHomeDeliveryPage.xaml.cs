/*
 * Code-behind for a page where the user types a city and then picks a payer, in either cash-pickup
 * or home-delivery mode. The constructor binds a new view model and copies the mode flags and
 * navigation into it. Each Appearing resets the city entry, refreshes localized texts, sets up the
 * header and iOS padding, and ends with the view model's OnAppearing. Disappearing reverses the
 * language subscription and calls OnDisappearing. Typed text drives the city search, and tapping a
 * payer selects it by id; back navigation goes through the view model's BackCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using BeldaRo.Controls;
using BeldaRo.Data.Payer.PayerOutput;
using BeldaRo.Localization;
using BeldaRo.ViewModels;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CashPickupHomeDeliveryPage : ContentPage, Interface.IBackPage
    {
        /// <summary>
        /// Same instance as BindingContext; some handlers use this field, others cast
        /// BindingContext.
        /// </summary>
        private CashPickupHomeDeliveryViewModel vm;

        public static string TAG = "CashPickupHomeDeliveryPage";

        public CashPickupHomeDeliveryPage(bool isCashPickup = true, bool fromValidateInfo = false, bool shortcut = false, int? level = null)
        {
            Analytics.TrackEvent(TAG + "-Constructor");
            InitializeComponent();
            // Handlers can be attached before vm exists because the lambdas read vm only when
            // Appearing fires, after construction has finished.
            AttachEventhandlers();
            vm = new CashPickupHomeDeliveryViewModel();
            BindingContext = vm;

            vm.IsCashPickup = isCashPickup;
            vm.FromValidateInfo = fromValidateInfo;
            vm.Shortcut = shortcut;
            vm.Level = level;
            // Gives the view model this page's navigation stack for its commands.
            vm.Navigation = Navigation;
        }

        /// <summary>
        /// Reapplies every localized text from AppResources, so it also serves as the
        /// ChangeLanguage callback. IsCashPickup selects the title, label and error variants. The
        /// error text embeds the typed city and SqlData.DestCountry.
        /// </summary>
        void UpdateControls(object s = null)
        {
            this.header.Title = ((CashPickupHomeDeliveryViewModel)BindingContext).IsCashPickup ? AppResources.CashPickup_Title : AppResources.HomeDelivery_Title;
            this.cityentrytitle.Text = ((CashPickupHomeDeliveryViewModel)BindingContext).IsCashPickup ? AppResources.CashPickup_Label : AppResources.HomeDelivery_Label;
            this.cityEntry.Placeholder = AppResources.CashPickup_PlaceHolder;
            this.payertitle.Text = AppResources.CashPickup_Label2;
            this.ErrorLabel.Text = ((CashPickupHomeDeliveryViewModel)BindingContext).IsCashPickup ? string.Format(AppResources.CashPickup_ErrorRed, ((CashPickupHomeDeliveryViewModel)BindingContext).CityEntry, ((CashPickupHomeDeliveryViewModel)BindingContext).SqlData.DestCountry) : string.Format(AppResources.HomeDelivery_ErrorRed, ((CashPickupHomeDeliveryViewModel)BindingContext).CityEntry, ((CashPickupHomeDeliveryViewModel)BindingContext).SqlData.DestCountry);
            this.ErrorLabel2.Text = AppResources.CashPickup_Error;

            this.SkipButton.Text = AppResources.Common_BackButton;

            // When a city is already chosen, its selection is re-run so city-dependent state is
            // rebuilt after the texts change.
            if (((CashPickupHomeDeliveryViewModel)BindingContext).SelectedCity != null)
            {
                ((CashPickupHomeDeliveryViewModel)BindingContext).SelectCityCommandExecute(((CashPickupHomeDeliveryViewModel)BindingContext).SelectedCity);
            }
        }

        void AttachEventhandlers()
        {
            Analytics.TrackEvent(TAG + "-AttachEventHandlers");
            Appearing += (sender, e) =>
            {
                // The subscriber key "FromAllPages" must match the Unsubscribe on Disappearing,
                // otherwise each appearance would add another callback.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", _ => UpdateControls());
                cityEntry.IsEnabled = true;
                cityEntry.Focus();
                // Clears view-model state on every appearance, before UpdateControls reads
                // CityEntry.
                vm.ClearCommand.Execute(null);
                if (!(BindingContext is CashPickupHomeDeliveryViewModel viewModel)) return;
                UpdateControls();
                this.header.Title = viewModel.IsCashPickup ? AppResources.CashPickup_Title : AppResources.HomeDelivery_Title;
                // Marks this page as step 4 in the header's progress.
                this.header.CurrentStep = 4;
                this.header.UseSafeArea = this.On<Xamarin.Forms.PlatformConfiguration.iOS>().UsingSafeArea();
                // Adds footer padding once on iOS when the safe area was in use. On later
                // appearances Bottom is already non-zero, so the padding is not applied again.
                if (this.Padding.Bottom == 0 && Device.RuntimePlatform == Device.iOS) this.Padding = new Thickness(0, 0, 0, this.On<Xamarin.Forms.PlatformConfiguration.iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0);
                this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(false);
                this.cityentrytitle.Text = viewModel.IsCashPickup ? AppResources.CashPickup_Label : AppResources.HomeDelivery_Label;
                this.ErrorLabel.Text = viewModel.IsCashPickup ? string.Format(AppResources.CashPickup_ErrorRed, viewModel.CityEntry, ((CashPickupHomeDeliveryViewModel)BindingContext).SqlData.DestCountry) : string.Format(AppResources.HomeDelivery_ErrorRed, viewModel.CityEntry, ((CashPickupHomeDeliveryViewModel)BindingContext).SqlData.DestCountry);

                // Runs after all UI setup, so the view model sees the page in its final state.
                viewModel.OnAppearing();
            };

            Disappearing += (sender, e) =>
            {
                MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");

                if (!(BindingContext is CashPickupHomeDeliveryViewModel viewModel)) return;
                viewModel.OnDisappearing();
            };
        }

        private void MaterialTextField_TextChanged(object sender, TextChangedEventArgs e)
        {
            Analytics.TrackEvent(TAG + "-EmailEntryTextChanged");
            if (!(BindingContext is CashPickupHomeDeliveryViewModel viewModel)) return;

            // The search runs only past three characters and then on every change. For example,
            // "Par" does not search but "Pari" does.
            if (viewModel.CityEntry.Length > 3)
            {
                viewModel.SearchCities();
            }
        }

        private void cityEntry_Focused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            Analytics.TrackEvent(TAG + "-EmailEntryFocused");
            // While the error icon shows, the error styling is kept rather than the focus border.
            if (this.IconError.IsVisible)
                return;
            this.cityEntry.BorderThickness = 2;
            // Focused style: a 2-wide FunGreen border.
            this.cityEntry.BorderColor = (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["FunGreen"];
        }

        private void cityEntry_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            Analytics.TrackEvent(TAG + "-EmailEntryUnFocused");
            if (this.IconError.IsVisible)
                return;
            this.IconError.IsVisible = false;
            this.ErrorLabel.IsVisible = false;
            this.cityEntry.BorderThickness = 2;
            // Restores the neutral CharcoalGray80 border when focus leaves and no error is shown.
            this.cityEntry.BorderColor = (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["CharcoalGray80"];
        }

        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            this.header.Title = AppResources.CashPickup_Title2;
        }

        private void cityEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The clear icon is shown only when the entry holds non-whitespace text.
            this.IconClear.IsVisible = !string.IsNullOrWhiteSpace(e.NewTextValue);
        }

        void TapGestureRecognizer_Tapped_1(System.Object sender, System.EventArgs e)
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            if (!(BindingContext is CashPickupHomeDeliveryViewModel viewModel)) return;
            // The tap parameter must be a boxed int payer id; any other type throws here.
            // FirstOrDefault leaves Payer null when no payer matches.
            int payerId = (int)((TappedEventArgs)e).Parameter;
            viewModel.Payer = viewModel.Payers.FirstOrDefault(f => f.payerId == payerId);
            viewModel.SelectPayerCommand.Execute(null);
        }

        /// <summary>
        /// Both flags are false; back requests for this page are routed through executeGoBack.
        /// </summary>
        public Dictionary<string, bool> isDefaultGoBack()
        {
            return new Dictionary<string, bool> { { "defaultGoBack", false }, { "exceptionGoBack", false } };
        }

        public void executeGoBack()
        {
            ((CashPickupHomeDeliveryViewModel)BindingContext).BackCommand.Execute(null);
        }
    }
}

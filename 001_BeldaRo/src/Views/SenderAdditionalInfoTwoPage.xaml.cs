/*
 * Runs the fifth step of a transfer flow, where the user picks a transfer purpose. The constructor
 * builds the view model with the page's Navigation and the flag, then binds it. Each time the page
 * appears, it subscribes to language-change messages, sets up the header and the iOS bottom
 * padding, notifies the view model, then sets the control texts and reloads data. A hidden picker
 * is opened from a tap or from the entry, and the selected index is mapped onto the view model's
 * Transfers list. Going back runs the view model's BackCommand.
 */
using System;
using BeldaRo.ViewModels;
using BeldaRo.Localization;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

using Microsoft.AppCenter.Analytics;
using BeldaRo.Views.Interface;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SenderAdditionalInfoTwoPage : ContentPage, IBackPage
    {
        /// <summary>
        /// Kept so OnAppearing can call the view model directly; UpdateControls instead reads
        /// BindingContext.
        /// </summary>
        readonly SenderAdditionalInfoTwoViewModel vm;

        public SenderAdditionalInfoTwoPage(bool fromValidateInfo = false)
        {
            InitializeComponent();
            vm = new SenderAdditionalInfoTwoViewModel
            {
                FromValidateInfo = fromValidateInfo,
                Navigation = Navigation,
            };
            BindingContext = vm;
        }

        //MÉTODO EN EL CUAL SE LE ASIGNA EL TEXTO A CADA CONTROL AL INICIAR Y CAMBIAR IDIOMA
        void UpdateControls(object s = null)
        {
            header.Title = AppResources.Transfer_AdditionalInfoStepTitle;
            L0.Text = AppResources.AdditionalInfo_ProvideInfo;
            L1.Text = AppResources.AdditionalInfo_TransferPurpose;
            TransferPicker.Title = AppResources.AdditionalInfo_SelectTransferPurpose;
            TransferPickerEntry.Placeholder = AppResources.AdditionalInfo_SelectTransferPurpose;
            SkipButton.Text = AppResources.Common_BackButton;
            NextBtn.Text = AppResources.Common_NextButton;
            InformationRequiredLabel.Text = AppResources.Required_Information;

            // LoadCommand runs on every appearance and on every language change, so the data is
            // reloaded each time.
            if (BindingContext is SenderAdditionalInfoTwoViewModel vm)
                vm.LoadCommand.Execute(null);
        }

        //SUSCRIPCIÓN AL MESSAGINGCENTER
        protected override void OnAppearing()
        {
            try
            {
                // The same subscriber and message pair is removed in OnDisappearing, so the
                // handler is only active while the page is shown.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
                {
                    UpdateControls();
                });

                header.ShowsProgress = true;
                header.CurrentStep = 5;
                header.UseSafeArea = On<iOS>().UsingSafeArea();
                if (Padding.Bottom == 0 && Device.RuntimePlatform == Device.iOS)
                {
                    Padding = new Thickness(0, 0, 0, On<iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0);
                }
                On<iOS>().SetUseSafeArea(false);

                vm.OnAppearing();

                UpdateControls();
            }
            catch (Exception exc)
            {
                // An error is reported to App Center and not rethrown; any steps after the failing
                // one are skipped.
                Crashes.TrackError(exc);
            }
        }

        //QUITAR SUSCRIPCIÓN AL MESSAGINGCENTER
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
        }

        //MÉTODO PARA MOSTRAR EL PICKER
        private void Transfer_Tapped(object sender, EventArgs e)
        {
            TransferPicker.Focus();
        }

        //MÉTODO PARA SELECCIONAR UNA OPCIÓN DEL PICKER
        private void TransferPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (sender != null)
            {
                Xamarin.Forms.Picker picker = sender as Xamarin.Forms.Picker;
                SenderAdditionalInfoTwoViewModel viewModel = BindingContext as SenderAdditionalInfoTwoViewModel;
                // An index of -1 means nothing is selected. Otherwise the index is assumed to
                // match the order of Transfers, e.g. index 2 selects Transfers[2].
                if (viewModel != null && picker.SelectedIndex > -1)
                {
                    viewModel.SelectTransfer = viewModel.Transfers[picker.SelectedIndex];
                }
            }
        }

        //MÉTODO PARA MOSTRAR EL PICKER
        private void TransferPickerEntry_Focused(object sender, FocusEventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                // The cursor is reset on Android only.
                TransferPickerEntry.CursorPosition = 0;
            }

            // The entry only acts as a tap target: its focus is dropped and moved to the picker,
            // which opens the options.
            TransferPickerEntry.Unfocus();
            TransferPicker.Focus();
        }

        //MÉTODO PARA DETERMINAR SI EL BOTÓN HACE EL REGRESO PREDETERMINADO DEL CONTROL
        public Dictionary<string, bool> isDefaultGoBack()
        {
            // A new dictionary is returned on every call, with both flags false.
            return new Dictionary<string, bool> { { "defaultGoBack", false }, { "exceptionGoBack", false } };
        }

        //MÉTODO DEL BOTÓN REGRESAR
        public void executeGoBack()
        {
            ((SenderAdditionalInfoTwoViewModel)BindingContext).BackCommand.Execute(null);
        }
    }
}

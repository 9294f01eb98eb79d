/*
 * Code-behind for a transfer step page that asks for a recipient's ID type and ID number. The
 * constructor passes its arguments into the view model created by the XAML. The Appearing and
 * Disappearing handlers subscribe to and unsubscribe from language changes, set up the header and
 * iOS safe-area padding, and forward lifecycle calls to the view model. The Next button is enabled
 * only while ZipEntry holds non-whitespace text, and back navigation goes through the view model's
 * BackCommand.
 */
using System;
using System.Collections.Generic;
using BeldaRo.Controls;
using BeldaRo.Data.Recipients;
using BeldaRo.Data.Recipients.ValidateAdditionalRecipientInfoOutput;
using BeldaRo.Localization;
using BeldaRo.Services;
using BeldaRo.Utils;
using BeldaRo.ViewModels;
using BeldaRo.Views.Interface;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecipientAdditionalInfoMorePage : ContentPage, IBackPage
    {
        public RecipientAdditionalInfoMorePage(FieldsToShow fields, ValidateAdditionalRecipientInfoOutput validateAdditionalRecipientInfoOutput = null, bool fromValidateInfo = false, bool shortcut = false, int? level = null)
        {
            // The casts below assume InitializeComponent leaves a
            // RecipientAdditionalInfoMoreViewModel as BindingContext; if it is null, setting the
            // first property throws.
            InitializeComponent();
            ((RecipientAdditionalInfoMoreViewModel) BindingContext).ValidateAdditionalRecipientInfoOutput = validateAdditionalRecipientInfoOutput;
            ((RecipientAdditionalInfoMoreViewModel) BindingContext).FieldsToShow = fields;
            ((RecipientAdditionalInfoMoreViewModel) BindingContext).FromValidateInfo = fromValidateInfo;
            ((RecipientAdditionalInfoMoreViewModel) BindingContext).Shortcut = shortcut;
            ((RecipientAdditionalInfoMoreViewModel) BindingContext).Navigation = Navigation;
            ((RecipientAdditionalInfoMoreViewModel) BindingContext).Level = level;
            AttachEventhandlers();
            // Next starts disabled and is turned on only by ValidateFields after the entry's text
            // changes.
            NextBtn.IsEnabled = false;
        }
        private void AttachEventhandlers()
        {
            Appearing += (object sender, EventArgs e) =>
            {
                try
                {
                    // The subscription is added on every appearance and removed on Disappearing,
                    // so handlers do not pile up when the page is shown again.
                    MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", s =>
                    {
                        UpdateControls();
                    });
                    header.ShowsProgress = true;
                    // Marks this page as step 3 in the header's progress display.
                    header.CurrentStep = 3;
                    var vm = BindingContext as RecipientAdditionalInfoMoreViewModel;
                    if (vm != null)
                    {
                        UpdateControls();

                        // The header copies the page's safe-area setting before it is turned off
                        // further down.
                        header.UseSafeArea = On<iOS>().UsingSafeArea();
                        var padding = Padding;
                        // Bottom padding is added only on iOS and only when none is set. Its size
                        // depends on UsingSafeArea being read before SetUseSafeArea(false) runs.
                        if (Padding.Bottom == 0 && Device.RuntimePlatform == Device.iOS)
                        {
                            Padding = new Thickness(0, 0, 0, On<iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0);
                        }

                        On<iOS>().SetUseSafeArea(false);


                        vm.OnAppearing();
                    }
                }
                catch (System.Exception ex)
                {                  
                    // Exceptions are reported to App Center and swallowed, so vm.OnAppearing may
                    // not run if an earlier step throws.
                    Crashes.TrackError(ex);
                } 
            };

            Disappearing += (object sender, EventArgs e) =>
            {
                MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
                var vm = BindingContext as RecipientAdditionalInfoMoreViewModel;
                if (vm != null)
                {
                    vm.OnDisappearing();
                }
            };
        }
        private void UpdateControls(object s = null)
        {
            try
            {
                header.Title = AppResources.Transfer_RecipientInfoStepTitle;
                L0.Text = AppResources.Transfer_AdditionalInfoStepTitle;
                L4.Text = AppResources.Submit_Documents_IDType;
                StatePicker.Title = AppResources.Submit_Documents_IDTypePicker;
                L6.Text = AppResources.Submit_Documents_IDNumber;
                ZipEntry.Placeholder = AppResources.Submit_Documents_IDNumber_PlaceHolderRec;
                SkipButton.Text = AppResources.Common_BackButton;
                NextBtn.Text = AppResources.Common_NextButton;
                InformationRequiredLabel.Text = AppResources.Required_Information;

                // RecipientName is rebuilt only when details exist, with FullName inserted into
                // the localized template, so a language change updates it too.
                if (((RecipientAdditionalInfoMoreViewModel)BindingContext).RecipientDetails != null)
                {
                    ((RecipientAdditionalInfoMoreViewModel)BindingContext).RecipientName = string.Format(AppResources.AdditionalInfo_ProvideInfoPerson, ((RecipientAdditionalInfoMoreViewModel)BindingContext).RecipientDetails.FullName);
                }
            }
            catch (System.Exception ex)
            {
                Crashes.TrackError(ex);
            } 
        }

        /// <summary>
        /// Tapping the surrounding area opens the picker by focusing it.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            StatePicker.Focus();
        }
        private void ZipEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateFields();
        }

        void ValidateFields()
        {
            // Whitespace-only text such as "  " keeps the button disabled.
            NextBtn.IsEnabled = !string.IsNullOrWhiteSpace(ZipEntry.Text);
        }

        public Dictionary<string, bool> isDefaultGoBack()
        {
            // A new dictionary is built on each call, with both flags set to false.
            return new Dictionary<string, bool> () {{ "defaultGoBack",false},{"exceptionGoBack",false} };
        }

        /// <summary>
        /// Back navigation runs the view model's BackCommand with a null parameter.
        /// </summary>
        public void executeGoBack()
        {
              ((RecipientAdditionalInfoMoreViewModel)BindingContext).BackCommand.Execute(null);
        }

    }
}

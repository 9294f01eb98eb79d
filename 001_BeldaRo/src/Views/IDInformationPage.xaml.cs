/*
 * Shows an ID-information page whose passport and license images and label texts follow the stored
 * "Language" preference. On appearing it subscribes to the "ChangeLanguage" message so the texts
 * refresh while the page is visible, applies iOS safe-area padding and hides any loading dialog.
 * On disappearing it unsubscribes. Back navigation goes to the view model's BackCommand.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using BeldaRo.ViewModels;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using BeldaRo.Localization;
using Xamarin.Forms.Internals;
using BeldaRo.Views.Interface;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IDInformationPage : ContentPage, IBackPage
    {
        public static string TAG = "IDInformationPage";
        public IDInformationPage()
        {
            Analytics.TrackEvent(TAG + "-Constructor");
            InitializeComponent();
            (BindingContext as IDInformationViewModel).Navigation = Navigation;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The matching Unsubscribe in OnDisappearing keeps handlers from piling up across
            // repeated appearances.
            MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
            {
                UpdateControls();
            });
            UpdateControls();
            header.UseSafeArea = this.On<iOS>().UsingSafeArea();
            // The zero check means the footer padding is added only once. It is
            // AppShell.PaddingBottomFooter when the safe area is on, otherwise 0.
            if (Padding.Bottom == 0 && Device.RuntimePlatform == Device.iOS)
            {
                Padding = new Thickness(0, 0, 0, this.On<iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0);
            }
            // The safe-area setting is read above before it is turned off here, so the padding
            // takes its place.
            this.On<iOS>().SetUseSafeArea(false);
            // Only an exact "en-US" gets the English images; any other value, including the
            // default "en-MX", gets the "_es" images.
            PassportImg.Source = Preferences.Get("Language", "en-MX") == "en-US" ? "img_passport" : "img_passport_es";
            LicenseImg.Source = Preferences.Get("Language", "en-MX") == "en-US" ? "img_license" : "img_license_es";
            UserDialogs.Instance.HideLoading();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
        }

        /// <summary>
        /// The preference and AppResources are read again on each call, so this serves both first
        /// display and message-driven refreshes.
        /// </summary>
        private void UpdateControls(object s = null)
        {
            PassportImg.Source = Preferences.Get("Language", "en-MX") == "en-US" ? "img_passport" : "img_passport_es";
            LicenseImg.Source = Preferences.Get("Language", "en-MX") == "en-US" ? "img_license" : "img_license_es";
            header.Title = AppResources.ID_Information_Title;
            L1.Text = AppResources.ID_Information_SubTitle;
            L2.Text = AppResources.ID_Information_Warning;
            L3.Text = AppResources.ID_Information_Passport;
            L4.Text = AppResources.ID_Information_License;
        }

        /// <summary>
        /// Builds a new dictionary on each call with both "defaultGoBack" and "exceptionGoBack" set
        /// to false.
        /// </summary>
        public Dictionary<string, bool> isDefaultGoBack()
        {
            Dictionary<string, bool> dictionary = new Dictionary<string, bool>();
            dictionary.Add("defaultGoBack", false);
            dictionary.Add("exceptionGoBack", false);

            return dictionary;
        }

        public void executeGoBack()
        {
            (BindingContext as IDInformationViewModel).BackCommand.Execute(null);
        }
    }
}

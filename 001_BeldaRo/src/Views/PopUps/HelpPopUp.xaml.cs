/*
 * Drives a help popup sized to the current main page. It fills its labels from the localized
 * resources and routes taps to a language toggle, a FAQ page in the browser, a chat popup, the
 * phone dialer, an email draft, and a close that asks for a rating. The language toggle writes the
 * shared "Language" preference, which the FAQ handler reads back to pick a localized page. The
 * toggle then relabels the popup and broadcasts the change. The chat, FAQ, email and close
 * handlers dismiss the popup before acting, while the call and language handlers leave it open.
 */
using BeldaRo.Localization;
using Microsoft.AppCenter.Analytics;
using System;
using System.Globalization;
using System.Threading;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPopUp : Xamarin.CommunityToolkit.UI.Views.Popup
    {

        public static string TAG = "Modal :: ModalHelp";

        public HelpPopUp()
        {
            this.InitializeComponent();
           
            double mainWith = App.Current.MainPage.Width;
            double mainHeigth = App.Current.MainPage.Height;

            // The size is read once from the main page: 40 units narrower and 50 shorter, so a 400
            // by 800 page gives 360 by 750.
            Size = new Size(mainWith - 40, mainHeigth - 50);
            Content.Background = Brush.Transparent;
            // Fills the labels in the current resource culture before any toggle happens.
            UpdateControls();
        }

        private void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            Analytics.TrackEvent($"{TAG}-ChangeLanguageImageTapped");

            // Only an exact stored en-US switches to Spanish; an unset preference reads as en-MX,
            // so the first tap on a fresh install switches to English.
            if (Preferences.Get("Language", "en-MX") == "en-US")
            {
                Preferences.Set("Language", "es-MX");

                App.CurrentLanguage = new CultureInfo("es-MX");
                AppResources.Culture = new CultureInfo("es-MX");
                Thread.CurrentThread.CurrentCulture = new CultureInfo("es-MX");
                // Both branches set the same four things (preference, App.CurrentLanguage,
                // resource culture and the calling thread's culture), then send a
                // CultureChangedMessage with an empty message name carrying the new code.
                MessagingCenter.Send<object, CultureChangedMessage>(this, string.Empty, new CultureChangedMessage("es-MX"));
            }
            else
            {
                Preferences.Set("Language", "en-US");
                App.CurrentLanguage = new CultureInfo("en-US");
                AppResources.Culture = new CultureInfo("en-US");
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                MessagingCenter.Send<object, CultureChangedMessage>(this, string.Empty, new CultureChangedMessage("en-US"));
            }

            Preferences.Set("LastRequest", "");
            // Relabels after the resource culture changes, so the popup's own text switches at
            // once; the two string messages that follow reach subscribers keyed on those sender
            // and message names.
            UpdateControls();
            MessagingCenter.Send<string>("FromAllPages", "ChangeLanguage");
            MessagingCenter.Send<string>("FromAllPages2", "ChangeLanguage2");
        }

        private void UpdateControls()
        {
            Analytics.TrackEvent($"{TAG}-UpdateControls");

            //Actualizamos Labels
            LanguageToChangeLabel.Text = AppResources.LanguageToChange;

            NeedHelp_Label.Text = AppResources.ModalHelp_NeedHelp;

            FequentQuestions_Label.Text = AppResources.ModalHelp_FaqTitle;
            FAQ_Label.Text = AppResources.ModalHelp_FaqButton;

            CustomService_Label.Text = AppResources.ModalHelp_CustomerServiceLabel;
            Hours_Label.Text = AppResources.ModalHelp_HoursOfOperationLabel;
            CHAT_Label.Text = AppResources.ModalHelp_Chat;

            CALLUS_Label.Text = AppResources.ModalHelp_Phone;

            EMAILUS_Label.Text = AppResources.ModalHelp_Email;
        }

        async void FAQTapped(object sender, System.EventArgs e)
        {
            // The popup closes before the link opens.
            Dismiss(null);
            var url = string.Empty;
            // Reads the preference the language toggle writes; anything but en-US, including an
            // unset value, gets the Spanish page.
            if (Preferences.Get("Language", "en-MX") == "en-US")
                url = "https://www.moneytransfer.example/en/about-us/faq";
            else
                url = "https://www.moneytransfer.example/es/about-us/faq";

            await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
        }

        async void ChatTapped(object sender, System.EventArgs e)
        {
            Dismiss(null);
            // The chat popup is shown through this popup's Navigation right after this one is
            // dismissed.
            Navigation.ShowPopup(new ChatPopUp());
        }

        private void CallTapped(object sender, System.EventArgs e)
        {
            // The popup stays open while the dialer launches.
            PhoneDialer.Open("18005550100");
        }

        private async void EmailTapped(object sender, System.EventArgs e)
        {
            Dismiss(null);
            var subject = "";
            var body = "";
            // Subject and body are empty, so only the recipient is filled in.
            await Email.ComposeAsync(subject, body, "support@moneytransfer.example");
        }

        private void TapGestureRecognizer_Tapped_1(object sender, System.EventArgs e)
        {
            // Steps run in a fixed order: the closed event is sent first, then the popup closes,
            // and only then is the rating asked for.
            Analytics.TrackEvent($"{TAG}-Closed");
            Dismiss(null);
            Rate();
        }

        /// <summary>
        /// Asks for a rating: opens the app's page in the store, where it is rated.
        /// </summary>
        private async void Rate()
        {
            // Rate returns void, so the close handler does not wait for the store to open.
            await Helpers.OpenStore.OpenStoreForUpdate();
        }
    }
}

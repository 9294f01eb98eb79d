/*
 * Code-behind for the "More" menu page. The constructor links the XAML-created view model to this
 * page's navigation and hooks an Appearing handler. Each time the page appears, that handler fills
 * the GPS fields from AppShell, subscribes to language-change messages, adjusts iOS bottom
 * padding, runs the view model's OnAppearing and refreshes the localized labels. OnDisappearing
 * removes the subscription and resets the shell colours. Edits to the GPS fields write back to
 * AppShell.Latitude and AppShell.Longitude, and tap handlers push the developer notification and
 * GPS pages.
 */
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using BeldaRo.CustomForms;
using BeldaRo.Controls;
using BeldaRo.Data;
using BeldaRo.Features.Notifications;
using BeldaRo.ViewModels;
using Microsoft.AppCenter.Crashes;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MorePage : ContentPage
    {
        public MorePage()
        {
            InitializeComponent();
            ((MoreViewModel)this.BindingContext).Navigation = this.Navigation;
            AttachEventhandlers();
            // The shell takes white with the theme blue once, at construction; leaving restores it.
            Shell.SetBackgroundColor(AppShell.Current, Color.White);
            Shell.SetForegroundColor(AppShell.Current, (Color)Xamarin.Forms.Application.Current.Resources["Blue"]);
        }
        void UpdateControls(object s = null)
        {
            // When no language preference is saved, "en-MX" is used.
            string Idioma = Preferences.Get("Language", "en-MX");
            bool isEnglish = Idioma == "en-US";

            #region " Encabezado "
            HeaderNav.Title = BeldaRo.Localization.AppResources.More_Title_Page;
            #endregion

            this.L1.Text = BeldaRo.Localization.AppResources.More_MenuSection_Account;
            this.L2.Text = BeldaRo.Localization.AppResources.ManageProfile_TitleOption;
            this.L3.Text = BeldaRo.Localization.AppResources.More_MenuItems_ManagePaymentOptions;
            this.L4.Text = BeldaRo.Localization.AppResources.More_MenuItems_ChangePassword;
            this.L5.Text = BeldaRo.Localization.AppResources.More_MenuItems_SignOut;
            this.L6.Text = BeldaRo.Localization.AppResources.More_MenuSection_Security;
            this.L8.Text = BeldaRo.Localization.AppResources.More_MenuItems_SecurityTips;
            this.L9.Text = BeldaRo.Localization.AppResources.More_MenuSection_Legal;
            this.L10.Text = BeldaRo.Localization.AppResources.More_MenuItems_UserAgreement;
            this.L11.Text = BeldaRo.Localization.AppResources.More_MenuItems_Consent;
            this.L12.Text = BeldaRo.Localization.AppResources.More_MenuItems_Privacy;
            this.L13.Text = BeldaRo.Localization.AppResources.More_MenuItems_LegalNotices;
            this.L14.Text = BeldaRo.Localization.AppResources.More_MenuItems_Accessibility;
            this.L15.Text = BeldaRo.Localization.AppResources.More_MenuItems_Licenses;
            this.L18.Text = BeldaRo.Localization.AppResources.App_Version;
            this.L19.Text = BeldaRo.Localization.AppResources.More_MenuItems_Delete_Account;
            this.UpdateYourAppTitle.Text = Localization.AppResources.Update_Your_App;
            // The update version from GlobalValues fills the placeholder in the localized
            // template.
            this.UpdateAvailable.Text = String.Format(Localization.AppResources.Version_Update, GlobalValues.UpdateVersionNumber); 

            // In mock-service mode L16 gets a temporary label; otherwise L16 and L17 are both
            // hidden.
            bool useMockService = Preferences.Get("UseMockService", false);
            if (useMockService)
            {
                this.L16.Text = Localization.AppResources.More_Tmp_Label;
            }
            else
            {
                this.L16.IsVisible = false;
                this.L17.IsVisible = false;
            }

            // The pattern match skips the biometric refresh instead of throwing when the binding
            // context is a different type.
            if (this.BindingContext is MoreViewModel mvm)
            {
                mvm.UpdateTypeBiometric();
            }
        }
        void AttachEventhandlers()
        {
            this.Appearing += (sender, e) =>
            {
                // Setting these Text values may raise the TextChanged handlers below, which write
                // the same values back to AppShell.
                this.GPSGrid.IsVisible = false;
                this.GPSLatitude.Text = AppShell.Latitude.ToString();
                this.GPSLongitude.Text = AppShell.Longitude.ToString();

                // The subscription is renewed on every appearance; the matching Unsubscribe in
                // OnDisappearing stops handlers from piling up across visits.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", s => {
                    this.UpdateControls();
                });

                if (this.BindingContext is MoreViewModel mvm)
                {
                    try
                    {
                        this.HeaderNav.UseSafeArea = (this.On<iOS>().UsingSafeArea());
                        var valorPadding = this.Padding;

                        if (this.Padding.Bottom == 0 && Device.RuntimePlatform == "iOS")
                        {
                            this.Padding = new Thickness(0, 0, 0, (this.On<iOS>().UsingSafeArea()) ? AppShell.PaddingBottomFooter : 0);
                        }
                        this.On<iOS>().SetUseSafeArea(false);

                        mvm.OnAppearing();
                        // The labels are localized before the header lookups below. A failure in
                        // those lookups therefore cannot leave the text untranslated.
                        this.UpdateControls();



                        // FindByName returns null if the header has no element with that name. The
                        // width assignments then throw, and the catch below handles the exception.
                        View mycontent = this.HeaderNav.Content;
                        Label lblTitle = mycontent.FindByName("Label_Title") as Label;
                        Label lblHelp = mycontent.FindByName("Label_Help") as Label;

                        lblTitle.WidthRequest = 50;
                        lblHelp.WidthRequest = 40;
                        lblHelp.HorizontalOptions = LayoutOptions.CenterAndExpand;
                        lblHelp.HorizontalTextAlignment = TextAlignment.Center;
                    }
                    catch (Exception ex)
                    {
                        // Any exception in this block goes to App Center instead of crashing the
                        // page; the steps after the failing line are skipped.
                        Crashes.TrackError(ex);
                    }
                }
            };
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
            // Shell colours are reset each time the page is left.
            Shell.SetBackgroundColor(AppShell.Current, Color.FromRgba(0, 104 / 255.0, 183 / 255.0, 0.1));
            Shell.SetForegroundColor(AppShell.Current, Color.FromRgba(0, 104, 183, 1));
        }
        private async void Switch_Toggled(object sender, ToggledEventArgs e)
        {
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Pushes the developer notifications page onto this page's navigation stack.
            await Navigation.PushAsync(new DevNotificationsPage());
        }

        private async void GPS_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new GPSPage());
        }

        private void GPSLatitude_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A blank or whitespace-only entry is stored as "0". For example, clearing the field
            // sets AppShell.Latitude to "0". Any other text is stored unparsed.
            if (!string.IsNullOrWhiteSpace(GPSLatitude.Text))
                AppShell.Latitude = this.GPSLatitude.Text;
            else
                AppShell.Latitude = "0";
        }

        private void GPSLongitude_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Follows the same rule as latitude: blank input becomes "0", and any other text is
            // passed through unchanged.
            if (!string.IsNullOrWhiteSpace(GPSLongitude.Text))
                AppShell.Longitude = this.GPSLongitude.Text;
            else
                AppShell.Longitude = "0";

        }
    }
}

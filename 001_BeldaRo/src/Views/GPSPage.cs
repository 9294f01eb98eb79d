/*
 * Shows a localized GPS notice page. Its texts are reloaded from AppResources each time the page
 * appears and whenever a language-change message arrives, and the view model gets the page's
 * navigation and is told when the page appears.
 */
using BeldaRo.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using BeldaRo.DependencyServices;
using BeldaRo.Localization;
using BeldaRo.Controls;
using Microsoft.AppCenter.Analytics;

namespace BeldaRo.Views
{
    public partial class GPSPage : ContentPage
    {
        public GPSPage()
        {
            Analytics.TrackEvent(TAG + "-Constructor");
            // InitializeComponent must run first so the binding context exists, because the cast
            // below throws if it is not a GPSViewModel.
            InitializeComponent();

            ((GPSViewModel)BindingContext).Navigation = this.Navigation;
            AttachEventhandlers();
        }

        private void AttachEventhandlers(bool showAsPopup = false)
        {
            Analytics.TrackEvent(TAG + "-AttachEventhandlers");
            Appearing += (sender, e) =>
            {
                // This subscription runs inside the Appearing handler, so it is made again on
                // every appearance.
                MessagingCenter.Subscribe<string>("FromAllPages2", "ChangeLanguage2", s =>
                {
                    UpdateControls();
                });

                if (this.BindingContext is GPSViewModel viewModel)
                {
                    // The header copies the page's iOS safe-area setting before the page stops
                    // applying it, so only the header keeps the inset.
                    Header.UseSafeArea = On<iOS>().UsingSafeArea();
                    On<iOS>().SetUseSafeArea(false);
                    UpdateControls();

                    viewModel.OnAppearing();
                }
            };
        }

        private void UpdateControls(object s = null)
        {
            Analytics.TrackEvent(TAG + "-UpdateControls");
            L0.Text = AppResources.GPS_Title;
            L1.Text = AppResources.GPS_Label_1;
            S1.Text = AppResources.GPS_Label_2_P1;
            S2.Text = AppResources.GPS_Label_2_P2;
            S3.Text = AppResources.GPS_Label_2_P3;
            L2.Text = AppResources.GPS_Label_3;
            L3.Text = AppResources.GPS_Label_4;
            
            // The skip label is filled only when location services are off.
            if (DependencyService.Get<IGpsDependencyService>().IsGpsEnable())
            {
                ContinuarBtn.Text = AppResources.UnhandledError_Stay_Label;
            }
            else
            {
                ContinuarBtn.Text = AppResources.GPS_Enalbe_Location_Service;
                SkipLabel.Text = AppResources.Onboarding_SkipButton;
            }            
        }

        protected override void OnDisappearing()
        {
            Analytics.TrackEvent(TAG + "-OnDisappearing");
            base.OnDisappearing();
        }
    }
}

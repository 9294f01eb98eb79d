/*
 * When the page appears with a ValidateWireTransferViewModel as its binding context, it refreshes
 * its controls, sets the iOS safe area, status bar and button padding, and then calls the view
 * model's OnAppearing; exceptions are reported to App Center instead of being thrown.
 */
using BeldaRo.Platform;
using BeldaRo.ViewModels;
using Microsoft.AppCenter.Crashes;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace BeldaRo.Views
{
    public partial class ValidateWireTransferPage : ContentPage
    {
        public static string TAG = "ValidateWireTransferPage";
        protected override async void OnAppearing()
        {
            try
            {
                // ChangeLanguage is subscribed in the Appearing handler of the main part.
                if (BindingContext is ValidateWireTransferViewModel model)
                {
                    UpdateControls(null);

                    // The header copies the page's safe-area setting before it is switched off
                    // below, so the header keeps the value the page had.
                    header.UseSafeArea = Page.UsingSafeArea(On<iOS>());
                    if (Device.RuntimePlatform == "iOS")
                    {
                        DependencyService.Get<IDeviceStatusBarService>().SetColorFontStatusBar(StatusBarColor.Black);
                        Padding = new Thickness(0, 0, 0, 0);
                        WrappBtns.Padding = new Thickness(0, 0, 0, 35);
                        WrappBtns2.Padding = new Thickness(0, 0, 0, 35);
                    }
                    Page.SetUseSafeArea(On<iOS>(), false);
                    model.OnAppearing();
                }
            }
            catch (Exception ex)
            {
                // In an async void method an uncaught exception cannot be awaited by the caller,
                // so it is recorded here instead.
                Crashes.TrackError(ex);
            }
        }
    }
}

/*
 * Runs the first-launch onboarding carousel, or skips it and goes home on any later launch. The
 * constructor makes that choice and, only for a first launch, wires the Appearing handler. Each
 * appearance subscribes to language-change messages and refreshes the texts, and disappearing
 * drops that subscription. Tapping the language image toggles between English and Spanish, then
 * reloads the carousel and puts it back at the position kept in AppShell. The item-changed handler
 * keeps that position, the last-step flag, the button text and the button visibility in step.
 */
using Microsoft.AppCenter.Analytics;
using System;
using System.Globalization;
using BeldaRo.Enums;
using BeldaRo.Localization;
using BeldaRo.Models;
using BeldaRo.Platform;
using BeldaRo.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Page = Xamarin.Forms.Page;

namespace BeldaRo.Views
{
    public partial class OnBoardingPage : ContentPage
    {
        public OnBoardingViewModel vm;
        /// <summary>
        /// Set only while UpdateControls runs, so item-changed events raised by reloading the
        /// carousel do not overwrite the shared carousel position.
        /// </summary>
        public bool isChangeLanguageInProcess;

        public OnBoardingPage()
        {           
            InitializeComponent();            

            vm = new OnBoardingViewModel();
            BindingContext = vm;

            // Onboarding is skipped if either Xamarin.Essentials or the app's own preference says
            // this is not the first launch; a missing preference key defaults to true and counts
            // as a first launch.
            if (!VersionTracking.IsFirstLaunchEver || !Preferences.Get("IsFirstLaunchEver", true))
            {
                AppShell.IsFirstLaunch = false;
                vm.navigateHome();
                // Returning here leaves the event handlers unattached, so this page never
                // subscribes to language changes.
                return;
            }
            else
            {
                AppShell.IsFirstLaunch = true;
                // The flag is cleared as soon as onboarding is shown, so the next launch skips it
                // even if the user never finishes.
                Preferences.Set("IsFirstLaunchEver", false);
                vm.Navigation = Navigation;
                AttachEventhandlers();
            }
        }

        void AttachEventhandlers()
        {
            Analytics.TrackEvent(TAG + $"-AttachEventHandlers");
            // Runs on every appearance, so the subscription is added again each time;
            // OnDisappearing removes it to balance that.
            this.Appearing += delegate
            {
                MessagingCenter.Subscribe<string>(
                    "FromAllPages",
                    "ChangeLanguage",
                    (s) =>
                    {
                        UpdateControls();
                    });
                UpdateControls();
                OnBoardingViewModel onBoardingVM = BindingContext as OnBoardingViewModel;
                if (onBoardingVM != null)
                {
                    onBoardingVM.IsLastStep = false;

                    DependencyService.Get<IDeviceStatusBarService>().SetColorFontStatusBar(StatusBarColor.Black);
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        DependencyService.Get<IDeviceStatusBarService>().SetBGStatusBar(false);
                    }

                    // Manual padding is applied only while the safe area is still on, and the next
                    // line turns it off, so the padding takes the place of the platform inset.
                    if (Device.RuntimePlatform == Device.iOS && On<iOS>().UsingSafeArea())
                    {
                        Padding = new Thickness(0, AppShell.PaddingTopHeader, 0, AppShell.PaddingBottomFooter);
                    }

                    On<iOS>().SetUseSafeArea(false);
                    onBoardingVM.OnAppearing();
                }
            };
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Analytics.TrackEvent(TAG + $"-ChangeLanguageImageTapped");
            if (BindingContext is OnBoardingViewModel)
            {
                // The default "en-MX" is not "en-US", so when no language is saved the first tap
                // switches to en-US.
                string currentLangPreferences = Preferences.Get("Language", "en-MX");
                if (currentLangPreferences == "en-US")
                {
                    Preferences.Set("Language", "es-MX");
                    App.CurrentLanguage = new CultureInfo("es-MX");
                    AppResources.Culture = new CultureInfo("es-MX");
                    System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("es-MX");
                    MessagingCenter.Send<object, CultureChangedMessage>(this, string.Empty,
                        new CultureChangedMessage("es-MX"));
                }
                else
                {
                    Preferences.Set("Language", "en-US");
                    App.CurrentLanguage = new CultureInfo("en-US");
                    AppResources.Culture = new CultureInfo("en-US");
                    System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                    MessagingCenter.Send<object, CultureChangedMessage>(this, string.Empty,
                        new CultureChangedMessage("en-US"));
                }
                Preferences.Set("LastRequest", "");
                UpdateControls();
            }
        }

        /// <summary>
        /// Rewrites every localized label, chooses Close or Next from IsLastStep, and rebuilds the
        /// carousel items in the current culture before restoring the saved position.
        /// </summary>
        void UpdateControls(object s = null)
        {
            isChangeLanguageInProcess = true;
            Analytics.TrackEvent(TAG + $"-UpdateControls");
            HelpLabel.Text = AppResources.Transfer_HelpLabel;
            LanguageToChangeLabel.Text = AppResources.LanguageToChange;
            LanguageGreenLabel.Text = AppResources.LanguageToChange;
            SkipButton.Text = AppResources.Onboarding_SkipButton.ToUpper();
            ((OnBoardingViewModel)BindingContext).TxtNextCloseBtn =
                ((OnBoardingViewModel)BindingContext).IsLastStep ? AppResources.OnBoarding_Close.ToUpper() : AppResources.Transfer_NextButton.ToUpper();

            ((OnBoardingViewModel)BindingContext).LoadCarouselItems();

            // The item reload can move the carousel, so the position saved before the reload is
            // put back here.
            carrusel.Position = AppShell.CarruselPosition;

            MessagingCenter.Send(this, "UpdateControls");
            isChangeLanguageInProcess = false;
        }

        void CarouselView_CurrentItemChanged(object sender, Xamarin.Forms.CurrentItemChangedEventArgs e)
        {
            var current = (OnboardingCarouselItem)e.CurrentItem;
            // IndexOf gives -1 when the item is not in the list, for example a null item while the
            // items are being replaced.
            int pos = ((OnBoardingViewModel)BindingContext).CarouselItems.IndexOf(current);
            if (!isChangeLanguageInProcess)
            {
                // On a -1 index the previous position is kept rather than stored.
                AppShell.CarruselPosition = ((OnBoardingViewModel)BindingContext).CarouselItems.IndexOf(current) >= 0 ?
                    ((OnBoardingViewModel)BindingContext).CarouselItems.IndexOf(current) : AppShell.CarruselPosition;
            }

            if (pos >= 0)
            {
                ((OnBoardingViewModel)BindingContext).CurrentCarouselItem = current;
                // pos is only acted on when it is a valid index, so (pos - 1) == 1 holds only at index 2;
                // reaching it marks the last step and turns the button into Close, and any other
                // index restores Next.
                if ((pos - 1) == 1)
                {
                    ((OnBoardingViewModel)BindingContext).IsLastStep = true;
                    ((OnBoardingViewModel)BindingContext).TxtNextCloseBtn = AppResources.OnBoarding_Close.ToUpper();
                }
                else
                {
                    ((OnBoardingViewModel)BindingContext).IsLastStep = false;
                    ((OnBoardingViewModel)BindingContext).TxtNextCloseBtn = AppResources.Transfer_NextButton.ToUpper();
                }
            }

            // A null current item matches no case, so both buttons keep their previous visibility.
            switch (current?.ButtonType)
            {
                case ButtonType.Skip:
                    NextCloseBtn.IsVisible = true;
                    SkipButton.IsVisible = true;
                    break;
                case ButtonType.Close:
                    NextCloseBtn.IsVisible = true;
                    SkipButton.IsVisible = false;
                    break;
                case ButtonType.None:
                    NextCloseBtn.IsVisible = false;
                    SkipButton.IsVisible = true;
                    break;
            }
        }
    }
}

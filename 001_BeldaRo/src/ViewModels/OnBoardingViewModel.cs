/*
 * Runs the onboarding carousel of three localized slides. Next moves CurrentCarouselItem to the
 * following slide until IsLastStep is true. After that, both Next and Skip turn the status bar
 * font white and call navigateHome, which records "IsInUS" and goes to AboutPage only when the GPS
 * check passes. OnAppearing sets the status bar font to black while the carousel is shown.
 */
using System;
using System.Collections.ObjectModel;

using Acr.UserDialogs;

using BeldaRo.Abstractions;
using BeldaRo.Localization;
using BeldaRo.Models;
using BeldaRo.Platform;
using BeldaRo.Utils;
using BeldaRo.Views;

using Microsoft.AppCenter.Analytics;

using Xamarin.CommunityToolkit.Extensions;
using BeldaRo.Views.PopUps;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;

namespace BeldaRo.ViewModels
{
    public class OnBoardingViewModel : BaseViewModel
    {
        private ObservableCollection<OnboardingCarouselItem> carouselItems;

        private bool isLastStep;

        private OnboardingCarouselItem _currentCarouselItem;

        /// <summary>
        /// The upper-cased Next label is computed once, when the instance is created.
        /// </summary>
        private string _txtNextCloseBtn = AppResources.Transfer_NextButton.ToUpper();

        public static string TAG = "OnBoardingViewModel";
        public Command SkipCommand { get; set; }
        public Command NextCommand { get; set; }

        public Command HelpCommand { get; set; }

        public string TxtNextCloseBtn
        {
            get => _txtNextCloseBtn;
            set => SetProperty(ref _txtNextCloseBtn, value);
        }

        public ObservableCollection<OnboardingCarouselItem> CarouselItems
        {
            get => carouselItems;
            set => SetProperty(ref carouselItems, value);
        }

        public bool IsLastStep
        {
            get => isLastStep;
            set => SetProperty(ref isLastStep, value);
        }


        public OnboardingCarouselItem CurrentCarouselItem
        {
            get => _currentCarouselItem;
            set => SetProperty(ref _currentCarouselItem, value);
        }

        public OnBoardingViewModel()
        {
            Analytics.TrackEvent(TAG + "-Constructor");

            try
            {
                // Slides are loaded before the commands are created. LoadCarouselItems catches its
                // own exceptions, so the commands are still created if it fails.
                LoadCarouselItems();

                SkipCommand = new Command(() => SkipCommandExecute());

                NextCommand = new Command(() => NextCommandExecute());

                HelpCommand = new Command(() => HelpCommandExecute());

                
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public void HelpCommandExecute()
        {
            try
            {
                Navigation.ShowPopup(new HelpPopUp());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public void LoadCarouselItems()
        {
            Analytics.TrackEvent(TAG + "-LoadCarouselItems");

            try
            {
                // The whole collection is assigned through the property setter, so a change
                // notification is raised. Only the third slide is marked with ButtonType.Close.
                CarouselItems = new ObservableCollection<OnboardingCarouselItem>
                {
                    new OnboardingCarouselItem(AppResources.Onboarding_StepOneTitle, AppResources.Onboarding_StepOneDetails, "img_slide_1.png"),

                    new OnboardingCarouselItem(AppResources.Onboarding_StepTwoTitle, AppResources.Onboarding_StepTwoDetails, "img_slide_2.png"),

                    new OnboardingCarouselItem(AppResources.Onboarding_StepThreeTitle, AppResources.Onboarding_StepThreeDetails, "img_slide_3.png") { ButtonType = Enums.ButtonType.Close }
                };

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public void OnAppearing()
        {
            // The status bar font is black while onboarding is shown. Next and Skip switch it to
            // white before leaving.
            DependencyService.Get<IDeviceStatusBarService>().SetColorFontStatusBar(StatusBarColor.Black);

            Analytics.TrackEvent(TAG + "-OnAppearing");
        }


        private async void load()
        {
            // The tracking permission is requested only on iOS, and only when its current status
            // is not Granted.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                var service = DependencyService.Get<IAppTrackingTransparencyPermission>();
                // If no IAppTrackingTransparencyPermission implementation is registered, the
                // permission step is skipped.
                if (service != null)
                {
                    var status = await service.CheckStatusAsync();
                    if (status != PermissionStatus.Granted)
                    {
                        // RequestAsync is not awaited, and the user's answer arrives through the
                        // callback.
                        service.RequestAsync(s =>
                        {
                            OnTrackingPermissionAnswered(s);
                        });
                    }
                }
            }
        }

        private void OnTrackingPermissionAnswered(PermissionStatus status)
        {
        }

        /// <summary>
        /// Navigates to the next page.
        /// </summary>
        public void NextCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-NextCommandExecute");

            try
            {
                // IsLastStep is never set in this class. It decides whether Next advances the
                // carousel or leaves onboarding.
                if (!IsLastStep)
                {
                    // The current slide is located by IndexOf, so index 0 moves to slide 1. A null
                    // CurrentCarouselItem gives -1, so i + 1 selects slide 0.
                    int i = CarouselItems.IndexOf(CurrentCarouselItem);
                    CurrentCarouselItem = CarouselItems[i + 1];
                }
                else
                {
                    DependencyService.Get<IDeviceStatusBarService>().SetColorFontStatusBar(StatusBarColor.White);

                    navigateHome();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public void SkipCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-SkipCommandExecute");

            try
            {           
                DependencyService.Get<IDeviceStatusBarService>().SetColorFontStatusBar(StatusBarColor.White);

                navigateHome();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async void navigateHome()
        {
            // "IsInUS" is stored before the GPS check, so it is saved even when navigation does
            // not happen.
            Xamarin.Essentials.Preferences.Set("IsInUS", true);
            // Navigation to AboutPage happens only when CheckProcessForGPS returns true. Otherwise
            // the user stays on onboarding.
            var isGPSEnabled = await GPSValidation.CheckProcessForGPS(Navigation);
            if (isGPSEnabled)
            {
                await Shell.Current.GoToAsync("//AboutPage");
            }
        }
    }
}

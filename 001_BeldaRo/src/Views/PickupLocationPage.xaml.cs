/*
 * Code-behind for the pickup location step of a flow; it passes the payer and navigation flags to
 * the view model that the XAML supplies as BindingContext. Each time the page appears, it listens
 * for language changes, reloads localized texts and branch results, marks header step 4 and sets
 * up the iOS bottom inset. Disappearing removes the listener and notifies the view model. Back
 * handling for IBackPage goes to the view model's BackCommand.
 */
using Acr.UserDialogs;
using BeldaRo.Controls;
using BeldaRo.Data.Payer.PayerOutput;
using BeldaRo.Localization;
using BeldaRo.Models;
using BeldaRo.ViewModels;
using BeldaRo.Views.Interface;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickupLocationPage : ContentPage, IBackPage
    {
        public static string TAG = "PickupLocationPage";
        /// <summary>
        /// BindingContext is cast directly, so the XAML must create a PickupLocationViewModel
        /// during InitializeComponent, or the cast throws. The loading dialog is hidden here, once
        /// the page is built.
        /// </summary>
        public PickupLocationPage(PayerOutput payer, bool fromValidateInfo = false, int? level = null)
        {
            Analytics.TrackEvent(TAG + "-Constructor");
            InitializeComponent();
            ((PickupLocationViewModel)BindingContext).Payer = payer;
            ((PickupLocationViewModel)BindingContext).Navigation = Navigation;
            ((PickupLocationViewModel)BindingContext).FromValidateInfo = fromValidateInfo;
            ((PickupLocationViewModel)BindingContext).Level = level;
            AttachEventhandlers();
            UserDialogs.Instance.HideLoading();

        }

        /// <summary>
        /// Reruns the branch search and reassigns every label from AppResources, so after a
        /// language switch the texts follow the current culture.
        /// </summary>
        void UpdateControls(object s = null)
        {
            ((PickupLocationViewModel)BindingContext).SearchBranches();
            // Toolbar Title assignation
            header.Title = AppResources.PickupLocations_Title;
            branchOptions.Text = AppResources.PickupLocations_BranchOptions;
            LoadMoreButton.Text = AppResources.PickupLocations_LoadMore;
            SkipButton.Text = AppResources.Common_BackButton;
            NextBtn.Text = AppResources.Common_NextButton;
            ((PickupLocationViewModel)BindingContext).SearchBranches();
        }

        void AttachEventhandlers()
        {
            Analytics.TrackEvent(TAG + "-AttachEventHandlers");
            this.Appearing += (sender, e) =>
            {
                // The subscriber key is the string "FromAllPages", and Disappearing unsubscribes
                // with the same key.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
                {
                    UpdateControls();
                });
                if (this.BindingContext is PickupLocationViewModel viewModel)
                {
                    UpdateControls();
                    header.CurrentStep = 4;
                    // Reads the iOS safe-area setting before it is switched off below.
                    header.UseSafeArea = On<iOS>().UsingSafeArea();
                    // Runs only while the bottom padding is still zero, so the footer inset is
                    // added once and is not added again on later appearances.
                    if (this.Padding.Bottom == 0 && Device.RuntimePlatform == Device.iOS)
                    {
                        this.Padding = new Thickness(0, 0, 0, On<iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0);
                    }
                    On<iOS>().SetUseSafeArea(false);
                    viewModel.OnAppearing();
                }
            };

            this.Disappearing += (sender, e) =>
            {
                MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
                if (this.BindingContext is PickupLocationViewModel viewModel)
                {
                    viewModel.OnDisappearing();
                }
            };
        }

        /// <summary>
        /// Builds a new dictionary on each call with both back-handling flags set to false.
        /// </summary>
        public Dictionary<string, bool> isDefaultGoBack()
        {
            Dictionary<string, bool> resultDictionary = new Dictionary<string, bool>
            {
                { "defaultGoBack", false},
                { "exceptionGoBack", false}
            };
            return resultDictionary;
        }

        /// <summary>
        /// Runs the view model's BackCommand with a null parameter.
        /// </summary>
        public void executeGoBack()
        {
            ((PickupLocationViewModel)BindingContext).BackCommand.Execute(null);
        }
    }
}

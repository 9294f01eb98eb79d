/*
 * Code-behind for a page showing routing-number check images and texts. It hands the page's
 * Navigation to its view model and localizes images and labels on each appearance and on every
 * "ChangeLanguage" message. On iOS it adjusts safe-area handling. It also forwards appearing and
 * disappearing to the view model, and routes back navigation to the view model's BackCommand.
 */
using System;
using System.Collections.Generic;
using Global.InputForms;
using BeldaRo.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoutingNumberPage : ContentPage, Interface.IBackPage
    {
        public RoutingNumberPage()
        {
            InitializeComponent();

            // The view model comes from the XAML, so this must run after InitializeComponent.
            var viewModel = BindingContext as RoutingNumberViewModel;
            viewModel.Navigation = Navigation;

            AttachEventhandlers();
        }

        void AttachEventhandlers()
        {
            Appearing += delegate (object sender, EventArgs e)
            {
                // The string payload is ignored; any "ChangeLanguage" message from "FromAllPages"
                // reapplies the localized images and texts.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
                {
                    UpdateControls();
                });

                // Only an exact "en-US" selects the English images; the "en-MX" default or any
                // other value selects the "_es" variants.
                PassportImg.Source = Preferences.Get("Language", "en-MX") == "en-US" ? "RoutingCheckOne" : "RoutingCheckOne_es";
                LicenseImg.Source = Preferences.Get("Language", "en-MX") == "en-US" ? "RoutingCheckTwo" : "RoutingCheckTwo_es";

                UpdateControls();

                if (BindingContext is RoutingNumberViewModel viewModel)
                {
                    header.UseSafeArea = On<iOS>().UsingSafeArea();
                    // Bottom padding is set only while it is still zero, and only when safe area
                    // was on; otherwise the padding is zero.
                    if (this.Padding.Bottom == 0 && Device.RuntimePlatform == Device.iOS)
                    {
                        Padding = new Thickness(0d, 0d, 0d, On<iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0);
                    }
                    On<iOS>().SetUseSafeArea(false);
                    viewModel.OnAppearing();
                }
            };

            Disappearing += delegate (object sender, EventArgs e)
            {
                if (BindingContext is RoutingNumberViewModel viewModel)
                {
                    viewModel.OnDisappearing();
                }
            };
        }

        void UpdateControls(object s = null)
        {
            PassportImg.Source = Preferences.Get("Language", "en-MX") == "en-US" ? "RoutingCheckOne" : "RoutingCheckOne_es";
            LicenseImg.Source = Preferences.Get("Language", "en-MX") == "en-US" ? "RoutingCheckTwo" : "RoutingCheckTwo_es";
            
            header.Title = Localization.AppResources.CheckInfo_Title;
            L1.Text = Localization.AppResources.CheckInfo_MainTitle;
            L2.Text = Localization.AppResources.CheckInfo_SubTitle;
            L3.Text = Localization.AppResources.CheckInfo_CheckOne;
            L4.Text = Localization.AppResources.CheckInfo_CheckTwo;
        }

        /// <summary>
        /// Returns a new dictionary on each call, with both flags set to false.
        /// </summary>
        public Dictionary<string, bool> isDefaultGoBack()
        {
            var conditions = new Dictionary<string, bool>();
            conditions.Add("defaultGoBack", false);
            conditions.Add("exceptionGoBack", false);
            return conditions;
        }

        public void executeGoBack()
        {
            var back = (RoutingNumberViewModel)this.BindingContext;
            // The command receives null as its parameter.
            back.BackCommand.Execute(null);
        }
    }
}

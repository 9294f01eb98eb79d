/*
 * Code-behind for a home page that reacts to app-wide MessagingCenter messages, page appearance
 * and scrolling. The constructor subscribes to reload, control-update, own-function and redirect
 * messages, hooks an Appearing handler, hands Navigation to the AboutViewModel and caches the
 * grid's third row. UpdateControls rewrites localized texts and may refresh the last transactions.
 * The scroll handler and the Appearing handler share _isScrolled to collapse the header block once
 * and restore it. Tap handlers forward to view-model commands.
 */
using Acr.UserDialogs;
using BeldaRo.Controls;
using BeldaRo.Localization;
using BeldaRo.ViewModels;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using Xamanimation;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Application = Xamarin.Forms.Application;
using NavigationPage = Xamarin.Forms.NavigationPage;
using ScrollView = Xamarin.Forms.ScrollView;

namespace BeldaRo.Views
{
    public partial class AboutPage : ContentPage
    {

        #region Properties
        /// <summary>
        /// Index 2 of GridPpal's rows. Reassigned in Reload because a second InitializeComponent
        /// call builds new elements. The scroll handler resizes its height.
        /// </summary>
        private RowDefinition _lastRowDefinition;
        /// <summary>
        /// True while the header elements are translated upward. Cleared by scrolling back to the
        /// top or by Appearing, so each direction animates only once.
        /// </summary>
        private bool _isScrolled;
        #endregion

        #region Constructors
        public AboutPage()
        {
            // Failures are reported to Crashes instead of thrown, so a page that fails here can be
            // left with _lastRowDefinition unset.
            try
            {
                Analytics.TrackEvent(TAG + "-Constructor");
                InitializeComponent();
                NavigationPage.SetHasNavigationBar(this, false);

                MessagingCenter.Subscribe<AppShell>(this, "ReloadView", Reload);

                AttachEventhandlers();

                MessagingCenter.Subscribe<OnBoardingPage>(this, "UpdateControls", UpdateControls);

                // The string literal is the subscriber here, not this page. Messages named
                // "ABOUTPAGE" with a string sender pass that sender to ExecuteOwnFunction.
                MessagingCenter.Subscribe<string>("ExecuteOwnFunction", "ABOUTPAGE", (s) => { ExecuteOwnFunction(s); });

                MessagingCenter.Subscribe<string>("Redirect", "RedirectStartTransfer", (s) => { RedirectStartTransfer(s); });

                ((AboutViewModel)BindingContext).Navigation = Navigation;

                // Assumes the grid defines at least three rows.
                _lastRowDefinition = GridPpal.RowDefinitions[2];

            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Rebuilds the XAML tree, then re-applies the navigation bar setting and Navigation, and
        /// re-caches the row from the new grid.
        /// </summary>
        private void Reload(object obj)
        {
            Analytics.TrackEvent(TAG + "-Reload");
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            if (BindingContext is AboutViewModel viewModel)
            {
                viewModel.Navigation = Navigation;
            }
            _lastRowDefinition = GridPpal.RowDefinitions[2];
        }

        /// <summary>
        /// Runs the same TransferCommand as the send button, but without the loading dialog or the
        /// color change.
        /// </summary>
        private void RedirectStartTransfer(object s = null)
        {
            if (BindingContext is AboutViewModel viewModel)
            {
                viewModel.TransferCommand.Execute(null);
            }
        }

        /// <summary>
        /// Async void. Texts set before the await change at once, and the rest wait for
        /// SetIsGpsEnabled. Last transactions reload only when the user is logged in and the view
        /// model's GetLastTransferFinished is true.
        /// </summary>
        private async void UpdateControls(object s = null)
        {
            Header.Title = "";

            Analytics.TrackEvent(TAG + "-UpdateControls");

            TransfersTitleLb.Text = AppResources.LastTransfers;
            SendMoneyToLabel.Text = AppResources.Home_SendMoneyToAuthenticated;

            await ((AboutViewModel)BindingContext).SetIsGpsEnabled();
            SendMoneyText.Text = AppResources.Home_SendMoneyAuthenticatedButton;
            // The accessibility name and help text copy the visible localized text, so screen
            // readers announce the same words.
            SendMoneyText.SetValue(AutomationProperties.NameProperty, AppResources.Home_SendMoneyAuthenticatedButton);
            SendMoneyText.SetValue(AutomationProperties.HelpTextProperty, AppResources.Home_SendMoneyAuthenticatedButton);

            RecipientsLabel.Text = AppResources.Home_RecipientsButton;
            SeeMoreTransfersButton.Text = AppResources.Home_SeeMore;
            BestRatesLabel.Text = AppResources.Home_BestRatesToday;
            BestRatesOptionLabel.Text = AppResources.Home_BestRates_Options;
            SignInOrSignUpButton.Text = AppResources.SignInOrSignUp;
            if (AppShell.IsLogged && ((AboutViewModel)BindingContext).GetLastTransferFinished)
            {
                ((AboutViewModel)BindingContext).GetLastTransactions();
            }
        }

        private void ExecuteOwnFunction(string s = null)
        {
            // Comparison ignores case, so "aboutpage" or "AboutPage" both trigger the loading
            // dialog and ReloadControls.
            if (s.ToUpper().Equals("ABOUTPAGE"))
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                if (BindingContext is AboutViewModel viewModel)
                {
                    viewModel.ReloadControls();
                }
            }
        }

        private void AttachEventhandlers()
        {
            Analytics.TrackEvent(TAG + "-AttachEventHandlers");
            // Runs on every appearance, and only acts when the binding context is an
            // AboutViewModel.
            Appearing += (sender, e) =>
            {
                MessagingCenter.Subscribe<string>("FromAllPages2", "ChangeLanguage2", (s) =>
                {
                    UpdateControls();
                });
                if (BindingContext is AboutViewModel viewModel)
                {
                    UpdateControls();
                    // The page's own safe area is switched off a few lines below. Later
                    // appearances therefore read false here and, on iOS, get the 55-unit bottom
                    // margin.
                    Header.UseSafeArea = this.On<iOS>().UsingSafeArea();
                    if (Header.UseSafeArea && Device.RuntimePlatform == "iOS")
                        ContentSigninBtn.Margin = new Thickness(0, 0, 0, 0);
                    else if (Device.RuntimePlatform == "iOS")
                        ContentSigninBtn.Margin = new Thickness(0, 0, 0, 55);
                    this.On<iOS>().SetUseSafeArea(false);
                    viewModel.OnAppearing();
                    // Resets the translations instantly, without animation, so the page reappears
                    // expanded after logout or a collapsed scroll.
                    if (!AppShell.IsLogged || _isScrolled)
                    {
                        _isScrolled = false;
                        gradient.TranslationY = 0;
                        LayoutRecipients.TranslationY = 0;
                        GridSendMoneyBtn.TranslationY = 0;
                        LayoutTransfers.TranslationY = 0;
                    }
                    // At rest the transfers list takes taps, as the scroll handler leaves it.
                    LayoutTransfers.IsEnabled = true;
                }
            };
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
        }
        #endregion

        #region Eventhandlers
        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            Analytics.TrackEvent(TAG + "-ScrollViewScrolled");
            var scroll = (ScrollView)sender;
            // Animation lengths in milliseconds: 400 on iOS, 500 elsewhere.
            var velocity = Device.RuntimePlatform == "iOS" ? Convert.ToUInt32(400) : Convert.ToUInt32(500);
            // Animates only for a logged-in user with at least one recipient.
            if (AppShell.IsLogged && ((AboutViewModel)BindingContext).Recipients != null && ((AboutViewModel)BindingContext).Recipients.Count > 0)
            {
                // Collapses when ScrollY is above 120 and at most 855. For example, at 130 the
                // elements move up 110 to 125 units and the last row becomes the transfers height
                // plus 160. At 900 nothing happens.
                if ((int)scroll.ScrollY > 120 && (int)scroll.ScrollY <= 855 && _isScrolled == false)
                {
                    _isScrolled = true;
                    gradient.TranslateTo(0, -125, velocity);
                    LayoutRecipients.TranslateTo(0, -120, velocity);
                    GridSendMoneyBtn.TranslateTo(0, -120, velocity);
                    LayoutTransfers.TranslateTo(0, -110, velocity);
                    _lastRowDefinition.Height = new GridLength(LayoutTransfers.Height + 160);
                }
                else if ((int)scroll.ScrollY == 0 && _isScrolled == true)
                {
                    LayoutTransfers.IsEnabled = false;
                    _isScrolled = false;
                    _lastRowDefinition.Height = GridLength.Auto;
                    LayoutTransfers.IsEnabled = true;
                    gradient.TranslateTo(0, 0, velocity);
                    LayoutRecipients.TranslateTo(0, 0, velocity);
                    GridSendMoneyBtn.TranslateTo(0, 0, velocity);
                    LayoutTransfers.TranslateTo(0, 0, velocity);
                }
            }
        }

        private void Recipient_Tapped(object sender, EventArgs e)
        {
            // The tap parameter must be a boxed long, or the cast throws.
            var beneficiaryId = (long)((TappedEventArgs)e).Parameter;
            ((AboutViewModel)BindingContext).BeneficiaryLastWireCommand.Execute(beneficiaryId);
        }

        private void BtnSendTapped_Tapped(object sender, EventArgs e)
        {
            // The loading dialog is shown before the button is recolored with the "FunGreen3"
            // resource and the transfer command runs.
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            ((AboutViewModel)BindingContext).BtnSendColor = (Color)Application.Current.Resources["FunGreen3"];
            ((AboutViewModel)BindingContext).TransferCommand.Execute(null);
        }
        #endregion

    }
}

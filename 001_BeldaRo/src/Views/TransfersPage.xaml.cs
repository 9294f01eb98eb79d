/*
 * Xamarin.Forms page for the transfers list. It shows a loading dialog on construction, hands the
 * page's Navigation to its view model, and sets tab-bar visibility and the header's back button
 * from constructor flags. On each appearance it refreshes the localized labels, reloads items
 * through LoadItemsCommand, applies iOS safe-area padding and calls the view model's OnAppearing.
 * A one-time layout handler copies the container height onto the transfer stack and list.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using BeldaRo.Localization;
using BeldaRo.ViewModels;
using Acr.UserDialogs;

namespace BeldaRo.Views
{
    public partial class TransfersPage : ContentPage
    {
        public TransfersPage()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            // The view model cast below needs BindingContext to be set during InitializeComponent;
            // if it is null, the property access throws.
            InitializeComponent();
            (BindingContext as TransfersPageViewModel).Navigation = Navigation;
            Shell.SetTabBarIsVisible(this, true);
            AttachEventhandlers();
        }


        /// <summary>
        /// Ensures StackLayout_LayoutChanged copies heights only on the first layout pass.
        /// </summary>
        bool IsLayout = false;
        /// <summary>
        /// Passing an explicit null for either flag makes .Value throw InvalidOperationException.
        /// </summary>
        public TransfersPage(bool? fromHold = false, bool? withShell = false)
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            InitializeComponent();
            (BindingContext as TransfersPageViewModel).Navigation = Navigation;
            if (!withShell.Value)
            {
                Shell.SetTabBarIsVisible(this, false);
            } else  {
                Shell.SetTabBarIsVisible(this, true);
            }
            // fromHold hides the tab bar even when withShell is true.
            if (fromHold.Value)
            {
                header.Image = "ic_arrow_left.png";
                header.CloseCommand = (BindingContext as TransfersPageViewModel).BackCommand;
                Shell.SetTabBarIsVisible(this, false);
            }
            AttachEventhandlers();
        }

        /// <summary>
        /// Runs on every appearance and on each ChangeLanguage message, so labels follow the
        /// current culture and items reload each time.
        /// </summary>
        void UpdateControls(object s = null)
        {
            //Literal
            header.Title = AppResources.Transfer_Title;
            transferNotFound1.Text = AppResources.Transfer_NotFound_T1;
            transferNotFound2.Text = AppResources.Transfer_NotFound_T2;
            transferNotFound3.Text = AppResources.Transfer_NotFound_T3;
            var viewModel1 = BindingContext as TransfersPageViewModel;
            if (viewModel1 != null)
                viewModel1.LoadItemsCommand.Execute(null);
        }

        void AttachEventhandlers()
        {
            Appearing += (sender, e) =>
            {
                // A new subscription is added on every Appearing event.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
                {
                    UpdateControls();
                });
                UpdateControls();
                var viewModel = BindingContext as TransfersPageViewModel;
                if (viewModel != null)
                {
                    header.UseSafeArea = On<iOS>().UsingSafeArea();
                    // The Padding.Bottom == 0 check keeps the footer padding from being reapplied
                    // on later appearances.
                    if (Padding.Bottom == 0 && Device.RuntimePlatform == "iOS")
                    {
                        Padding = new Thickness(0, 0, 0, On<iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0);
                    }
                    // The safe area is read into the header first and then disabled, so later
                    // reads of UsingSafeArea return false.
                    On<iOS>().SetUseSafeArea(false);
                    viewModel.OnAppearing();
                }
            };

            Disappearing += (sender, e) =>
            {
                var viewModel = BindingContext as TransfersPageViewModel;
                if (viewModel != null)
                {
                    viewModel.OnDisappearing();
                }
            };
        }

        /// <summary>
        /// The sender is cast to StackLayout, so any other sender throws InvalidCastException.
        /// </summary>
        void StackLayout_LayoutChanged(object sender, EventArgs e)
        {
            if (!IsLayout)
            {
                IsLayout = true;
                var container = (StackLayout)sender;
                var position = container.Height;
                StackTransfers1.HeightRequest = position;
                ListTransfers1.HeightRequest = position;
            }
        }
    }
}

/*
 * Code-behind for a notifications page. The constructor gives the bound view model the page's
 * Navigation. OnAppearing subscribes to a language-change message that refreshes the header title
 * and two labels, and OnDisappearing unsubscribes it. On iOS, safe-area handling moves from the
 * page to the header and a bottom padding. Back navigation goes through the view model's
 * BackCommand.
 */
using System;
using System.Collections.Generic;
using BeldaRo.Controls;
using BeldaRo.ViewModels;
using BeldaRo.Views.Interface;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsPage : ContentPage, IBackPage
    {
        public NotificationsPage()
        {
            // The cast below expects BindingContext to already be a NotificationsViewModel once
            // the XAML has loaded.
            InitializeComponent();
            ((NotificationsViewModel)BindingContext).Navigation = Navigation;

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
            {
                UpdateControls();
            });

            Header.UseSafeArea = this.On<iOS>().UsingSafeArea();
            // The zero check stops repeated appearances from re-adding the footer padding; this
            // padding and the header replace the page's own safe area, which is switched off
            // below.
            if (this.Padding.Bottom == 0 && Device.RuntimePlatform == Device.iOS)
            {
                this.Padding = new Thickness(0, 0, 0, this.On<iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0);
            }
            this.On<iOS>().SetUseSafeArea(false);

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Each OnAppearing subscribes again, so a hidden page does not react to language
            // changes.
            MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
        }
        private void UpdateControls(object s = null)
        {
            Header.Title = Localization.AppResources.Accessibility_Common_BackButton;
            L1.Text = Localization.AppResources.Notifications_Empty;
            L2.Text = Localization.AppResources.Notifications_Label_Alert;
        }

        #region IBackPage
        /// <summary>
        /// Both flags false: the shell leaves back to executeGoBack, which closes the page as the
        /// header's close does.
        /// </summary>
        public Dictionary<string, bool> isDefaultGoBack()
        {
            var property = new Dictionary<string, bool>
            {
                { "defaultGoBack", false },
                { "exceptionGoBack", false }
            };
            return property;
        }

        public void executeGoBack()
        {
            ((NotificationsViewModel)BindingContext).BackCommand.Execute(null);
        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Acr.UserDialogs;
using BeldaRo.Views.Interface;

namespace BeldaRo.Views
{
    public partial class ErrorPage : ContentPage, IBackPage
    {
        public ErrorPage()
        {
            // This must run first, because it creates browser, which the following lines use.
            InitializeComponent();

            // Get Width & Height of the Main Page and Set to Webview
            double width = Application.Current.MainPage.Width;
            // Width and Height are -1 until the main page has been laid out. This relies on it
            // being sized already.
            double height = Application.Current.MainPage.Height;

            // Headers = 50 Pixels.
            browser.HeightRequest = height - 50;
            // These values replace the 500 set in the XAML. For example, a 400x800 page gives a
            // web view of 360x750.
            browser.WidthRequest = width - 40;

            // Chatclose
            browser.RegisterAction(async (data) =>
            {
                // Native Event for HTML Button.
                await Shell.Current.GoToAsync("..");
            });

            // Dismiss Loading.
            UserDialogs.Instance.HideLoading();
        }

        protected override void OnAppearing()
        {
            // Receive Language Changed Message.
            base.OnAppearing();

            MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
            {
                UpdateControls();
            });
        }

        protected override void OnDisappearing()
        {
            // Remove Language Changed Message Subscription.
            base.OnDisappearing();

            // This matches the subscribe in OnAppearing, so repeated appearances don't stack
            // handlers.
            MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
        }

        // Update Language Controls.
        void UpdateControls(object s = null) { }

        void Close_Tapped(object sender, EventArgs e)
        {
            executeGoBack();
        }

        #region IBackPage
        /// <summary>
        /// Both flags false: the shell leaves back to executeGoBack, which leaves the chat as its
        /// close does.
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

        public async void executeGoBack()
        {
            await Shell.Current.GoToAsync("..");
        }
        #endregion
    }
}

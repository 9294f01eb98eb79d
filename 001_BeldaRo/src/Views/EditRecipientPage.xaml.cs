/*
 * Code-behind for a page that edits one recipient. It keeps the receiver id given at construction
 * and hands the page's Navigation to the view model. On each appearance it refreshes the localized
 * labels, adjusts the iOS safe-area padding and asks the view model to load that receiver's
 * details. While the page is visible it relabels itself on language-change messages. Back
 * navigation goes to the view model's BackCommand.
 */
using System.Collections.Generic;
using BeldaRo.Localization;
using BeldaRo.Views.Interface;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditRecipientPage : ContentPage, IBackPage
    {
        /// <summary>
        /// Kept as given and passed to LoadReceiverDetails on every appearance, so details reload
        /// each time the page is shown.
        /// </summary>
        private object _receiverId;
        public EditRecipientPage(object receiverId)
        {
            InitializeComponent();
            _receiverId = receiverId;
            ((ViewModels.EditRecipientViewModel)BindingContext).Navigation = this.Navigation;
        }

        /// <summary>
        /// The parameter is unused. Every text is read from AppResources, so calling this again
        /// after a language switch relabels the page.
        /// </summary>
        void UpdateControls(object s = null)
        {
            Header.Title = AppResources.Accessibility_TransferSummary_EditRecipientButton;

            L1.Text = AppResources.NickName;
            L2.Text = AppResources.FullName;
            L3.Text = AppResources.Address;
            L4.Text = AppResources.Phone;
            L5.Text = AppResources.EditRecipient_Delete;

            nicknameEntry.Placeholder = AppResources.RecipientNickname_PlaceHolder;
            NextBtn.Text = AppResources.Save_Changes;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscribed here and removed in OnDisappearing, so only a visible page reacts to
            // language changes.
            MessagingCenter.Subscribe<string>($"FromAllPages", "ChangeLanguage", (s) => { UpdateControls();                 });
            UpdateControls();

            Header.UseSafeArea = On<iOS>().UsingSafeArea();

            // Once the bottom padding is nonzero, later appearances skip this, so the footer
            // padding is not added again.
            if (Padding.Bottom == 0 && Device.RuntimePlatform == Device.iOS)
            {
                Padding = new Thickness(0, 0, 0, (On<iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0));          
            }
            // The lines above read the page's safe-area setting before this call switches it off.
            On<iOS>().SetUseSafeArea(false);
            ((ViewModels.EditRecipientViewModel)BindingContext).LoadReceiverDetails(_receiverId);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<string>($"FromAllPages", "ChangeLanguage");
        }

        #region IBackPage
        /// <summary>
        /// Both flags are reported false.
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
            ((ViewModels.EditRecipientViewModel)BindingContext).BackCommand.Execute(null);
        }
        #endregion
    }
}

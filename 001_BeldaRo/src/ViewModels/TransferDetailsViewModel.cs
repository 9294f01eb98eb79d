/*
 * View-model state and commands for one transfer's details screen. OnAppearing stores the
 * transfer, and its PinNumber keys each later API call: LoadDetails fills RecipientDetail,
 * ViewReceiptCommandExecute fetches the receipt and shows it in a popup, and NotifyCommandExecute
 * fetches a notice and opens the share sheet. The fetching methods wrap their work in a loading
 * dialog that is hidden in a finally block. Failures are reported to App Center Crashes rather
 * than rethrown, and the remaining commands handle back navigation, help and calling.
 */
using System;
using System.Linq;
using Acr.UserDialogs;
using BeldaRo.Data;
using BeldaRo.Data.Recipients.NotifyOutput;
using BeldaRo.Data.Senders.TransactionDetailOutput;
using BeldaRo.Localization;
using BeldaRo.Platform;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamanimation;
using Xamarin.Essentials;
using Xamarin.Forms;
using NavigationExtensions = Xamarin.CommunityToolkit.Extensions.NavigationExtensions;

namespace BeldaRo.ViewModels
{
    public class TransferDetailsViewModel : BaseViewModel
    {
        /// <summary>
        /// Prefix for Analytics event names, for example
        /// "TransferDetailsViewModel-BackCommandExecute".
        /// </summary>
        public static string TAG = "TransferDetailsViewModel";

        public Command HelpCommand { get; set; }

        public Command BackCommand { get; set; }

        public Command NotifyCommand { get; set; }

        public Command ViewReceiptCommand { get; set; }

        public Command CallUsCommand { get; set; }

        private bool fromHomePage;
        /// <summary>
        /// Back navigation reads CurrentTransfer.FromHomePage, not this property.
        /// </summary>
        public bool FromHomePage
        {
            get { return fromHomePage; }
            set
            {
                SetProperty(ref fromHomePage, value);
            }
        }

        private bool isAnalysingStatus;

        /// <summary>
        /// IsVoidStatusException normally copies the value set here, except for a void transfer. If
        /// StatusName contains "void" or "anulado" in any letter case and StatusId is 10, it is
        /// forced to true. For example, with status "Voided" and id 10, setting false leaves this
        /// property false but IsVoidStatusException true.
        /// </summary>
        public bool IsAnalysingStatus
        {
            get { return isAnalysingStatus; }
            set
            {
                SetProperty(ref isAnalysingStatus, value);
                if (CurrentTransfer is not null)
                    if ((CurrentTransfer.StatusName.ToLower().Contains("void") || CurrentTransfer.StatusName.ToLower().Contains("anulado")) && CurrentTransfer.StatusId == 10)
                    {
                        IsVoidStatusException = true;
                        return;
                    }
                IsVoidStatusException = value;

            }
        }

        private bool isVoidStatusException;
        /// <summary>
        /// In this class it is only written from the IsAnalysingStatus setter.
        /// </summary>
        public bool IsVoidStatusException
        {
            get { return isVoidStatusException; }
            set { SetProperty(ref isVoidStatusException, value); }
        }

        /// <summary>
        /// Starts as an empty transfer, so the bindings have an object before OnAppearing supplies
        /// the real one.
        /// </summary>
        private TransferViewModel currentTransfer = new TransferViewModel();
        public TransferViewModel CurrentTransfer
        {
            get { return currentTransfer; }
            set
            {
                SetProperty(ref currentTransfer, value);
            }
        }

        private TransactionDetailOutput recipientDetail;
        public TransactionDetailOutput RecipientDetail
        {
            get { return recipientDetail; }
            set { SetProperty(ref recipientDetail, value); }
        }

        /// <summary>
        /// Caches the receipt text, so a receipt that loaded once is not requested again for this
        /// view model.
        /// </summary>
        private string receiptOutput;
        public string ReceiptOutput
        {
            get { return receiptOutput; }
            set
            {
                SetProperty(ref receiptOutput, value);
            }
        }

        /// <summary>
        /// Hides any loading dialog still showing when this screen's view model is created.
        /// </summary>
        public TransferDetailsViewModel()
        {
            try
            {
                HelpCommand = new Command(() => HelpCommandExecute());
                BackCommand = new Command(() => BackCommandExecute());
                NotifyCommand = new Command(() => NotifyCommandExecute());
                ViewReceiptCommand = new Command(() => ViewReceiptCommandExecute());
                CallUsCommand = new Command(() => CallUsCommandExecute());

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Must run before LoadDetails and the receipt or notify commands, because they read
        /// CurrentTransfer.PinNumber.
        /// </summary>
        public void OnAppearing(TransferViewModel transfer)
        {
            try
            {
                CurrentTransfer = transfer;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Declared async void, so callers cannot await it and its exceptions are handled here.
        /// </summary>
        public async void LoadDetails()
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

                var language = App.CurrentLanguage;
                var isUS = Preferences.Get("Language", "en-MX");

                // The language code is English only when the "Language" preference is exactly
                // "en-US". Any other value, including the default "en-MX", sends Spanish.
                var detail = await RestApiClient.SendersApiService.GetTransferDetails("YOUR_APP_TOKEN", Preferences.Get("BearerToken", ""), CurrentTransfer.PinNumber, null, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                // A null response keeps the previous RecipientDetail instead of clearing it.
                if (detail != null)
                {
                    RecipientDetail = detail;
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                UserDialogs.Instance.HideLoading();
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        public async void ViewReceiptCommandExecute()
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                // A fetch that returned null leaves the cache empty, so the next tap tries the
                // server again.
                if (ReceiptOutput is null)
                {
                    string result = await RestApiClient.WireApiService.GetReceipt("YOUR_APP_TOKEN", Preferences.Get("BearerToken", ""), CurrentTransfer.PinNumber, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                    ReceiptOutput = result;
                }
                // A failure to show the popup is tracked here, so it is logged apart from a
                // failure to fetch the receipt.
                try
                {
                    NavigationExtensions.ShowPopup(Navigation, new ReceiptPopup(ReceiptOutput));
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                }

            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                UserDialogs.Instance.HideLoading();
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Opens the device dialer with a fixed number. Errors, such as a device without phone
        /// support, are tracked and not shown to the user.
        /// </summary>
        public async void CallUsCommandExecute()
        {
            try
            {

                PhoneDialer.Open("15555550100");
            }
            catch (Exception e)
            {


                Crashes.TrackError(e);

            }
        }

        /// <summary>
        /// Asks the user to pick an English or Spanish notice through an action sheet. The choice
        /// becomes 1 or 2 in the GetNotify call, separate from the last argument, which follows the
        /// app's language preference.
        /// </summary>
        public async void NotifyCommandExecute()
        {
            try
            {
                NotifyOutput result = new NotifyOutput();
                var answer = await UserDialogs.Instance.ActionSheetAsync(AppResources.Transfer_Notify, AppResources.Transfer_Notify_Cancel, null, null, AppResources.Transfer_Notify_EN, AppResources.Transfer_Notify_ES);

                // The comparison is case-insensitive. Cancel matches neither option, so nothing is
                // fetched.
                if (answer.ToLower() == AppResources.Transfer_Notify_EN.ToLower())
                {
                    try
                    {

                        var bearerToken = Preferences.Get("BearerToken", "");
                        result = await RestApiClient.RecipientsApiService.GetNotify("YOUR_APP_TOKEN", Preferences.Get("BearerToken", ""), CurrentTransfer.PinNumber, 1, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                        if (result != null)
                        {
                            // The server's notice is shared as plain text through the platform
                            // share sheet.
                            var request = new ShareTextRequest { Text = result.Notice.ToString(), Title = AppResources.TransferConfirmation_NotifyRecipientButton };
                            await Share.RequestAsync(request);
                        }
                    }
                    catch (Exception e)
                    {
                        Crashes.TrackError(e);
                    }
                    // Stops here so the Spanish branch is not tested after the English one has
                    // run.
                    return;
                }

                if (answer.ToLower() == AppResources.Transfer_Notify_ES.ToLower())
                {
                    try
                    {
                        result = await RestApiClient.RecipientsApiService.GetNotify("YOUR_APP_TOKEN", Preferences.Get("BearerToken", ""), CurrentTransfer.PinNumber, 2, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                        if (result != null)
                        {
                            var request = new ShareTextRequest { Text = result.Notice.ToString(), Title = AppResources.TransferConfirmation_NotifyRecipientButton };
                            await Share.RequestAsync(request);
                        }
                    }
                    catch (Exception e)
                    {
                        Crashes.TrackError(e);
                    }
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Transfers opened from the home page go to the absolute "//AboutPage" route. Otherwise
        /// the status bar text is set to black, and every stack page whose type name is exactly
        /// "TransferDetails" is removed.
        /// </summary>
        public async void BackCommandExecute()
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

                Analytics.TrackEvent(TAG + "-BackCommandExecute");
                if (CurrentTransfer.FromHomePage)
                {
                    await Shell.Current.GoToAsync("//AboutPage");
                    return;
                }
                // Iterates over a copy because RemovePage changes the live navigation stack during
                // the loop.
                var pages = Navigation.NavigationStack.ToList();
                var deviceStatus = DependencyService.Get<IDeviceStatusBarService>();
                deviceStatus.SetColorFontStatusBar(StatusBarColor.Black);
                if (pages != null)
                {
                    foreach (var page in pages)
                    {
                        if (page != null
                            && page.GetType().Name.Equals("TransferDetails"))
                        {
                            Navigation.RemovePage(page);
                        }
                    }
                    return;
                }
                await Shell.Current.GoToAsync("..");
            }
            catch (Exception e)
            {

                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// The event is logged before the popup is opened, so it is recorded even if showing the
        /// popup fails.
        /// </summary>
        public void HelpCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-HelpCommandExecute");
            try
            {
                NavigationExtensions.ShowPopup(Navigation, new HelpPopUp());
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
    }
}

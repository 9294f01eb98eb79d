/*
 * Backs the page shown after a transfer is sent. OnAppearing loads the local transaction record
 * named by the stored PreparationId, converts it for display, and copies the PIN from GlobalValues
 * into PinNumber. The commands that read the PIN (notify, receipt, details) depend on that step
 * having run first. Close resets the send flow and empties the navigation stack. Notify and
 * receipt call the API with the PIN; details lists today's transfers and opens the one whose PIN
 * matches. Shared state lives in static AppShell flags and GlobalValues.PinNumber, which Close
 * clears.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using BeldaRo.Abstractions;
using BeldaRo.Data;
using BeldaRo.Data.Recipients.NotifyOutput;
using BeldaRo.Data.Senders.TransactionsOutput;
using BeldaRo.Data.SQLite;
using BeldaRo.DependencyServices;
using BeldaRo.Helpers.SQLite;
using BeldaRo.Localization;
using BeldaRo.Models;
using BeldaRo.Platform;
using BeldaRo.Utils;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Crashes;
using Refit;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaRo.ViewModels.Confirmation
{
    public class TransferConfirmationViewModel : BaseViewModel
    {
        /// <summary>
        /// Every API call in this class passes this as its first argument, ahead of the bearer
        /// token read from Preferences.
        /// </summary>
        private const string SendTokenApps = "YOUR_SEND_TOKEN_APPS";

        public Command HelpCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command ViewTransferDetailsCommand { get; set; }
        public Command NotifyRecipientCommand { get; set; }
        public Command ViewReceiptCommand { get; set; }

        /// <summary>
        /// Starts as an empty object so bindings have something to read until OnAppearing replaces
        /// it with the stored record.
        /// </summary>
        private TransactionFlow sqlData = new TransactionFlow();
        public TransactionFlow SqlData { get => sqlData; set => SetProperty(ref sqlData, value); }

        private TransactionFlowConverted convertedSqlData = new TransactionFlowConverted();
        public TransactionFlowConverted ConvertedSqlData { get => convertedSqlData; set => SetProperty(ref convertedSqlData, value); }

        private bool isCancelable;
        public bool IsCancelable { get => isCancelable; set => SetProperty(ref isCancelable, value); }

        /// <summary>
        /// Filled from GlobalValues.PinNumber on each OnAppearing; notify and receipt send it to
        /// the API, and details uses it to pick one transfer out of the list. Until OnAppearing
        /// runs it is null.
        /// </summary>
        private string pinNumber;
        public string PinNumber { get => pinNumber; set => SetProperty(ref pinNumber, value); }

        private string deliveryDate;
        public string DeliveryDate { get => deliveryDate; set => SetProperty(ref deliveryDate, value); }

        private string msgToShow;
        public string MsgToShow { get => msgToShow; set => SetProperty(ref msgToShow, value); }

        /// <summary>
        /// Null until the first receipt call. ViewReceiptCommandExecute fetches only while this is
        /// null, so later taps reopen the same text without calling the API again.
        /// </summary>
        private string receiptOutput;
        public string ReceiptOutput { get => receiptOutput; set => SetProperty(ref receiptOutput, value); }

        /// <summary>
        /// The receipt the page's receipt tap opens; the same text ViewReceiptCommand fetched.
        /// </summary>
        public string Receipt => ReceiptOutput;

        /// <summary>
        /// Each command wraps an async void method, so the command starts the work and does not
        /// wait for it to finish.
        /// </summary>
        public TransferConfirmationViewModel()
        {
            HelpCommand = new Command(() => HelpCommandExecute());
            CloseCommand = new Command(() => CloseCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            ViewTransferDetailsCommand = new Command(() => ViewTransferDetailsCommandExecute());
            NotifyRecipientCommand = new Command(() => NotifyRecipientCommandExecute());
            ViewReceiptCommand = new Command(() => ViewReceiptCommandExecute());
        }

        /// <summary>
        /// The shortcut flags are cleared only when the flow was entered by shortcut. Then the
        /// order is: reset the send flow, remove the pages, clear the PIN, and go to AboutPage.
        /// </summary>
        public async void CloseCommandExecute()
        {
            if (AppShell.ShortCut)
            {
                AppShell.SendInProcess = false;
                AppShell.ShortCut = false;
            }

            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            await AppShell.resetFlowToSendMoney();
            // ToList copies the stack first, because removing pages while looping over
            // NavigationStack itself would change the collection during the loop.
            foreach (Page f in Navigation.NavigationStack.ToList())
            {
                if (f != null)
                {
                    Navigation.RemovePage(f);
                }
            }

            // Cleared so the next page that reads GlobalValues.PinNumber does not pick up this
            // transfer's PIN.
            GlobalValues.PinNumber = string.Empty;
            await Shell.Current.GoToAsync("//AboutPage");
        }

        public async void NotifyRecipientCommandExecute()
        {
            try
            {
                NotifyOutput result = new NotifyOutput();

                // The sheet returns the text of the button that was tapped. Each option is
                // compared with ToLower, so case does not matter. Any other answer, such as
                // cancel, matches neither branch and does nothing.
                string answer = await UserDialogs.Instance.ActionSheetAsync(AppResources.Transfer_Notify, AppResources.Transfer_Notify_Cancel, null, null,
                    new string[] { AppResources.Transfer_Notify_EN, AppResources.Transfer_Notify_ES });

                if (answer.ToLower() == AppResources.Transfer_Notify_EN.ToLower())
                {
                    try
                    {
                        // The fourth argument picks the notice: 1 for the English choice. The last
                        // argument is the app language, English only when the stored Language is
                        // exactly "en-US"; the default "en-MX" and every other value send Spanish.
                        result = await RestApiClient.RecipientsApiService.GetNotify(SendTokenApps, Preferences.Get("BearerToken", ""), PinNumber, 1, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                        // Only a non-null result is shared. Its Notice text becomes the share
                        // body, under the notify button's title.
                        if (result != null)
                        {
                            var text = new ShareTextRequest
                            {
                                Text = result.Notice.ToString()
                            };
                            text.Title = AppResources.TransferConfirmation_NotifyRecipientButton;

                            await Share.RequestAsync(text);
                        }
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                }
                else if (answer.ToLower() == AppResources.Transfer_Notify_ES.ToLower())
                {
                    try
                    {
                        result = await RestApiClient.RecipientsApiService.GetNotify(SendTokenApps, Preferences.Get("BearerToken", ""), PinNumber, 2, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                        if (result != null)
                        {
                            var text = new ShareTextRequest
                            {
                                Text = result.Notice.ToString()
                            };
                            text.Title = AppResources.TransferConfirmation_NotifyRecipientButton;

                            await Share.RequestAsync(text);
                        }
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Shows loading, fetches the receipt when it is not yet cached, and opens it in a
        /// ReceiptPopup. The finally block hides the loading on every path, whether it succeeded or
        /// failed.
        /// </summary>
        public async void ViewReceiptCommandExecute()
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

                // Only null triggers a fetch, so any string the API returns, even an empty one, is
                // kept and reused.
                if (ReceiptOutput == null)
                {
                    string receiptOutput = await RestApiClient.WireApiService.GetReceipt(SendTokenApps, Preferences.Get("BearerToken", ""), PinNumber, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                    ReceiptOutput = receiptOutput;
                }

                // A popup error is tracked apart from the fetch, and the cached receipt stays in
                // place for the next tap.
                try
                {
                    Navigation.ShowPopup(new ReceiptPopup(ReceiptOutput));
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Requests transfers from today onward, ordered by WireDateTime, with page size and index
        /// left null. It turns each record into a TransferViewModel and pushes TransferDetails for
        /// the one whose PIN equals PinNumber. With no records or no match, nothing opens.
        /// </summary>
        public async void ViewTransferDetailsCommandExecute()
        {
            try
            {
                // From is the device's local date formatted as yyyy-MM-dd, so the request asks for
                // transfers starting today.
                var result = await RestApiClient.SendersApiService.GetTransfers(
                    SendTokenApps, Preferences.Get("BearerToken", ""), PageSize: null, From: DateTime.Now.ToString("yyyy-MM-dd"), To: null, PageIndex: null, OrderBy: "WireDateTime", languageid: Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                var listado = new ObservableCollection<TransferViewModel>();

                // A null result throws here and lands in the general catch below.
                if (result.Records != null && result.Records.Count > 0)
                {
                    foreach (var rate in result.Records)
                    {
                        // The icon comes from the first status style whose English or Spanish
                        // description appears, ignoring case, inside the record's wireStatusDesc.
                        // For example, "paid" matches "Paid today". With no match the icon is
                        // "ic_faq". The same search runs twice, once for the check and once to
                        // read Icon. A null wireStatusDesc throws.
                        var icono = AppShell.StatusStyles.Estatus.FirstOrDefault(f => rate.wireStatusDesc.ToLower().Contains(f.WebAgentWireStatusDesc.ToLower()) || rate.wireStatusDesc.ToLower().Contains(f.WebAgentWireStatusDescES.ToLower())) == null
                            ? "ic_faq" : AppShell.StatusStyles.Estatus.FirstOrDefault(f => rate.wireStatusDesc.ToLower().Contains(f.WebAgentWireStatusDesc.ToLower()) || rate.wireStatusDesc.ToLower().Contains(f.WebAgentWireStatusDescES.ToLower())).Icon;

                        // Same search as for the icon, but it reads Color, falling back to
                        // "#B00020". Color.FromHex below parses the chosen string.
                        var color = AppShell.StatusStyles.Estatus.FirstOrDefault(f => rate.wireStatusDesc.ToLower().Contains(f.WebAgentWireStatusDesc.ToLower()) || rate.wireStatusDesc.ToLower().Contains(f.WebAgentWireStatusDescES.ToLower())) == null
                            ? "#B00020" : AppShell.StatusStyles.Estatus.FirstOrDefault(f => rate.wireStatusDesc.ToLower().Contains(f.WebAgentWireStatusDesc.ToLower()) || rate.wireStatusDesc.ToLower().Contains(f.WebAgentWireStatusDescES.ToLower())).Color;

                        // Amounts use ToString in the current culture. DateToShow uppercases the
                        // abbreviated month followed by the two-digit day.
                        listado.Add(new TransferViewModel
                        {
                            PinNumber = rate.pinNumber,
                            RecipientName = rate.recipientName,
                            OriginCurrencyCode = rate.oriCurrency,
                            OriginAmount = rate.oriAmount.ToString(),
                            DestinationAmount = rate.destAmount.ToString(),
                            DestinationCurrencyCode = rate.destCurrency,
                            Date = rate.wireDate,
                            DateToShow = rate.wireDate.ToString("MMM dd").ToUpper(),
                            ImageShowDest = "ic_help",
                            ImageShowOri = "ic_history_inactive",
                            StatusName = rate.webAgentWireStatusName,
                            ImageStatus = icono,
                            ColorStatus = Color.FromHex(color),
                        });
                    }

                    // Exact string equality with PinNumber, and the first match wins. A null
                    // PinNumber can only match records whose pin is also null.
                    var transfer = listado.Where(x => x.PinNumber == PinNumber).FirstOrDefault();
                    if (transfer != null)
                    {
                        transfer.FromHomePage = false;
                        await Navigation.PushAsync(new TransferDetails(transfer));
                    }
                }
            }
            catch (ApiException apiEx)
            {
                Crashes.TrackError(apiEx);
                UserDialogs.Instance.HideLoading();
                await HandleError.GetErrors(Navigation, apiEx.Content, false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(AppResources.Summary_Try_Again, "Error", AppResources.OutsideUsOk);
            }
        }

        /// <summary>
        /// The PreparationId preference must hold a GUID string; its empty default makes Guid.Parse
        /// throw. HideLoading runs last, after the record and PIN are in place.
        /// </summary>
        public async void OnAppearing()
        {
            var prepId = Guid.Parse(Preferences.Get("PreparationId", "").ToString());
            var transactionFlow = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
            SqlData = transactionFlow;
            ConvertedSqlData = TransactionFlowConverter.ConvertFrom(SqlData);

            // The PIN is read again on each appearance, so the commands use whatever value
            // GlobalValues held when the page last appeared.
            PinNumber = GlobalValues.PinNumber;
            UserDialogs.Instance.HideLoading();
        }

        public void OnDisappearing()
        {
        }

        /// <summary>
        /// In Shell, ".." goes back one level from the current route.
        /// </summary>
        public async void BackCommandExecute()
        {
            await Shell.Current.GoToAsync("..");
        }

        /// <summary>
        /// Popup errors are only tracked, and the user sees nothing.
        /// </summary>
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
    }
}

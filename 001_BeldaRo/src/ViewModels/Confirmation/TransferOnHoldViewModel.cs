/*
 * Backs the page shown when a sent transfer is on hold. OnAppearing loads the local transaction
 * record by the stored PreparationId and copies GlobalValues.PinNumber into an object-typed
 * PinNumber. From there the user can close the flow, call a fixed phone number, open the transfers
 * list, or open this transfer's details. Details pulls today's transfers and matches on
 * PinNumber.ToString(), so OnAppearing must have set a non-null PIN first. Close and details both
 * set the status bar font to white before leaving the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using BeldaRo.Abstractions;
using BeldaRo.Data;
using BeldaRo.Data.SQLite;
using BeldaRo.Helpers.SQLite;
using BeldaRo.Localization;
using BeldaRo.Models;
using Refit;
using Xamarin.Forms;
using Xamarin.Essentials;
using BeldaRo.Views;
using BeldaRo.Platform;
using Xamarin.CommunityToolkit.Extensions;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Crashes;

namespace BeldaRo.ViewModels.Confirmation
{
    public class TransferOnHoldViewModel : BaseViewModel
    {
        /// <summary>
        /// Passed as the first argument of the GetTransfers call, ahead of the bearer token.
        /// </summary>
        private const string SendTokenApps = "YOUR_SEND_TOKEN_APPS";

        public Command HelpCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command ViewTransferDetailsCommand { get; set; }
        public Command ViewTransfersCommand { get; set; }
        public Command CallUsCommand { get; set; }

        private TransactionFlow sqlData = new TransactionFlow();
        public TransactionFlow SqlData { get => sqlData; set => SetProperty(ref sqlData, value); }

        private TransactionFlowConverted convertedSqlData = new TransactionFlowConverted();
        public TransactionFlowConverted ConvertedSqlData { get => convertedSqlData; set => SetProperty(ref convertedSqlData, value); }

        /// <summary>
        /// Typed object, yet it only ever receives GlobalValues.PinNumber. Details compares it
        /// through ToString, so a null value throws there and lands in that method's catch.
        /// </summary>
        private object pinNumber;
        public object PinNumber { get => pinNumber; set => SetProperty(ref pinNumber, value); }

        private bool showPinNumber;
        public bool ShowPinNumber { get => showPinNumber; set => SetProperty(ref showPinNumber, value); }

        private string msgToShow;
        public string MsgToShow { get => msgToShow; set => SetProperty(ref msgToShow, value); }

        public TransferOnHoldViewModel()
        {
            HelpCommand = new Command(() => HelpCommandExecute());
            CloseCommand = new Command(() => CloseCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            ViewTransfersCommand = new Command(() => ViewTransfersCommandExecute());
            ViewTransferDetailsCommand = new Command(() => ViewTransferDetailsCommandExecute());
            CallUsCommand = new Command(() => CallUsCommandExecute());
        }

        /// <summary>
        /// Unlike the confirmation screen, this also clears SendInProcess every time, after copying
        /// the stack. It sets the status bar font to white before going to AboutPage.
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
            // Copied before any removal, because changing NavigationStack while looping over it
            // would break the loop.
            List<Page> listToRemove = Navigation.NavigationStack.ToList();
            AppShell.SendInProcess = false;
            foreach (Page f in listToRemove)
            {
                if (f != null)
                {
                    Navigation.RemovePage(f);
                }
            }

            DependencyService.Get<IDeviceStatusBarService>().SetColorFontStatusBar(StatusBarColor.White);
            GlobalValues.PinNumber = string.Empty;
            await Shell.Current.GoToAsync("//AboutPage");
        }

        public void CallUsCommandExecute()
        {
            // Opens the device dialer with this number. Xamarin.Essentials throws
            // FeatureNotSupportedException where no dialer exists.
            PhoneDialer.Open("15555550100");
        }

        /// <summary>
        /// Shows loading and then pushes a TransfersPage with true and false. This method never
        /// hides the loading itself.
        /// </summary>
        public async void ViewTransfersCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            await Navigation.PushAsync(new TransfersPage(true, false));
        }

        /// <summary>
        /// Loading is shown first and hidden on every path: after a matching details page has been
        /// pushed and awaited, when nothing matches, and in the catch.
        /// </summary>
        public async void ViewTransferDetailsCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            try
            {
                // Unlike the confirmation screen, this asks for one page of up to 100000 and tracks only the
                // error. It shows no alert on failure and handles no ApiException on its own.
                var result = await RestApiClient.SendersApiService.GetTransfers(
                    SendTokenApps, Preferences.Get("BearerToken", ""), PageSize: 100000, From: DateTime.Now.ToString("yyyy-MM-dd"), To: null, PageIndex: null, OrderBy: "WireDateTime", languageid: Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                var listado = new ObservableCollection<TransferViewModel>();

                if (result.Records != null && result.Records.Count > 0)
                {
                    foreach (var rate in result.Records)
                    {
                        // The first status style whose English or Spanish description appears,
                        // ignoring case, in wireStatusDesc supplies the icon; with none, it uses
                        // "ic_faq".
                        var icono = AppShell.StatusStyles.Estatus.FirstOrDefault(f => rate.wireStatusDesc.ToLower().Contains(f.WebAgentWireStatusDesc.ToLower()) || rate.wireStatusDesc.ToLower().Contains(f.WebAgentWireStatusDescES.ToLower())) == null
                            ? "ic_faq" : AppShell.StatusStyles.Estatus.FirstOrDefault(f => rate.wireStatusDesc.ToLower().Contains(f.WebAgentWireStatusDesc.ToLower()) || rate.wireStatusDesc.ToLower().Contains(f.WebAgentWireStatusDescES.ToLower())).Icon;

                        // Same match as above, reading Color instead; with no match the hex string
                        // is "#B00020".
                        var color = AppShell.StatusStyles.Estatus.FirstOrDefault(f => rate.wireStatusDesc.ToLower().Contains(f.WebAgentWireStatusDesc.ToLower()) || rate.wireStatusDesc.ToLower().Contains(f.WebAgentWireStatusDescES.ToLower())) == null
                            ? "#B00020" : AppShell.StatusStyles.Estatus.FirstOrDefault(f => rate.wireStatusDesc.ToLower().Contains(f.WebAgentWireStatusDesc.ToLower()) || rate.wireStatusDesc.ToLower().Contains(f.WebAgentWireStatusDescES.ToLower())).Color;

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

                    // The PIN is compared as text, so the object's ToString must give the same
                    // characters as the record's pinNumber.
                    var transfer = listado.Where(x => x.PinNumber == PinNumber.ToString()).FirstOrDefault();
                    if (transfer != null)
                    {
                        transfer.FromHomePage = false;
                        // The status bar font is set to white before the push, the same as in
                        // Close.
                        DependencyService.Get<IDeviceStatusBarService>().SetColorFontStatusBar(StatusBarColor.White);
                        await Navigation.PushAsync(new TransferDetails(transfer));
                    }
                }
                // With no record of this PIN no page is opened, so the loading goes here.
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// PreparationId must hold a GUID string; the empty default makes Guid.Parse throw before
        /// anything loads.
        /// </summary>
        public async void OnAppearing()
        {
            var prepId = Guid.Parse(Preferences.Get("PreparationId", "").ToString());
            var transactionFlow = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
            SqlData = transactionFlow;
            ConvertedSqlData = TransactionFlowConverter.ConvertFrom(SqlData);

            // Assigned from GlobalValues on each appearance; details later reads it back through
            // ToString.
            PinNumber = GlobalValues.PinNumber;
            UserDialogs.Instance.HideLoading();
        }

        public void OnDisappearing()
        {
        }

        /// <summary>
        /// Goes back one Shell route level.
        /// </summary>
        public async void BackCommandExecute()
        {
            await Shell.Current.GoToAsync("..");
        }

        /// <summary>
        /// Errors opening the help popup are only tracked.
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

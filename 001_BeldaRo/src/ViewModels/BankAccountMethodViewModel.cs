/*
 * Runs the bank-account step of a transfer. OnAppearing loads the stored transaction flow row for
 * the current preparation and starts the state list load. Next saves the account with the senders
 * API, writes it into that row and into analytics, patches the wire preparation and moves on.
 * OnAppearing must run before Next, because NextCommandExecute writes into SqlData, which
 * OnAppearing replaces with the row matching the PreparationId preference. Level and
 * FromValidateInfo are set by the caller and decide where a successful save navigates to. Back
 * removes every payment-method page from the stack, and Close either restarts the send-money flow
 * or pops one level.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using BeldaRo.Data;
using BeldaRo.Data.ConfigurationStatesOutput;
using BeldaRo.Data.Payment;
using static BeldaRo.Data.RestApiClient;
using BeldaRo.Data.SQLite;
using BeldaRo.Data.Wire.PaymentMethodInput;
using BeldaRo.Localization;
using BeldaRo.Models;
using BeldaRo.Services;
using BeldaRo.Utils;
using BeldaRo.Views;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Refit;
using Rg.Plugins.Popup.Extensions;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Microsoft.AppCenter.Crashes.Crashes;

namespace BeldaRo.ViewModels
{
    public class BankAccountMethodViewModel : BaseViewModel
    {
        /// <summary>
        /// Sent as the company identifier on every API call made in this class: states, save and
        /// patch.
        /// </summary>
        private const string CompanyId = "YOUR_COMPANY_ID";

        private int? level; //  1 = Validate Info  |  2 = Summary

        private bool fromValidateInfo;
        private bool isChecking;

        /// <summary>
        /// Starts as an empty flow so bindings have an object; OnAppearing swaps in the stored row
        /// for the current preparation.
        /// </summary>
        private TransactionFlow sqlData = new TransactionFlow();
        private ObservableCollection<StatesOutput> states = new ObservableCollection<StatesOutput>();
        private StatesOutput selectedState;

        public BankAccountMethodViewModel()
        {
            // Generic so the view can pass the filled SaveMethodInput as the command parameter.
            NextCommand = new Command<SaveMethodInput>(NextCommandExecute);
            CloseCommand = new Command(() =>
            {
                CloseCommandExecute();
            });
            HelpCommand = new Command(() =>
            {
                HelpCommandExecute();
            });
            BackCommand = new Command(() =>
            {
                BackCommandExecute();
            });
            ClickCommand = new Command(() =>
            {
                ClickCommandExecute();
            });

            LoadCommand = new Command(Load);
        }

        public Command HelpCommand { get; set; }

        /// <summary>
        /// Opens the terms page in the browser and picks one of two addresses by the Language
        /// preference: only "en-US" picks the first, and any other value, including the "en-MX"
        /// default, picks the second.
        /// </summary>
        public async void ClickCommandExecute()
        {
            try
            {
                await Browser.OpenAsync(Preferences.Get("Language", "en-MX") == "en-US" ? "https://www.remittance.example/about-us/terms" : "https://www.remittance.example/es/about-us/terms");
            }
            catch (Exception e) { TrackError(e); }
        }

        /// <summary>
        /// Saves the entered bank account and moves on. For each call the Language preference maps
        /// "en-US" to English and every other value to Spanish. Errors are split: an ApiException
        /// passes its response body to HandleError.GetErrors, and anything else shows its message
        /// in an alert. In both cases the loading dialog is hidden first.
        /// </summary>
        public async void NextCommandExecute(SaveMethodInput obj)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                // The same PreparationId goes into the save request and later into the wire patch,
                // so both refer to the transfer being prepared.
                string PreparationId = Preferences.Get("PreparationId", "");
                obj.PreparationId = PreparationId;

                string token = Preferences.Get("BearerToken", "");
                SaveMethodOutput pms = await SendersApiService.SavePaymentMethod(obj, CompanyId, token, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                // A null save result skips storing and navigation; the page stays open and only
                // the loading dialog is hidden.
                if (pms != null)
                {
                    if (FromValidateInfo)
                    {
                        AppShell.ApplyFeesAndRates = true;
                    }
                    if (AppShell.SummaryEdit)
                    {
                        // This comparison must run before SenderPaymentMethodId is overwritten
                        // below. It sets ValidateByEditigInfo when the stored id differs from
                        // GlobalValues.userPaymentMethodInfoId, and it is skipped when no bank was
                        // selected before.
                        if (SqlData != null && !string.IsNullOrWhiteSpace(SqlData.SenderSelectedBank))
                        {
                            Data.Senders.PaymentOption.PaymentOption senderPaymentMethodOldSelected = JsonConvert.DeserializeObject<Data.Senders.PaymentOption.PaymentOption>(SqlData.SenderSelectedBank);
                            AppShell.ValidateByEditigInfo = SqlData.SenderPaymentMethodId != int.Parse(GlobalValues.userPaymentMethodInfoId.ToString());
                        }
                    }

                    SqlData.SenderPaymentMethodId = int.Parse(GlobalValues.userPaymentMethodInfoId.ToString());
                    // The description keeps only the last four characters of the account number,
                    // e.g. "000123456789" gives "6789". A number shorter than four characters
                    // makes Substring throw, which ends in the general error alert.
                    SqlData.SenderSelectedBank = JsonConvert.SerializeObject(new Data.Senders.PaymentOption.PaymentOption() { Description = string.Format(AppResources.BankAccountDescription, obj.AccountNumber.Substring(obj.AccountNumber.Length - 4)), UserPaymentMethodInfoId = int.Parse(pms.UserPaymentMethodInfoId.ToString()), IsBank = true });

                    var data = new Dictionary<string, string>
                                    {
                                        { "UserPaymentMethodInfoId", pms.UserPaymentMethodInfoId.ToString() },
                                        { "BankAccountDescription", string.Format(AppResources.BankAccountDescription, obj.AccountNumber.Substring(obj.AccountNumber.Length - 4)) }
                                    };

                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Payment_method_selected", data);
                    firebaseAnalytics.LogEvent("Payment_method_selected", data);
                    BranchService.TrackEventExtraData("Payment_method_selected", "payment_Bank Account", "Bank Account ending " + obj.AccountNumber.Substring(obj.AccountNumber.Length - 4));

                    // The local flow row is written before the wire patch, so a failing patch
                    // leaves the new method stored locally, shows the error and does not navigate.
                    await App.TransactionFlowDatabase.Update(SqlData);

                    PaymentMethodInput paymentMethod = new PaymentMethodInput();
                    paymentMethod.PreparationId = PreparationId;
                    paymentMethod.UserPaymentMethodInfoId = pms.UserPaymentMethodInfoId;

                    await WireApiService.PatchPaymentMethod(CompanyId, token, paymentMethod, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                    // Coming from the normal flow always leads to validation; returning from
                    // validate info lets Level choose.
                    if (!FromValidateInfo)
                    {
                        await Navigation.PushAsync(new ValidateWireTransferPage());
                    }
                    else
                    {
                        // This branch hides the loading dialog itself before it returns.
                        UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                        // Level 2 goes on to the summary and Level 1 to validation; any other
                        // value goes back one step, as on the card screens.
                        if (Level == 2)
                        {
                            await Navigation.PushAsync(new SummaryPage());
                        }
                        else if (Level == 1)
                        {
                            await Navigation.PushAsync(new ValidateWireTransferPage());
                        }
                        else
                        {
                            await Shell.Current.GoToAsync("..");
                        }

                        UserDialogs.Instance.HideLoading();
                        return;
                    }
                }

                UserDialogs.Instance.HideLoading();
            }
            catch (ApiException e)
            {
                TrackError(e);
                UserDialogs.Instance.HideLoading();
                await HandleError.GetErrors(Navigation, e.Content, false);
            }
            catch (Exception e)
            {
                TrackError(e);
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(e.Message, "Error", AppResources.OutsideUsOk);
            }
        }

        public int? Level
        {
            get => level;
            set => SetProperty(ref level, value);
        }
        public bool FromValidateInfo
        {
            get => fromValidateInfo;
            set => SetProperty(ref fromValidateInfo, value);
        }

        public bool IsChecking
        {
            get => isChecking;
            set => SetProperty(ref isChecking, value);
        }
        public TransactionFlow SqlData
        {
            get => sqlData;
            set => SetProperty(ref sqlData, value);
        }

        public ObservableCollection<StatesOutput> States
        {
            get => states;
            set => SetProperty(ref states, value);
        }

        public StatesOutput SelectedState
        {
            get => selectedState;
            set => SetProperty(ref selectedState, value);
        }

        /// <summary>
        /// Needs the PreparationId preference to hold a GUID, because Guid.Parse throws on the
        /// empty default. The states load starts only after SqlData has been replaced.
        /// </summary>
        public async void OnAppearing()
        {
            Guid prepId = Guid.Parse(Preferences.Get("PreparationId", ""));
            TransactionFlow response = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
            SqlData = response;
            LoadCommand.Execute(null);
        }

        public Command NextCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command ClickCommand { get; set; }
        public Command LoadCommand { get; set; }

        /// <summary>
        /// Outside validate info the flow is reset and a fresh SendMoneyPage is pushed; from
        /// validate info it only goes back one level.
        /// </summary>
        public async void CloseCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            if (!FromValidateInfo)
            {
                await AppShell.resetFlowToSendMoney();
                await Shell.Current.Navigation.PushAsync(new SendMoneyPage());
            }
            else
            {
                await Shell.Current.GoToAsync("..");
            }
        }

        /// <summary>
        /// Starts loading the state list for "USA" without awaiting it.
        /// </summary>
        public async void Load()
        {
            GetStates("USA");
        }

        /// <summary>
        /// Fetches only while States is empty, so later appearances reuse the list. An empty reply
        /// leaves the current collection in place, and failures are tracked and swallowed.
        /// </summary>
        public async void GetStates(string abbr)
        {
            try
            {
                if (States.Count == 0)
                {
                    List<StatesOutput> prefix = await ConfigurationApiService.GetStates(abbr.Trim(), CompanyId, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                    if (prefix.Count > 0)
                    {
                        States = new ObservableCollection<StatesOutput>(prefix);
                    }
                }
            }
            catch (Exception e)
            {
                TrackError(e);
            }
        }

        public void OnDisappearing()
        {
        }


        public void BackCommandExecute()
        {
            // The stack is copied first so RemovePage does not change the collection being
            // enumerated.
            List<Page> stackNavigationPages = Navigation.NavigationStack.ToList();
            try
            {
                foreach (Page page in stackNavigationPages)
                {
                    if (page != null)
                    {
                        // Pages are matched by type name, so all three payment-method pages are
                        // removed at once, the current one included; renaming any of those classes
                        // stops its removal here.
                        if (page.GetType().Name.Equals("DebitCardMethodPage") || page.GetType().Name.Equals("CreditCardMethodPage") || page.GetType().Name.Equals("BankAccountMethodPage"))
                        {
                            Navigation.RemovePage(page);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                var ci = new Exception("Telbedor - Error in BankAccountMethodViewModel -> BackCommandExecute", e);
                TrackError(ci);
            }
        }

        public void HelpCommandExecute()
        {
            try
            {
                // Shows the help popup over the current page; a failure is only tracked.
                Navigation.ShowPopup(new Views.PopUps.HelpPopUp());
            }
            catch (Exception e) { TrackError(e); }
        }
    }
}

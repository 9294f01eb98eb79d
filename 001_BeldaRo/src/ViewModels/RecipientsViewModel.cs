/*
 * Lists the user's recipients and, during a transfer, turns a tapped recipient into the next step
 * of the transaction flow. LoadRecipients fills Recipients from the server, and it runs again
 * whenever an EditRecipientViewModel sends "reload". A tap goes through
 * RecipientSummaryCommandExecute, which fetches the recipient's details, rewrites the
 * RecipientInfo JSON of the flow row keyed by the PreparationId preference and saves it. It then
 * calls SelectedRecipientChanged, which reads that row back, patches the recipient on the server
 * and opens the page for the transfer type. FromTransferProcess, FromTransferProcessBK and
 * FromValidateInfo decide whether a tap does anything and where Close and the selection lead.
 */
using Acr.UserDialogs;
using BeldaRo.Data;
using BeldaRo.Data.Recipients.SavedBankAccountsOutput;
using BeldaRo.Data.Recipients.RecipientsDetails;
using BeldaRo.Data.Recipients.RecipientsOutput;
using static BeldaRo.Data.RestApiClient;
using BeldaRo.Data.User.RecipientsDetailOutput;
using BeldaRo.Localization;
using BeldaRo.Utils;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using BeldaRo.Data.Wire.RecipientPatchInput;
using Xamarin.Essentials;
using BeldaRo.Data.Wire.RecipientBankAccountPatchInput;
using BeldaRo.Data.SQLite;
using BeldaRo.Helpers.SQLite;

namespace BeldaRo.ViewModels
{
    public class RecipientsViewModel : BaseViewModel
    {
        private TransactionFlow sqlData = new TransactionFlow();
        public Command BackCommand { get; set; }
        public Command HelpCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command RecipientSummaryCommand { get; set; }
        public Command<object> EditRecipientCommand { get; set; }
        public Command NewCommand { get; set; }
        public TransactionFlow SqlData { get { return sqlData; } set { SetProperty(ref sqlData, value); } }
        bool fromTransferProcess;
        bool? fromTransferProcessBK;
        /// <summary>
        /// When FromTransferProcessBK is false, any assignment stores false, so setting true leaves
        /// false; with it null or true, the given value is stored. The check runs only at
        /// assignment, so FromTransferProcessBK must be set first.
        /// </summary>
        public bool FromTransferProcess
        {
            get
            {
                return fromTransferProcess;
            }
            set
            {
                if (FromTransferProcessBK.HasValue && !FromTransferProcessBK.Value)
                {
                    SetProperty(ref fromTransferProcess, false);
                }
                else
                {
                    SetProperty(ref fromTransferProcess, value);

                }
            }
        }
        public bool? FromTransferProcessBK { get { return fromTransferProcessBK; } set { SetProperty(ref fromTransferProcessBK, value); } }
        RecipientViewModel selectedRecipient;
        public RecipientViewModel SelectedRecipient { get { return selectedRecipient; } set { SetProperty(ref selectedRecipient, value); } }
        public ObservableCollection<RecipientViewModel> recipients;
        public ObservableCollection<RecipientViewModel> Recipients { get { return recipients; } set { SetProperty(ref recipients, value); } }
        bool fromValidateInfo;
        public bool FromValidateInfo { get { return fromValidateInfo; } set { SetProperty(ref fromValidateInfo, value); } }

        /// <summary>
        /// Prefix for analytics event names, giving for example
        /// "RecipientsViewModel-BackCommandExecute".
        /// </summary>
        public static string TAG = nameof(RecipientsViewModel);
        public RecipientsViewModel()
        {
            HelpCommand = new Command(() => HelpCommandExecute());
            CloseCommand = new Command(() => CloseCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            RecipientSummaryCommand = new Command<RecipientViewModel>((parameter) => RecipientSummaryCommandExecute(parameter));
            EditRecipientCommand = new Command<object>((parameter) => EditRecipientCommandExecute(parameter));
            NewCommand = new Command(() => NewCommandExecute());

            // Each "reload" message from an EditRecipientViewModel runs LoadRecipients again for
            // this instance.
            MessagingCenter.Subscribe<EditRecipientViewModel>(this, "reload", (s) => LoadRecipients());
        }

        /// <summary>
        /// Shows the loading dialog, then goes to the AboutPage root outside a transfer, restarts
        /// the send-money flow during a transfer that is not in validate-info, or pops back one
        /// level in validate-info.
        /// </summary>
        private async void CloseCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

            if (!FromTransferProcess)
            {
                await Shell.Current.GoToAsync("//AboutPage");

                return;
            }

            if (!FromValidateInfo)
            {
                await AppShell.resetFlowToSendMoney();
                await Shell.Current.Navigation.PushAsync(new SendMoneyPage());

                return;
            }

            await Shell.Current.GoToAsync("..");

        }

        public async void LoadRecipients()
        {
            try
            {
                // Cleared first, so when the server returns no records the list stays null instead
                // of showing the old items.
                Recipients = null;

                // The loading dialog is shown and hidden through the main thread, in the catch as
                // well.
                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                    Task.Delay(1000);
                });

                var bearerToken = Xamarin.Essentials.Preferences.Get("BearerToken", "");

                // Asks for English only when the Language preference is exactly "en-US"; the
                // default "en-MX" and every other value ask for Spanish.
                var output = await RecipientsApiService.GetRecipients("YOUR_API_SUBSCRIPTION_KEY", Preferences.Get("BearerToken", ""), 100, 1, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                if (output != null)
                {
                    var collectionItems = new ObservableCollection<RecipientViewModel>();
                    if (output.Records != null && output.Records.Count > 0)
                    {
                        foreach (var item in output.Records)
                        {
                            // The display name falls back from Nickname to FullName, and an empty
                            // image URL becomes "Frame".
                            collectionItems.Add(new RecipientViewModel
                            {
                                Id = item.RecipientId,
                                Name = string.IsNullOrEmpty(item.Nickname) ? item.FullName : item.Nickname,
                                ImageUrl = string.IsNullOrEmpty(item.ImageUrl) ? "Frame" : item.ImageUrl
                            });
                        }

                        Recipients = new ObservableCollection<RecipientViewModel>(collectionItems);
                    }
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.HideLoading();
                });
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    UserDialogs.Instance.HideLoading();
                });
            }
        }

        /// <summary>
        /// Reads the flow row that RecipientSummaryCommandExecute has just saved, so it has to run
        /// after that update.
        /// </summary>
        public async void SelectedRecipientChanged()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

            if (SelectedRecipient != null)
            {
                try
                {
                    // An empty or malformed PreparationId preference makes Guid.Parse throw; the
                    // catch tracks it and hides the dialog.
                    var sessionIdTmpGuidInformation = Guid.Parse(Preferences.Get("PreparationId", "").ToString());
                    
                    // This local variable hides the SqlData property of the same name, and the
                    // property is not changed here.
                    var SqlData = await App.TransactionFlowDatabase.Get(x => x.PreparationId == sessionIdTmpGuidInformation);
                    
                    var recipientInformation = new RecipientPatchInput
                    {
                        PreparationId = sessionIdTmpGuidInformation.ToString(),
                        RecipientId = SelectedRecipient.Id
                    };

                    // The server is told about the chosen recipient before any navigation, so a
                    // failure here skips navigation and only hides the dialog.
                    await WireApiService.UpdateRecipient("YOUR_API_SUBSCRIPTION_KEY", Preferences.Get("BearerToken", ""), recipientInformation);

                    if (SqlData != null)
                    {
                        if (!string.IsNullOrEmpty(SqlData.PreparationId.ToString()))
                        {
                            // Outside validate-info the transfer type picks the next page; in
                            // validate-info the method pops back to the screen that asked.
                            if (!FromValidateInfo)
                            {
                                switch (SqlData.TranTypeId)
                                {
                                    case 1://cash
                                        // Delivery type "W" (any case) opens the cash-pickup
                                        // form; every other value opens home delivery. A null
                                        // DeliveryType throws and is caught.
                                        if (SqlData.DeliveryType.ToUpper().Equals("W"))
                                        {
                                            await Navigation.PushAsync(new CashPickupHomeDeliveryPage(isCashPickup: true, fromValidateInfo: false, shortcut: false));
                                        }
                                        else
                                        {
                                            await Navigation.PushAsync(new CashPickupHomeDeliveryPage(isCashPickup: false, fromValidateInfo: false, shortcut: false));
                                        }
                                        break;
                                    case 3://bank
                                        await Navigation.PushAsync(new RecipientBankPage(fromValidateInfo: false));
                                        break;
                                    // Other transfer types stay on this page and only clear the
                                    // dialog.
                                    default:
                                        UserDialogs.Instance.HideLoading();
                                        break;
                                }

                                return;
                            }

                            await Shell.Current.GoToAsync("..");
                        }
                    }
                    UserDialogs.Instance.HideLoading();
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    UserDialogs.Instance.HideLoading();
                }
            }
            else
                UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Null parameters are ignored; any other value is handed to EditRecipientPage.
        /// </summary>
        public async void EditRecipientCommandExecute(object parameter)
        {
            if (parameter != null)
                await Navigation.PushAsync(new EditRecipientPage(parameter));
        }

        /// <summary>
        /// Acts only during a transfer with a non-null recipient; in every other case, including a
        /// missing flow row or an empty preparation id, it only hides the dialog.
        /// </summary>
        public async void RecipientSummaryCommandExecute(RecipientViewModel parameter)
        {
            if (FromTransferProcess)
            {
                if (parameter != null)
                {
                    UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

                    var cityTmp = string.Empty;
                    var stateTmp = string.Empty;
                    // Set here because SelectedRecipientChanged reads SelectedRecipient for the id
                    // it sends to the server.
                    SelectedRecipient = parameter;

                    var sessionIdTmpGuidInformation = Guid.Parse(Preferences.Get("PreparationId", "").ToString());

                    var SqlData = await App.TransactionFlowDatabase.Get(x => x.PreparationId == sessionIdTmpGuidInformation);

                    if (SqlData != null)
                    {
                        if (!string.IsNullOrEmpty(SqlData.PreparationId.ToString()))
                        {
                            try
                            {
                                // Uses the same language rule as LoadRecipients: English only for
                                // "en-US".
                                var output = await RecipientsApiService.GetRecipientDetail("YOUR_API_SUBSCRIPTION_KEY", Xamarin.Essentials.Preferences.Get("BearerToken", ""), parameter.Id, SqlData.PreparationId.ToString(), Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                                

                                if (output != null)
                                {
                                    // In summary-edit mode, ValidateByEditigInfo becomes true when
                                    // the tapped recipient is the one already stored; with stored
                                    // RecipientId 42, tapping 42 gives true and tapping 43 gives
                                    // false.
                                    if (AppShell.SummaryEdit && !string.IsNullOrWhiteSpace(SqlData.RecipientInfo))
                                    {
                                        var recipientTmp = JsonConvert.DeserializeObject<RecipientsDetails>(SqlData.RecipientInfo);

                                        AppShell.ValidateByEditigInfo = parameter.Id.ToString().Equals(recipientTmp.RecipientId.ToString()) ? true : false;
                                    }

                                    // Only in validate-info mode are the stored cash/home city and
                                    // state carried over; otherwise they are written back as empty
                                    // strings.
                                    if (FromValidateInfo)
                                    {
                                        var recipientAux = JsonConvert.DeserializeObject<RecipientsDetails>(SqlData.RecipientInfo);

                                        cityTmp = recipientAux.CashHomeCity;
                                        stateTmp = recipientAux.CashHomeState;
                                    }

                                    // The stored JSON is replaced as a whole with the fresh server
                                    // details. The long id goes through int.Parse of its text,
                                    // which throws OverflowException beyond the Int32 range, and
                                    // the catch below handles that. A blank CountryAbbr is stored
                                    // as "" and others are trimmed.
                                    SqlData.RecipientInfo = JsonConvert.SerializeObject(new RecipientsDetails
                                    {
                                        RecipientId = int.Parse(parameter.Id.ToString()),
                                        FullName = output.FullName,
                                        FirstName = output.FirstName,
                                        Last1 = output.Last1,
                                        Last2 = output.Last2,
                                        Country = output.Country,
                                        CountryAbbr = !string.IsNullOrEmpty(output.CountryAbbr) ? output.CountryAbbr.Trim() :"",
                                        State = output.State,
                                        City = output.City,
                                        Zip = output.Zip,
                                        Phone = output.Phone,
                                        Address = output.Address,
                                        Nickname = output.Nickname,
                                        ImageUrl = output.ImageUrl?.ToString(),
                                        CashHomeState = stateTmp,
                                        CashHomeCity = cityTmp

                                    });

                                    // Saved before SelectedRecipientChanged reads the row back
                                    // from the database.
                                    await App.TransactionFlowDatabase.Update(SqlData);

                                    // Being async void, this call returns at its first await
                                    // rather than when navigation finishes, and its own catch
                                    // handles its errors.
                                    SelectedRecipientChanged();
                                }

                            }
                            catch (Exception ex)
                            {
                                Crashes.TrackError(ex);
                                UserDialogs.Instance.HideLoading();
                            }
                        }
                        else
                            UserDialogs.Instance.HideLoading();
                    }
                    else
                        UserDialogs.Instance.HideLoading();
                }
                else
                    UserDialogs.Instance.HideLoading();
            }
            else
                UserDialogs.Instance.HideLoading();
        }

        public async void BackCommandExecute()
        {
            // Shows the loading dialog, records the event under the TAG prefix and pops one page.
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

            Analytics.TrackEvent(TAG + "-BackCommandExecute");
            await Shell.Current.GoToAsync("..");
        }

        public async void NewCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            Analytics.TrackEvent(TAG + "-NewCommandExecute");
            // Cleared before EditRecipientNamePage opens with a null recipient and the current
            // FromValidateInfo.
            GlobalValues.RecipientUpdateInput = null;
            await Navigation.PushAsync(new EditRecipientNamePage(null, true, FromValidateInfo));
        }
        /// <summary>
        /// Failures to open the help popup are tracked but not shown.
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

/*
 * Lets the user set a recipient's first name and two last names, either renaming a saved recipient
 * through the recipients API or, inside a transfer, creating a recipient and attaching it. Both
 * transfer paths work on the row in the local TransactionFlowDatabase whose PreparationId matches
 * the stored preference. The rename path also rewrites that row's RecipientInfo JSON so later
 * steps see the new names. Saving from a saved recipient's page sends "reload" over
 * MessagingCenter, and renaming leaves the recipient in GlobalValues.RecipientUpdateInput.
 * LoadReceiverDetails has to run before either command, because both need a CurrentRecipient with
 * a first name and a first last name.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using BeldaRo.Data;
using BeldaRo.Data.Recipients.RecipientAddInput;
using BeldaRo.Data.Recipients.RecipientsDetails;
using BeldaRo.Data.Recipients.RecipientUpdateInput;
using BeldaRo.Data.SQLite;
using BeldaRo.Data.Wire.RecipientPatchInput;
using BeldaRo.Localization;
using BeldaRo.Utils;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Refit;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using static BeldaRo.Data.RestApiClient;

namespace BeldaRo.ViewModels
{
    /// <summary>
    /// View model of the recipient name page. From a saved recipient's page SaveCommand renames
    /// it. In the transfer flow NextCommand either renames the transfer's recipient (when fixing
    /// validated info) or adds a new recipient, puts it on the transfer and opens the payer or
    /// bank step.
    /// </summary>
    public class EditRecipientNameViewModel : BaseViewModel
    {
        private const string ApiKey = "YOUR_API_KEY";
        /// <summary>
        /// Prefix for the AppCenter analytics event names, e.g.
        /// "EditRecipientNameViewModel-NextCommandExecute".
        /// </summary>
        public static string TAG = "EditRecipientNameViewModel";
        private RecipientUpdateInput currentRecipient;
        private bool fromTransferProcess;
        private bool fromValidateInfo;
        private bool isEnabledNxtBtn;

        public Command BackCommand { get; }
        public Command CloseCommand { get; }
        public Command HelpCommand { get; }
        public Command NextCommand { get; }
        public Command SaveCommand { get; }

        public EditRecipientNameViewModel()
        {
            BackCommand = new Command(() => BackCommandExecute());
            CloseCommand = new Command(() => CloseCommandExecute());
            HelpCommand = new Command(() => HelpCommandExecute());
            NextCommand = new Command(() => NextCommandExecute());
            SaveCommand = new Command(() => SaveCommandExecute());
        }

        public RecipientUpdateInput CurrentRecipient
        {
            get => currentRecipient;
            set => SetProperty(ref currentRecipient, value);
        }

        /// <summary>
        /// Chooses what CloseCommand does: true restarts the Send money flow, false just pops this
        /// page.
        /// </summary>
        public bool FromTransferProcess
        {
            get => fromTransferProcess;
            set => SetProperty(ref fromTransferProcess, value);
        }

        /// <summary>
        /// When true, LoadReceiverDetails may read the recipient from the transfer row. NextCommand
        /// then renames instead of adding, provided the recipient has a positive RecipientId.
        /// </summary>
        public bool FromValidateInfo
        {
            get => fromValidateInfo;
            set => SetProperty(ref fromValidateInfo, value);
        }

        /// <summary>
        /// In this class only LoadReceiverDetails sets it, from a non-empty FirstName and Last1.
        /// The commands check the names again with HasNames, which also rejects names made only of
        /// spaces.
        /// </summary>
        public bool IsEnabledNxtBtn
        {
            get => isEnabledNxtBtn;
            set => SetProperty(ref isEnabledNxtBtn, value);
        }

        /// <summary>
        /// Uses the recipient passed in; without one, the transfer's recipient when fixing
        /// validated info, else (also from the summary's Edit, which opens it to add one) an
        /// empty new recipient.
        /// </summary>
        public async void LoadReceiverDetails(RecipientUpdateInput recipient)
        {
            try
            {
                // The transfer row is read only when no recipient was passed, the page was opened
                // to fix validated info, and it was not opened from the summary's Edit.
                // AppShell.SummaryEdit is a static flag shared with other pages.
                if (recipient == null && FromValidateInfo && !AppShell.SummaryEdit)
                {
                    var sqlData = await GetSqlData();
                    // A missing row or an empty RecipientInfo leaves recipient null, so the code
                    // below falls back to an empty new recipient.
                    if (sqlData != null && !string.IsNullOrWhiteSpace(sqlData.RecipientInfo))
                    {
                        var detail = JsonConvert.DeserializeObject<RecipientsDetails>(sqlData.RecipientInfo);
                        // Converts the stored detail into the update shape. Convert.ToInt64 turns
                        // the stored RecipientId into the long id that NextCommand compares with
                        // zero.
                        recipient = new RecipientUpdateInput
                        {
                            RecipientId = Convert.ToInt64(detail.RecipientId),
                            FirstName = detail.FirstName,
                            Last1 = detail.Last1,
                            Last2 = detail.Last2,
                            FullName = detail.FullName,
                            Nickname = detail.Nickname
                        };
                    }
                }
                // Null name parts become empty strings, so the bound entries and the enable check
                // never see null. This also changes the object the caller passed in.
                recipient = recipient ?? new RecipientUpdateInput();
                recipient.FirstName = recipient.FirstName ?? string.Empty;
                recipient.Last1 = recipient.Last1 ?? string.Empty;
                recipient.Last2 = recipient.Last2 ?? string.Empty;
                CurrentRecipient = recipient;
                IsEnabledNxtBtn = !string.IsNullOrEmpty(CurrentRecipient.FirstName) && !string.IsNullOrEmpty(CurrentRecipient.Last1);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            // Runs on both success and failure and closes any loading dialog that is showing. This
            // method never opens one itself.
            UserDialogs.Instance.HideLoading();
        }

        public async void BackCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-BackCommandExecute");
            try
            {
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Inside the transfer flow this restarts Send money; otherwise it goes back.
        /// </summary>
        public async void CloseCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-CloseCommandExecute");
            try
            {
                if (FromTransferProcess)
                {
                    // The dialog stays up through the reset and the push. It is hidden after the
                    // try block whether or not they fail.
                    UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                    await AppShell.resetFlowToSendMoney();
                    await Shell.Current.Navigation.PushAsync(new SendMoneyPage());
                }
                else
                {
                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            UserDialogs.Instance.HideLoading();
        }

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

        /// <summary>
        /// Renames a saved recipient and returns to its page, which reloads it.
        /// </summary>
        public async void SaveCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-SaveCommandExecute");
            // HasNames guards both commands. Without it, a null FirstName or Last1 would throw at
            // the Trim in RenameRecipient.
            if (!HasNames())
            {
                return;
            }
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                await RenameRecipient();
                // Sent before popping, so a subscriber can reload the saved recipient with the new
                // names.
                MessagingCenter.Send(this, "reload");
                UserDialogs.Instance.HideLoading();
                await Navigation.PopAsync();
            }
            catch (ApiException ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
                await HandleError.GetErrors(Navigation, ex.Content);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
            }
        }

        public async void NextCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-NextCommandExecute");
            if (!HasNames())
            {
                return;
            }
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                // Both paths need the transfer row. Without one, the command closes the dialog and
                // stops without any message.
                var sqlData = await GetSqlData();
                if (sqlData == null)
                {
                    UserDialogs.Instance.HideLoading();
                    return;
                }

                // Rename path: updates the backend, copies the cleaned names into the row's
                // RecipientInfo JSON and returns to the previous step. A non-positive RecipientId,
                // as in an empty new recipient, falls through to the add path even when fixing
                // validated info.
                if (FromValidateInfo && CurrentRecipient.RecipientId > 0)
                {
                    await RenameRecipient();
                    // Only the name fields are overwritten. Round-tripping the JSON keeps every
                    // other field of the stored detail, such as id and country.
                    var detail = JsonConvert.DeserializeObject<RecipientsDetails>(sqlData.RecipientInfo);
                    detail.FirstName = CurrentRecipient.FirstName;
                    detail.Last1 = CurrentRecipient.Last1;
                    detail.Last2 = CurrentRecipient.Last2;
                    detail.FullName = CurrentRecipient.FullName;
                    sqlData.RecipientInfo = JsonConvert.SerializeObject(detail);
                    await App.TransactionFlowDatabase.Update(sqlData);
                    UserDialogs.Instance.HideLoading();
                    await Navigation.PopAsync();
                    return;
                }

                // Add path: creates the recipient in the destination country stored on the
                // transfer row. The language argument is English only when the Language preference
                // is exactly "en-US"; the default "en-MX" and any other value send Spanish.
                var added = await RecipientsApiService.AddRecipient(ApiKey, Preferences.Get("BearerToken", ""), new RecipientAddInput
                {
                    FirstName = CurrentRecipient.FirstName,
                    Last1 = CurrentRecipient.Last1,
                    Last2 = CurrentRecipient.Last2,
                    FullName = FullNameOf(CurrentRecipient),
                    Country = sqlData.DestCountry,
                    CountryAbbr = sqlData.DestCountryAbbr
                }, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                // The local row is rewritten with the new id before the transfer is patched. If
                // the patch throws, the row already names the new recipient.
                sqlData.RecipientInfo = JsonConvert.SerializeObject(new RecipientsDetails
                {
                    RecipientId = added.RecipientId,
                    FirstName = CurrentRecipient.FirstName,
                    Last1 = CurrentRecipient.Last1,
                    Last2 = CurrentRecipient.Last2,
                    FullName = FullNameOf(CurrentRecipient),
                    Country = sqlData.DestCountry,
                    CountryAbbr = sqlData.DestCountryAbbr
                });
                await App.TransactionFlowDatabase.Update(sqlData);
                // Attaches the new recipient to the server-side transfer identified by the row's
                // PreparationId.
                await WireApiService.UpdateRecipient(ApiKey, Preferences.Get("BearerToken", ""), new RecipientPatchInput
                {
                    PreparationId = sqlData.PreparationId.ToString(),
                    RecipientId = added.RecipientId
                });
                MessagingCenter.Send(this, "reload");
                // One added from the summary's Edit goes through the next steps as in a new transfer.
                AppShell.SummaryEdit = false;

                // Same next step as choosing a saved recipient (RecipientsViewModel).
                switch (sqlData.TranTypeId)
                {
                    case 1:
                        // Delivery type "W" is cash pickup, "D" home delivery.
                        await Navigation.PushAsync(new CashPickupHomeDeliveryPage(sqlData.DeliveryType.ToUpper().Equals("W"), false));
                        break;
                    case 3:
                        await Navigation.PushAsync(new RecipientBankPage(fromValidateInfo: false));
                        break;
                    default:
                        // Only this branch hides the dialog. For transfer types 1 and 3 it stays
                        // up while the next page is pushed.
                        UserDialogs.Instance.HideLoading();
                        break;
                }
            }
            catch (ApiException ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
                await HandleError.GetErrors(Navigation, ex.Content);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Both names must contain a non-space character, and Last2 is optional. A null
        /// CurrentRecipient, before loading, also fails the check.
        /// </summary>
        private bool HasNames()
        {
            return CurrentRecipient != null && !string.IsNullOrWhiteSpace(CurrentRecipient.FirstName) && !string.IsNullOrWhiteSpace(CurrentRecipient.Last1);
        }

        /// <summary>
        /// Cleans the names (trim, then StringUtils.WhitoutAccents), rebuilds FullName, sends the
        /// recipient to the backend and records it in GlobalValues.RecipientUpdateInput. The fields
        /// change before the call, so after a failure the page still shows the cleaned values.
        /// </summary>
        private async Task RenameRecipient()
        {
            CurrentRecipient.FirstName = StringUtils.WhitoutAccents(CurrentRecipient.FirstName.Trim());
            CurrentRecipient.Last1 = StringUtils.WhitoutAccents(CurrentRecipient.Last1.Trim());
            CurrentRecipient.Last2 = StringUtils.WhitoutAccents((CurrentRecipient.Last2 ?? string.Empty).Trim());
            CurrentRecipient.FullName = FullNameOf(CurrentRecipient);
            await RecipientsApiService.UpdateRecipientName(ApiKey, Preferences.Get("BearerToken", ""), CurrentRecipient.RecipientId, CurrentRecipient, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
            // Recorded only after the API call returns, so a failed rename leaves the global as it
            // was.
            GlobalValues.RecipientUpdateInput = CurrentRecipient;
        }

        /// <summary>
        /// Joins the three names with single spaces and trims the ends. An empty Last2 leaves a
        /// trailing space that Trim removes, e.g. "Ana", "Ruiz", "" gives "Ana Ruiz".
        /// </summary>
        private static string FullNameOf(RecipientUpdateInput recipient)
        {
            return $"{recipient.FirstName} {recipient.Last1} {recipient.Last2}".Trim();
        }

        /// <summary>
        /// Looks up the current transfer row by the PreparationId preference. Guid.Parse throws
        /// when the preference is missing or is not a GUID, and every caller runs this inside a try
        /// block that logs the failure.
        /// </summary>
        private static async Task<TransactionFlow> GetSqlData()
        {
            Guid prepId = Guid.Parse(Preferences.Get("PreparationId", ""));
            return await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
        }
    }
}

/*
 * View model for a screen that collects an extra identification type and number for a
 * money-transfer recipient. OnAppearing loads the stored transaction-flow record whose
 * PreparationId is kept in preferences, shows the recipient's name and fills the ID-type list from
 * ValidateAdditionalRecipientInfoOutput, which must be assigned before the page appears.
 * NextCommandExecute writes the chosen values back to the local database, sends them to the
 * recipients API for one delivery and transaction type, and then navigates. FromValidateInfo,
 * Shortcut and Level together decide where Close and Next lead.
 */
using Acr.UserDialogs;
using BeldaRo.Data.Recipients.RecipientIdTypeNumberInput;
using BeldaRo.Data.Recipients.RecipientsDetails;
using BeldaRo.Data.Recipients.ValidateAdditionalRecipientInfoOutput;
using static BeldaRo.Data.RestApiClient;
using BeldaRo.Data.SQLite;
using BeldaRo.Helpers.SQLite;
using BeldaRo.Localization;
using BeldaRo.Utils;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaRo.ViewModels
{
    public class RecipientAdditionalInfoMoreViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Read only when FromValidateInfo is true: a positive value sends Next to the
        /// payment-method page with this level, and null or zero returns to the previous route.
        /// </summary>
        private int? level;
        private bool fromValidateInfo = false;
        /// <summary>
        /// Consulted only when FromValidateInfo is false, choosing the summary page over the
        /// payment-method page.
        /// </summary>
        private bool shortcut;
        /// <summary>
        /// Replaced by the stored record in OnAppearing; NextCommandExecute updates and saves that
        /// same instance.
        /// </summary>
        private TransactionFlow sqlData = new TransactionFlow();

        private BeldaRo.Data.Recipients.RecipientsDetails.RecipientsDetails detail;

        private ObservableCollection<IdentificationType> idTypesList;
        private IdentificationType selectedIdType;
        private string iDNumber;
        private string _RecipientName;

        /// <summary>
        /// Supplies the ID types listed in OnAppearing and the AccountId sent in the API patch; if
        /// it is null, OnAppearing throws at the list step and the exception is caught.
        /// </summary>
        private ValidateAdditionalRecipientInfoOutput validateAdditionalRecipientInfoOutput;
        private RecipientsDetails recipientDetails;
        private FieldsToShow fieldsToShow;
        #endregion

        public int? Level { get => level; set => SetProperty(ref level, value); }
        public bool FromValidateInfo { get => fromValidateInfo; set => SetProperty(ref fromValidateInfo, value); }

        public bool Shortcut { get => shortcut; set => SetProperty(ref shortcut, value); }

        public Command HelpCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command NextCommand { get; set; }

        public RecipientsDetails RecipientDetail { get => detail; set => SetProperty(ref detail, value); }

        public ObservableCollection<IdentificationType> IdTypesList { get => idTypesList; set => SetProperty(ref idTypesList, value); }
        public IdentificationType SelectedIdType { get => selectedIdType; set => SetProperty(ref selectedIdType, value); }
        public string IDNumber { get => iDNumber; set => SetProperty(ref iDNumber, value); }
        public string RecipientName { get => _RecipientName; set => SetProperty(ref _RecipientName, value); }
        public TransactionFlow SqlData { get => sqlData; set => SetProperty(ref sqlData, value); }

        public ValidateAdditionalRecipientInfoOutput ValidateAdditionalRecipientInfoOutput { get => validateAdditionalRecipientInfoOutput; set => SetProperty(ref validateAdditionalRecipientInfoOutput, value); }
        public RecipientsDetails RecipientDetails { get => recipientDetails; set => SetProperty(ref recipientDetails, value); }
        public FieldsToShow FieldsToShow { get => fieldsToShow; set => SetProperty(ref fieldsToShow, value); }

        public RecipientAdditionalInfoMoreViewModel()
        {
            HelpCommand = new Command(() => HelpCommandExecute());
            CloseCommand = new Command(() => CloseCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            NextCommand = new Command(() => NextCommandExecute());
        }

        /// <summary>
        /// Outside the validate flow this resets the send-money flow before pushing a fresh
        /// SendMoneyPage; inside it, it only pops one route.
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

        public async void NextCommandExecute()
        {
            // Nothing is saved and no navigation happens unless a type is selected and the number
            // has non-whitespace text.
            if (SelectedIdType != null && !string.IsNullOrWhiteSpace(IDNumber))
            {
                try
                {
                    // Converted before the record is changed, and used later only for the
                    // recipient id in the API input.
                    TransactionFlowConverted convertedData = TransactionFlowConverter.ConvertFrom(SqlData);
                    // Must run before the assignments below, because it compares the previously
                    // stored values with the new ones.
                    if (AppShell.SummaryEdit && SqlData != null)
                    {
                        // Flags the summary for revalidation only when the stored type or number
                        // differs from what was entered; a null stored value counts as different.
                        AppShell.ValidateByEditigInfo = !(string.Equals(SqlData.RecipientAdditionalIdType, SelectedIdType.Description) && string.Equals(SqlData.RecipientAdditionalIdNumber, IDNumber));
                    }
                    // The description text, not the numeric IdType, is what gets stored locally.
                    SqlData.RecipientAdditionalIdType = SelectedIdType.Description;
                    SqlData.RecipientAdditionalIdNumber = IDNumber;

                    await App.TransactionFlowDatabase.Update(SqlData);

                    // Only for delivery type "W" with transaction type 3 is the change also sent
                    // to the API; the recipient id is turned into a long by formatting it to text
                    // and parsing it back.
                    if (SqlData.DeliveryType == "W" && SqlData.TranTypeId == 3)
                    {
                        RecipientIdTypeNumberInput input = new RecipientIdTypeNumberInput
                        {
                            AccountId = ValidateAdditionalRecipientInfoOutput.AccountId,
                            DocumentNumber = IDNumber,
                            DocumentTypeId = SelectedIdType.IdType,
                            RecipientId = long.Parse(convertedData.RecipientInfo.RecipientId.ToString()),
                        };

                        await RecipientsApiService.PatchRecipientIdTypeNumber("YOUR_SUBSCRIPTION_KEY",
                            Preferences.Get("BearerToken", ""),
                            input, 1);
                    }
                }
                catch (Exception exc)
                {
                    // A failure in conversion, saving or the API call is only sent to crash
                    // tracking; the finally block still navigates, so the user moves on either
                    // way.
                    Crashes.TrackError(exc);
                }
                finally
                {
                    if (!FromValidateInfo)
                    {
                        if (Shortcut)
                        {
                            await Navigation.PushAsync(new SummaryPage());
                        }
                        else
                        {
                            await Navigation.PushAsync(new SelectPaymentMethodPage(false));
                        }
                    }
                    else
                    {
                        // When Level is null the comparison with zero is false, so the null check
                        // and the comparison both lead to the else branch.
                        if (Level != null && Level > 0)
                        {
                            await Navigation.PushAsync(new SelectPaymentMethodPage(FromValidateInfo, Level));
                        }
                        else
                        {
                            await Shell.Current.GoToAsync("..");
                        }
                    }
                }

            }
        }

        public async void OnAppearing()
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

                // With no stored id the default empty string makes Guid.Parse throw, which the
                // catch below handles, so nothing is loaded.
                var prepId = Guid.Parse(Preferences.Get("PreparationId", "").ToString());

                SqlData = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);

                // Without stored recipient JSON the name, list and fields stay as they were and
                // only the loading dialog is hidden.
                if (SqlData != null && !string.IsNullOrEmpty(SqlData.RecipientInfo))
                {

                    RecipientDetail = JsonConvert.DeserializeObject<BeldaRo.Data.Recipients.RecipientsDetails.RecipientsDetails>(SqlData.RecipientInfo);

                    if (!string.IsNullOrEmpty(RecipientDetail.FullName))
                    {
                        RecipientName = string.Format(AppResources.AdditionalInfo_ProvideInfoPerson, RecipientDetail.FullName);
                    }

                    // Filled only once per view model, so coming back to the page keeps the
                    // existing list and the user's selection.
                    if (IdTypesList == null)
                    {
                        IdTypesList = new ObservableCollection<IdentificationType>(ValidateAdditionalRecipientInfoOutput.IdentificationTypes);
                        if (FromValidateInfo && SqlData != null)
                        {
                            IDNumber = SqlData.RecipientAdditionalIdNumber;
                            // Preselects by matching the stored description text exactly; if no
                            // type matches, the selection becomes null and Next stays inactive
                            // until one is chosen.
                            SelectedIdType = IdTypesList.FirstOrDefault(w => w.Description.Equals(SqlData.RecipientAdditionalIdType));
                        }
                    }



                }



                UserDialogs.Instance.HideLoading();
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
                UserDialogs.Instance.HideLoading();
            }
        }

        public void OnDisappearing()
        {
        }

        /// <summary>
        /// Pops one route without saving anything entered on this page.
        /// </summary>
        public async void BackCommandExecute()
        {
            await Shell.Current.GoToAsync("..");
        }

        /// <summary>
        /// A failure to show the help popup is reported to crash tracking and not shown to the
        /// user.
        /// </summary>
        public void HelpCommandExecute()
        {
            try
            {
                Navigation.ShowPopup(new HelpPopUp());
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
        }
    }
}

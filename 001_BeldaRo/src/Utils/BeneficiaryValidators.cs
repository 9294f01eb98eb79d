/*
 * Decides which extra recipient fields a money-transfer flow must still collect, and builds a
 * repeat transfer to a known recipient from that recipient's last wire. SetFieldsToShow turns the
 * server's validation result into flags on the static AppShell.fieldsToShow.
 * FlowBeneficiaryAdditionalInfo reads those flags to pick the next page, or, in shortcut mode,
 * saves the recipient and goes straight to the summary. ShortCut_Transfer chains a series of REST
 * calls that fill a TransactionFlow, stores it in the local database and then hands it to
 * FlowBeneficiaryAdditionalInfo in shortcut mode. Progress and failures are shared through
 * AppShell, GlobalValues and Preferences static state rather than return values.
 */
using Acr.UserDialogs;
using BeldaRo.Data;
using BeldaRo.Data.Configuration.CountriesOutput;
using BeldaRo.Data.Payer.BranchesOutput;
using BeldaRo.Data.Payer.PayerOutput;
using BeldaRo.Data.Pricing.FeeRatesOutput;
using BeldaRo.Data.Pricing.TerritoryTmpOutput;
using BeldaRo.Data.Recipients;
using BeldaRo.Data.Recipients.RecipientsDetails;
using BeldaRo.Data.Recipients.RecipientUpdateInput;
using BeldaRo.Data.Recipients.SavedBankAccountsOutput;
using BeldaRo.Data.Recipients.ValidateAdditionalRecipientInfoOutput;
using BeldaRo.Data.Senders;
using BeldaRo.Data.Senders.PaymentOption;
using BeldaRo.Data.Senders.TransactionsOutput;
using BeldaRo.Data.SQLite;
using BeldaRo.Data.User;
using BeldaRo.Data.User.RecipientsDetailOutput;
using BeldaRo.Data.Wire;
using BeldaRo.Data.Wire.BranchInput;
using BeldaRo.Data.Wire.PayerPatchInput;
using BeldaRo.Data.Wire.PaymentMethodInput;
using BeldaRo.Data.Wire.RecipientBankAccountPatchInput;
using BeldaRo.Data.Wire.SummaryOutput;
using BeldaRo.Helpers.SQLite;
using BeldaRo.Localization;
using BeldaRo.Services;
using BeldaRo.Views;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Refit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaRo.Utils
{
    /// <summary>
    /// Stateless helpers apart from the analytics service below; all results are written to static
    /// app state, so callers read AppShell.fieldsToShow and GlobalValues after the calls finish.
    /// </summary>
    public static class BeneficiaryValidators
    {
        /// <summary>
        /// One instance is shared by every call and is used here only to send analytics events; it
        /// carries no transfer state.
        /// </summary>
        private static BranchIOService branchService = new BranchIOService();

        #region Methods
        /// <summary>
        /// Builds the visibility flags for the additional-info pages from the validation result and
        /// the stored recipient JSON. The method contains no await, so the returned task is already
        /// complete when it returns. Any exception, such as a null ValidateAdditionalInfo, is
        /// reported to crash tracking and leaves fieldsToShow at the defaults of the fresh instance
        /// created first.
        /// </summary>
        public static async Task SetFieldsToShow(TransactionFlow SqlData, ValidateAdditionalRecipientInfoOutput ValidateAdditionalInfo)
        {
            // A new instance on every call keeps flags from an earlier recipient from carrying
            // over; the pages and FlowBeneficiaryAdditionalInfo read this same shared object.
            AppShell.fieldsToShow = new FieldsToShow();
            try
            {
                // Stays null when RecipientInfo is empty, which makes every country-mismatch test
                // below false, so state and city then depend only on the server's values.
                RecipientsDetails beneficiario = null;
                if (!string.IsNullOrEmpty(SqlData.RecipientInfo))
                    beneficiario = JsonConvert.DeserializeObject<RecipientsDetails>(SqlData.RecipientInfo);

                // RequireCPF only mirrors the server rule, while ShowCPF asks for the value just
                // when it is required and not already on file.
                AppShell.fieldsToShow.RequireCPF = ValidateAdditionalInfo.CpfRequired;
                AppShell.fieldsToShow.ShowCPF = ValidateAdditionalInfo.CpfRequired && string.IsNullOrEmpty(ValidateAdditionalInfo.RecipientDetails.Cpf);
                // IdType counts as missing when it is zero or negative; for example, a required ID
                // with IdType 0 gives ShowTypeId true even if IdNumber is present.
                AppShell.fieldsToShow.ShowTypeId = ValidateAdditionalInfo.RecipientIdentificationRequired && !(ValidateAdditionalInfo.RecipientDetails.IdType > 0);
                AppShell.fieldsToShow.ShowTypeNumber = ValidateAdditionalInfo.RecipientIdentificationRequired && string.IsNullOrEmpty(ValidateAdditionalInfo.RecipientDetails.IdNumber);

                // A null MandatoryFields list skips the loop, leaving phone, address, state, city
                // and zip flags false. Names are trimmed and upper-cased, so " rcvPhone " matches
                // RCVPHONE; names not listed in the switch are ignored.
                ValidateAdditionalInfo.MandatoryFields?.ForEach(f =>
                {
                    switch (f.Name.Trim().ToUpper())
                    {
                        case "RCVPHONE":
                            AppShell.fieldsToShow.ShowPhone = string.IsNullOrEmpty(ValidateAdditionalInfo.RecipientDetails.Phone);
                            break;
                        case "RCVADDRESS":
                            // Cash pickup with delivery type "D" always asks for the address, even
                            // when one is on file; for any other case the address is asked only
                            // when it is empty.
                            AppShell.fieldsToShow.ShowAddress = (SqlData.TranTypeId == (int)PaymentWayEnum.CashPickup && SqlData.DeliveryType.Equals("D")) ||
                                                                string.IsNullOrEmpty(ValidateAdditionalInfo.RecipientDetails.Address);
                            break;
                        case "RCVSTATE":
                            // State is shown when the stored recipient has no country or a country
                            // other than the transfer's destination (compared trimmed and
                            // case-insensitively), or when the server has no state.
                            AppShell.fieldsToShow.ShowState = (beneficiario != null && (string.IsNullOrEmpty(beneficiario.CountryAbbr) ||
                                                                                        !SqlData.DestCountryAbbr.ToUpper().Trim().Equals(beneficiario.CountryAbbr.ToUpper().Trim()))) ||
                                                              string.IsNullOrEmpty(ValidateAdditionalInfo.RecipientDetails.State);
                            break;
                        case "RCVCITY":
                            AppShell.fieldsToShow.ShowCity = (beneficiario != null && (string.IsNullOrEmpty(beneficiario.CountryAbbr) ||
                                                                                       !SqlData.DestCountryAbbr.ToUpper().Trim().Equals(beneficiario.CountryAbbr.ToUpper().Trim()))) ||
                                                             string.IsNullOrEmpty(ValidateAdditionalInfo.RecipientDetails.City);
                            break;
                        case "RCVZIP":
                            AppShell.fieldsToShow.ShowZip = string.IsNullOrEmpty(ValidateAdditionalInfo.RecipientDetails.ZipCode);
                            break;

                    }
                });

                // Applies the country-mismatch rule again after the loop so state is shown for a
                // recipient from another country even when the server did not list RCVSTATE as
                // mandatory. Example: destination "MX" and stored recipient "GT" give ShowState
                // true regardless of the loop.
                AppShell.fieldsToShow.ShowState = (beneficiario != null && (string.IsNullOrEmpty(beneficiario.CountryAbbr) ||
                                                     !SqlData.DestCountryAbbr.ToUpper().Trim().Equals(beneficiario.CountryAbbr.ToUpper().Trim()))) ||
                                                  AppShell.fieldsToShow.ShowState;

                // Same rule as for state; a mismatch forces the city field on even without an
                // RCVCITY entry.
                AppShell.fieldsToShow.ShowCity = (beneficiario != null && (string.IsNullOrEmpty(beneficiario.CountryAbbr) ||
                                                     !SqlData.DestCountryAbbr.ToUpper().Trim().Equals(beneficiario.CountryAbbr.ToUpper().Trim()))) ||
                                                 AppShell.fieldsToShow.ShowCity;

                // Groups the three location flags so the page can show or hide that whole section
                // at once.
                AppShell.fieldsToShow.ShowStateCityZip = AppShell.fieldsToShow.ShowState || AppShell.fieldsToShow.ShowCity || AppShell.fieldsToShow.ShowZip;
                // ShowP1 means the first additional-info page has at least one field to ask for;
                // FlowBeneficiaryAdditionalInfo uses it to decide whether to open that page.
                AppShell.fieldsToShow.ShowP1 = AppShell.fieldsToShow.ShowCPF || AppShell.fieldsToShow.ShowPhone || AppShell.fieldsToShow.ShowAddress || AppShell.fieldsToShow.ShowState || AppShell.fieldsToShow.ShowCity || AppShell.fieldsToShow.ShowZip;
                // ShowP2 means the identification page has something to ask for, either the ID
                // type or the ID number.
                AppShell.fieldsToShow.ShowP2 = AppShell.fieldsToShow.ShowTypeId || AppShell.fieldsToShow.ShowTypeNumber;
                // Identification is required only if the server demands it and something is still
                // missing; a recipient with both ID values on file gives false here.
                AppShell.fieldsToShow.RequireBeneficiaryIDInfo = ValidateAdditionalInfo.RecipientIdentificationRequired && AppShell.fieldsToShow.ShowP2;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Chooses and opens the next page of the transfer flow from the flags that SetFieldsToShow
        /// sets. Being async void, callers cannot await it or see its errors; every exception is
        /// reported inside. FromValidateInfo and Level select the editing path, and Shortcut
        /// selects the repeat-transfer path used by ShortCut_Transfer.
        /// </summary>
        public static async void FlowBeneficiaryAdditionalInfo(TransactionFlow SqlData, INavigation Navigation, string NavigationString = null, ValidateAdditionalRecipientInfoOutput ValidateAdditionalInfo = null, bool FromValidateInfo = false, bool Shortcut = false, int? Level = null)
        {
            try
            {
                // Awaited first so the flags checked below belong to this recipient and not an
                // earlier one.
                await SetFieldsToShow(SqlData, ValidateAdditionalInfo);

                // Normal flow: ValidateAdditionalInfo must be non-null on this path because its
                // members are read directly.
                if (!Shortcut)
                {
                    if (!FromValidateInfo)
                    {
                        // Order matters: the contact page comes before the identification page;
                        // when neither has anything to ask for the user moves on to choosing a
                        // payment method.
                        if (ValidateAdditionalInfo.MandatoryFields != null && ValidateAdditionalInfo.MandatoryFields.Count > 0 && AppShell.fieldsToShow.ShowP1)
                        {
                            await Navigation.PushAsync(new RecipientAdditionalInfoPage(AppShell.fieldsToShow, ValidateAdditionalInfo));
                        }
                        else if (ValidateAdditionalInfo.RecipientIdentificationRequired && AppShell.fieldsToShow.ShowP2)
                        {
                            await Navigation.PushAsync(new RecipientAdditionalInfoMorePage(AppShell.fieldsToShow, ValidateAdditionalInfo));
                        }
                        else
                        {
                            await Navigation.PushAsync(new SelectPaymentMethodPage());
                        }
                    }
                    else
                    {
                        // Editing path: every branch that opens a page also needs a Level greater
                        // than zero; with a null or zero Level the code falls through to the
                        // navigation-string handling.
                        if (ValidateAdditionalInfo.MandatoryFields != null && ValidateAdditionalInfo.MandatoryFields.Count > 0 && AppShell.fieldsToShow.ShowP1 && Level.HasValue && Level > 0)
                        {
                            await Navigation.PushAsync(new RecipientAdditionalInfoPage(AppShell.fieldsToShow, ValidateAdditionalInfo, FromValidateInfo, false, Level));
                        }
                        else if (ValidateAdditionalInfo.RecipientIdentificationRequired && AppShell.fieldsToShow.ShowP2 && Level.HasValue && Level > 0)
                        {
                            await Navigation.PushAsync(new RecipientAdditionalInfoMorePage(AppShell.fieldsToShow, ValidateAdditionalInfo));
                        }
                        else if (AppShell.fieldsToShow.ShowP1 && AppShell.fieldsToShow.ShowP2 && Level.HasValue && Level > 0)
                        {
                            await Navigation.PushAsync(new SelectPaymentMethodPage(FromValidateInfo, Level));
                        }
                        else
                        {
                            // NavigationString must be non-null here. "ToOrigin" goes back to the
                            // page the edit came from: Level 1 opens the wire validation page and
                            // any other level opens the summary. Any other string is treated as a
                            // Shell route.
                            if (NavigationString.Equals("ToOrigin"))
                            {
                                if (Level == 1)
                                    await Navigation.PushAsync(new ValidateWireTransferPage());
                                else
                                    await Navigation.PushAsync(new SummaryPage());
                            }

                            else
                                await Shell.Current.GoToAsync(NavigationString);

                        }
                    }
                }
                else
                {
                    if (ValidateAdditionalInfo != null && ValidateAdditionalInfo.MandatoryFields != null && ValidateAdditionalInfo.MandatoryFields.Count > 0 && AppShell.fieldsToShow.ShowP1)
                    {
                        await Navigation.PushAsync(new RecipientAdditionalInfoPage(AppShell.fieldsToShow, ValidateAdditionalInfo, false, true));
                    }
                    else if (ValidateAdditionalInfo != null && ValidateAdditionalInfo.RecipientIdentificationRequired && AppShell.fieldsToShow.ShowP2)
                    {
                        await Navigation.PushAsync(new RecipientAdditionalInfoMorePage(AppShell.fieldsToShow, ValidateAdditionalInfo, false, true));
                    }
                    else
                    {
                        // RecipientInfo must hold recipient JSON here; the known values are merged
                        // into it and written back to the local row.
                        var detail = JsonConvert.DeserializeObject<RecipientsDetails>(SqlData.RecipientInfo);
                        // Each field keeps the server value, trimmed, only when it is not flagged
                        // as missing and is non-empty; otherwise it is blanked. For example,
                        // ShowPhone false and phone " 5551234 " store "5551234".
                        detail.Phone = !AppShell.fieldsToShow.ShowPhone && !string.IsNullOrEmpty(ValidateAdditionalInfo.RecipientDetails.Phone) ? ValidateAdditionalInfo.RecipientDetails.Phone.Trim() : "";
                        detail.Address = !AppShell.fieldsToShow.ShowAddress && !string.IsNullOrEmpty(ValidateAdditionalInfo.RecipientDetails.Address) ? ValidateAdditionalInfo.RecipientDetails.Address.Trim() : "";
                        detail.Zip = !AppShell.fieldsToShow.ShowZip && !string.IsNullOrEmpty(ValidateAdditionalInfo.RecipientDetails.ZipCode) ? ValidateAdditionalInfo.RecipientDetails.ZipCode.Trim() : "";
                        detail.CPF = !AppShell.fieldsToShow.ShowCPF && !string.IsNullOrEmpty(ValidateAdditionalInfo.RecipientDetails.Cpf) ? ValidateAdditionalInfo.RecipientDetails.Cpf.Trim() : "";
                        // Marks the address as unavailable exactly when the server has no address,
                        // whatever the show flag says.
                        detail.AddressNotAvailable = string.IsNullOrEmpty(ValidateAdditionalInfo.RecipientDetails.Address);
                        detail.State = !AppShell.fieldsToShow.ShowState && !string.IsNullOrEmpty(ValidateAdditionalInfo.RecipientDetails.State) ? ValidateAdditionalInfo.RecipientDetails.State.Trim() : "";
                        detail.City = !AppShell.fieldsToShow.ShowCity && !string.IsNullOrEmpty(ValidateAdditionalInfo.RecipientDetails.City) ? ValidateAdditionalInfo.RecipientDetails.City.Trim() : "";
                        SqlData.RecipientInfo = JsonConvert.SerializeObject(detail);

                        // The local row is updated before the server call, so the stored flow
                        // keeps these values even if the update request below fails.
                        await App.TransactionFlowDatabase.Update(SqlData);

                        //Actualizacion de recipients

                        var resultRecipients = new RecipientUpdateInput();
                        // Converts the stored id to the long the update request expects; the round
                        // trip through a string throws for a value that is not a whole number.
                        resultRecipients.RecipientId = long.Parse(detail.RecipientId.ToString());
                        // The text "NOT AVAILABLE" in any letter case is treated like an empty
                        // address: the request sends an empty address and sets
                        // AddressNotAvailable.
                        resultRecipients.Address = !string.IsNullOrEmpty(ValidateAdditionalInfo.RecipientDetails.Address) && !ValidateAdditionalInfo.RecipientDetails.Address.ToUpper().Equals("NOT AVAILABLE") ? ValidateAdditionalInfo.RecipientDetails.Address.Trim() : "";
                        resultRecipients.AddressNotAvailable = string.IsNullOrEmpty(ValidateAdditionalInfo.RecipientDetails.Address) || ValidateAdditionalInfo.RecipientDetails.Address.ToUpper().Equals("NOT AVAILABLE");

                        resultRecipients.City = !AppShell.fieldsToShow.ShowCity && !string.IsNullOrEmpty(ValidateAdditionalInfo.RecipientDetails.City) ? ValidateAdditionalInfo.RecipientDetails.City.Trim() : "";
                        // Country values come from the transfer's destination rather than the
                        // stored recipient, so the saved recipient matches the country of this
                        // transfer.
                        resultRecipients.Country = SqlData.DestCountry;
                        resultRecipients.CountryAbbr = SqlData.DestCountryAbbr;
                        resultRecipients.Cpf = !AppShell.fieldsToShow.ShowCPF && !string.IsNullOrEmpty(ValidateAdditionalInfo.RecipientDetails.Cpf) ? ValidateAdditionalInfo.RecipientDetails.Cpf.Trim() : "";
                        // Name fields are copied unchanged from the stored recipient so the update
                        // does not change them.
                        resultRecipients.FirstName = detail.FirstName;
                        resultRecipients.FullName = detail.FullName;
                        resultRecipients.Last1 = detail.Last1;
                        resultRecipients.Last2 = detail.Last2;
                        resultRecipients.Nickname = detail.Nickname;
                        resultRecipients.NoSecLastName = detail.NoSecLastName;
                        resultRecipients.Phone = !AppShell.fieldsToShow.ShowPhone && !string.IsNullOrEmpty(ValidateAdditionalInfo.RecipientDetails.Phone) ? ValidateAdditionalInfo.RecipientDetails.Phone.Trim() : "";
                        resultRecipients.PhoneNotAvailable = string.IsNullOrEmpty(ValidateAdditionalInfo.RecipientDetails.Phone);
                        resultRecipients.State = !AppShell.fieldsToShow.ShowState && !string.IsNullOrEmpty(ValidateAdditionalInfo.RecipientDetails.State) ? ValidateAdditionalInfo.RecipientDetails.State.Trim() : "";
                        resultRecipients.Zip = !AppShell.fieldsToShow.ShowZip && !string.IsNullOrEmpty(ValidateAdditionalInfo.RecipientDetails.ZipCode) ? ValidateAdditionalInfo.RecipientDetails.ZipCode.Trim() : "";

                        var json = JsonConvert.SerializeObject(resultRecipients);

                        try
                        {
                            // The language code is English only when the saved language is exactly
                            // "en-US"; any other value, including the "en-MX" default, sends
                            // Spanish.
                            await RestApiClient.RecipientsApiService.UpdateRecipientNickName("YOUR_SUBSCRIPTION_KEY", Preferences.Get("BearerToken", ""), resultRecipients, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                        }
                        catch (ApiException ex)
                        {
                            Crashes.TrackError(ex);
                            await HandleError.GetErrors(Navigation, ex.Content);
                        }
                        catch (Exception ex)
                        {
                            Crashes.TrackError(ex);
                        }

                        // Runs after both a successful and a failed recipient update, because both
                        // catch blocks above fall through to it.
                        await Navigation.PushAsync(new SummaryPage());
                    }
                }
            }

            catch (Exception ex)
            {
                // Reports anything not handled above, including navigation failures; nothing is
                // rethrown to the caller.
                Crashes.TrackError(ex);
            }
        }


        /// <summary>
        /// Rebuilds a transfer to a known recipient from that recipient's last wire and takes the
        /// user to the first page that still needs input. It resets the editing flags, asks the
        /// server for past transfers, a territory check, the last wire and its summary, then fills
        /// payer, branch or bank, payment method and fees. A local canContinue flag records
        /// failures; errors whose message contains "403 - Unauthorized" leave it set. Only when it
        /// stays true is the flow saved and passed on, and the finally block shows a validation
        /// error otherwise.
        /// </summary>
        public static async Task ShortCut_Transfer(INavigation Navigation, long recipientId)
        {
            // Clears editing state left by an earlier flow and sets ShortCut so later pages and
            // the final hand-off run in shortcut mode.
            AppShell.ValidateByEditigInfo = false;
            AppShell.FromValidate = false;
            AppShell.Level = null;
            AppShell.SummaryEdit = false;
            // Collects names of the calls involved, separated by "; ". Some names are added before
            // a call and others in the catch after a failure, so it lists calls reached as well as
            // calls that failed.
            var methodsFail = string.Empty;
            AppShell.ShortCut = true;
            // The loading dialog is hidden in this method only on the error paths; the success
            // path leaves it to later code.
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            // Starts true; each failed step whose message lacks "403 - Unauthorized" sets it
            // false, which stops the save at the end and makes finally show an error.
            var canContinue = true;

            // Built up step by step below and written to the local database only if every step
            // succeeded.
            TransactionFlow _sqlData = new TransactionFlow();

            var BearerToken = Preferences.Get("BearerToken", "");
            try
            {
                try
                {
                    var BearerTokenLocal = Preferences.Get("BearerToken", "");
                    // Asks for transfers to this recipient up to today's date. The id is narrowed
                    // to int through a string, so an id above int.MaxValue throws and the catch
                    // below records it as a GetTransfers failure.
                    var resultTransfer = await RestApiClient.SendersApiService.GetTransfers("YOUR_SUBSCRIPTION_KEY", Preferences.Get("BearerToken", ""), null, DateTime.Now.ToString("yyyy-MM-dd"), int.Parse(recipientId.ToString()), null, null, null, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                    // With no past transfers there is no wire to copy, so the else branch below
                    // sends the user to start a transfer instead.
                    if (resultTransfer != null && resultTransfer.Records != null && resultTransfer.Records.Count > 0)
                    {
                        GlobalValues.PinNumber = string.Empty;
                        // Starts as an empty object so that, if the territory check fails and the
                        // fallback does not run, the test below sees an empty result.
                        TerritoryTmpOutput resultPrp = new TerritoryTmpOutput();
                        var useGetPreparationWithIP = false;

                        try
                        {
                            // A successful territory check gives a new preparation and transaction
                            // id and turns off the mock flag stored in preferences.
                            resultPrp = await RestApiClient.PricingApiService.GetTerritoryValidation("YOUR_SUBSCRIPTION_KEY", null, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                            Preferences.Set("UseMockService", false);
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                // With the flag set, a second territory call is made with a fixed
                                // address, and its result is stored with the mock flag on and a
                                // fixed state literal used when the state comes back blank.
                                if (useGetPreparationWithIP)
                                {
                                    resultPrp = await RestApiClient.PricingApiService.GetTerritoryValidationTmp("YOUR_SUBSCRIPTION_KEY", "203.0.113.10", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                                    resultPrp.origStateAbbr = !string.IsNullOrEmpty(resultPrp.origStateAbbr) ? resultPrp.origStateAbbr.Trim() : "GA";
                                    Preferences.Set("UseMockService", true);
                                    Preferences.Set("PreparationId", resultPrp.preparationId);
                                    Preferences.Set("TransactionId", resultPrp.transactionId);
                                    Preferences.Set("tempActualState", resultPrp.origStateAbbr);
                                    Preferences.Set("IsInUS", true);
                                }
                                else
                                {
                                    // Without the fallback, a failed check is reported as an
                                    // "Outside USA" analytics event (message and server content
                                    // for API errors) and the user is marked as not in the US; the
                                    // method then continues with the empty result.
                                    if (ex is ApiException)
                                        Analytics.TrackEvent("Outside USA", new Dictionary<string, string> { { "Message", ex.Message }, { "Content", (ex as ApiException).Content } });

                                    Preferences.Set("IsInUS", false);
                                    Crashes.TrackError(ex);
                                }
                            }
                            catch (ApiException apiEx)
                            {
                                // A server error from the fallback is shown to the user and the
                                // method ends; finally still runs but finds canContinue true, so
                                // no second error dialog appears.
                                Preferences.Set("IsInUS", false);
                                Crashes.TrackError(apiEx);
                                UserDialogs.Instance.HideLoading();
                                await HandleError.GetErrors(Navigation, apiEx.Content);
                                return;
                            }
                            catch (Exception oex)
                            {
                                Crashes.TrackError(oex);
                            }
                        }

                        // Continues only when the territory result carries an origin state
                        // abbreviation.
                        if (resultPrp != null && !string.IsNullOrEmpty(resultPrp.origStateAbbr.ToString()))
                        {
                            Preferences.Set("PreparationId", resultPrp.preparationId);
                            // Guid.Parse throws on a malformed id, which ends this path in the
                            // GetTransfers catch below.
                            _sqlData.PreparationId = Guid.Parse(resultPrp.preparationId);
                            Preferences.Set("TransactionId", resultPrp.transactionId);
                            Preferences.Set("tempActualState", resultPrp.origStateAbbr.ToString());
                            // The user counts as in the US only when the origin country is "USA"
                            // in any letter case.
                            Preferences.Set("IsInUS", resultPrp.origCountryAbbr.ToUpper().Equals("USA") ? true : false);

                            // Cleared so optional data from an earlier flow is not reused for this
                            // transfer.
                            GlobalValues.OptionalInfo = null;
                            // Fetches the last wire to this recipient, sending the recipient id
                            // and the new preparation id in the request body.
                            var resultPrpTmp = await RestApiClient.SendersApiService.GetSenderReceiverLastWire(new
                            {
                                _SenderReceiverId = recipientId,
                                _PreparationId = _sqlData.PreparationId
                            }, "YOUR_SUBSCRIPTION_KEY", Preferences.Get("BearerToken", ""), Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                            var responseRecipients = resultPrpTmp;

                            // A null last wire clears canContinue, so finally hides the loading
                            // dialog and shows the error.
                            if (responseRecipients == null)
                                canContinue = false;
                            if (responseRecipients != null)
                            {
                                // Resets the display values for the new flow; payer and branch
                                // names are filled in later only if a matching payer or branch is
                                // found.
                                var recipientDetails = JsonConvert.SerializeObject(responseRecipients);

                                GlobalValues.DestinyFlag = "";
                                // The origin flag is fixed to the US image, while the destination
                                // flag is looked up from the country list further down.
                                GlobalValues.OriginFlag = "ic_usa.png";
                                GlobalValues.PayerName = "";
                                GlobalValues.BranchName = "";
                                GlobalValues.IsNotNewAccount = true;
                                GlobalValues.IsNewAccount = false;
                                GlobalValues.BKStyleId = responseRecipients.styleId;
                                GlobalValues.BKTranTypeId = responseRecipients.tranTypeId;
                                GlobalValues.BKDeliveryMethod = responseRecipients.deliveryType;
                                GlobalValues.userPaymentMethodInfoId = responseRecipients.senderPaymentMethodId;

                                // Copies the last wire's route, currency, delivery and amount into
                                // the new flow; these values drive every pricing and payer call
                                // below.
                                _sqlData.SenderPaymentMethodId = responseRecipients.senderPaymentMethodId;
                                _sqlData.OriCurrency = responseRecipients.oriCurrency;
                                _sqlData.DestCurrency = responseRecipients.destCurrency;
                                _sqlData.DestCountryAbbr = responseRecipients.destCountryAbbr.Trim();
                                _sqlData.DestCountry = responseRecipients.destCountry.Trim();
                                _sqlData.DestState = responseRecipients.destState;
                                _sqlData.OriStateAbbr = responseRecipients.oriStateAbbr;
                                _sqlData.DestCity = responseRecipients.destCity;
                                _sqlData.TranTypeId = responseRecipients.tranTypeId;
                                _sqlData.StyleId = responseRecipients.styleId;
                                _sqlData.DeliveryType = responseRecipients.deliveryType;
                                _sqlData.OriAmount = responseRecipients.oriAmount;

                                // The event id carries a timestamp down to ten-thousandths of a
                                // second, so each call sends a distinct id.
                                branchService.TrackEventExtraData("Amount_to_send", $"amountsend_{DateTime.Now.ToString("yyyyMMddHHmmssffff")}_USD", null, null, (float?)responseRecipients.oriAmount);
                                branchService.TrackEventExtraData("Country_selected", $"country_{responseRecipients.destCountry}", responseRecipients.destCountryAbbr);
                                // Maps the wire to an analytics label: tranTypeId 1 with "W" is
                                // cash pickup, tranTypeId 1 with "D" is home delivery, anything
                                // else is bank deposit.
                                branchService.TrackEventExtraData("Receive_option", responseRecipients.tranTypeId == 1 && responseRecipients.deliveryType.Equals("W") ? "receive_Cash Pickup" : responseRecipients.tranTypeId == 1 && responseRecipients.deliveryType.Equals("D") ? "receive_Home Delivery" : "receive_Bank Deposit");
                                // styleId 3 is labelled best rates, 2 fast delivery and any other
                                // value lowest fees.
                                branchService.TrackEventExtraData("Send_Option", responseRecipients.styleId == 3 ? $"soption_BEST FX RATES" : responseRecipients.styleId == 2 ? $"soption_FAST DELIVER" : $"soption_LOWEST FEES");

                                // The summary of the last wire gives the payer code, branch id and
                                // payment method id that the later steps try to reuse.
                                var GetSummaryResponse = await RestApiClient.WireApiService.GetSummary("YOUR_SUBSCRIPTION_KEY", Preferences.Get("BearerToken", ""), responseRecipients.preparationId.ToString(), Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                                var summaryResult = GetSummaryResponse;

                                if (summaryResult == null)
                                    canContinue = false;
                                if (summaryResult != null)
                                {
                                    // A blank payer code becomes null, which makes the
                                    // precondition check below fail and stops the flow.
                                    _sqlData.AgPayerCode = !string.IsNullOrWhiteSpace(summaryResult.AgPayerCode) ? summaryResult.AgPayerCode.Trim() : null;

                                    ValidateAdditionalRecipientInfoOutput validateAdditionalInfo = new ValidateAdditionalRecipientInfoOutput();
                                    try
                                    {
                                        // The validation call needs a preparation id and a payer
                                        // code; without them a descriptive error is logged and the
                                        // flow is stopped.
                                        if(_sqlData != null && _sqlData.PreparationId != null && !string.IsNullOrWhiteSpace(_sqlData.AgPayerCode))
                                        {
                                            var result = Preferences.Get("BearerToken", "");
                                            validateAdditionalInfo =
                                           await RestApiClient.RecipientsApiService.GetValidateAdditionalRecipientInfo(
                                           "YOUR_SUBSCRIPTION_KEY",
                                           Preferences.Get("BearerToken", ""),
                                           _sqlData.AgPayerCode.Trim(),
                                           _sqlData.TranTypeId,
                                           int.Parse(recipientId.ToString()),
                                           _sqlData.PreparationId.ToString(),
                                           Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);


                                            // Looks up the text of the recipient's ID type among
                                            // the allowed types; it stays null when no type
                                            // matches.
                                            _sqlData.RecipientAdditionalIdType = validateAdditionalInfo.IdentificationTypes.FirstOrDefault(f => f.IdType == validateAdditionalInfo.RecipientDetails.IdType)?.Description;
                                            _sqlData.RecipientAdditionalIdNumber = !string.IsNullOrEmpty(validateAdditionalInfo.RecipientDetails.IdNumber) ? validateAdditionalInfo.RecipientDetails.IdNumber : "";

                                        }
                                        else
                                        {
                                            var sqlDataIsNull = _sqlData == null ? "SqlData is null; " : "";
                                            var sqlDataPrepIsNull = _sqlData != null && _sqlData.PreparationId == null ? "_sqlData.PreparationId is null; " : "";
                                            var sqlDatAgCodeIsNull = _sqlData != null && string.IsNullOrWhiteSpace(_sqlData.AgPayerCode) ? "_sqlData.AgPayerCode is null or empty; " : "";
                                            // The message lists each missing item; for example, an
                                            // empty payer code alone gives "Reason
                                            // _sqlData.AgPayerCode is null or empty; ".
                                            Crashes.TrackError(new Exception($"Error BeneficiaryValidators -> ShortCut_Transfer. Reason {sqlDataIsNull}{sqlDataPrepIsNull}{sqlDatAgCodeIsNull}"));
                                            canContinue = false;
                                        }
                                    }
                                    catch (Exception GetValidateAdditionalRecipientInfoEx)
                                    {
                                        // An unauthorized error does not stop the flow, while any
                                        // other failure does; the same rule is repeated in each
                                        // catch below.
                                        if (!GetValidateAdditionalRecipientInfoEx.Message.Contains("403 - Unauthorized"))
                                            canContinue = false;
                                        methodsFail += $"GetValidateAdditionalRecipientInfo; ";
                                        // Set to null so the hand-off at the end sees no
                                        // validation result after this call fails.
                                        validateAdditionalInfo = null;
                                        Crashes.TrackError(GetValidateAdditionalRecipientInfoEx);
                                    }
                                    
                                    try
                                    {
                                        // The destination flag comes from the country list for the
                                        // origin country: the country is matched by description
                                        // and the currency by code, both ignoring letter case.
                                        var resultCountry = await RestApiClient.PricingApiService.GetCountries(responseRecipients.oriCountryAbbr, "YOUR_SUBSCRIPTION_KEY", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                                        if (resultCountry != null && resultCountry.Count > 0)
                                        {
                                            GlobalValues.DestinyFlag = resultCountry.FirstOrDefault(f => f.Description.ToUpper().Equals(responseRecipients.destCountry.ToUpper())).Currencies.FirstOrDefault(f => f.Code.ToUpper().Equals(responseRecipients.destCurrency.ToUpper())).FlagUrl.ToString();
                                        }
                                    }
                                    catch (Exception GetCountriesEx)
                                    {
                                        if (!GetCountriesEx.Message.Contains("403 - Unauthorized"))
                                            canContinue = false;
                                        methodsFail += $"GetCountries; ";
                                        Crashes.TrackError(GetCountriesEx);
                                    }

                                    
                                    try
                                    {
                                        var recipientDetail = await RestApiClient.RecipientsApiService.GetRecipientDetail(
                                                "YOUR_SUBSCRIPTION_KEY",
                                                Preferences.Get("BearerToken", ""),
                                                recipientId,
                                                _sqlData.PreparationId.ToString(),
                                                Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                                        if (recipientDetail != null)
                                        {
                                            // Stores the recipient as JSON in the flow; the cash
                                            // and home city and state come from the last wire
                                            // rather than from the recipient record.
                                            _sqlData.RecipientInfo = JsonConvert.SerializeObject(new RecipientsDetails
                                            {
                                                RecipientId = int.Parse(recipientId.ToString()),
                                                FullName = recipientDetail.FullName,
                                                FirstName = recipientDetail.FirstName,
                                                Last1 = recipientDetail.Last1,
                                                Last2 = recipientDetail.Last2,
                                                Country = recipientDetail.Country,
                                                CountryAbbr = recipientDetail.CountryAbbr,
                                                State = recipientDetail.State,
                                                CashHomeCity = _sqlData.DestCity,
                                                CashHomeState = _sqlData.DestState,
                                                City = recipientDetail.City,
                                                Zip = recipientDetail.Zip,
                                                Phone = recipientDetail.Phone,
                                                Address = recipientDetail.Address,
                                                Nickname = recipientDetail.Nickname,
                                                ImageUrl = recipientDetail.ImageUrl?.ToString()
                                            });
                                        }
                                    }
                                    catch (Exception GetRecipientDetailEx)
                                    {
                                        if (!GetRecipientDetailEx.Message.Contains("403 - Unauthorized"))
                                            canContinue = false;
                                        methodsFail += $"GetRecipientDetail; ";
                                        Crashes.TrackError(GetRecipientDetailEx);
                                    }

                                    

                                    try
                                    {
                                        // Cash pickup needs a payer chosen by state and city;
                                        // other transfer types reuse a saved bank account of the
                                        // recipient instead.
                                        if (_sqlData.TranTypeId == (int)PaymentWayEnum.CashPickup)
                                        {
                                            FeeRatesOutput GetFeesResponse = new FeeRatesOutput();
                                            try
                                            {
                                                // This first price check only supplies the
                                                // destination amount for the payer search; an amount
                                                // of zero is sent as "1".
                                                GetFeesResponse = await RestApiClient.PricingApiService.GetFeeRates(_sqlData.PreparationId.ToString(), responseRecipients.destCountryAbbr.Trim(), responseRecipients.destCurrency.Trim(), responseRecipients.oriCountryAbbr, responseRecipients.oriStateAbbr.Trim(), _sqlData.StyleId.ToString(), _sqlData.TranTypeId.ToString(), _sqlData.DeliveryType, _sqlData.OriCurrency, responseRecipients.channelId.ToString(), "YOUR_SUBSCRIPTION_KEY", responseRecipients.oriAmount != 0 ? responseRecipients.oriAmount.ToString() : "1", null, null, null, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                                                _sqlData.DestAmount = (double)GetFeesResponse.DestAmount;
                                            }
                                            catch (Exception GetFeeRatesEx)
                                            {
                                                if (!GetFeeRatesEx.Message.Contains("403 - Unauthorized"))
                                                    canContinue = false;
                                                methodsFail += $"GetFeeRates; ";
                                                Crashes.TrackError(GetFeeRatesEx);
                                            }

                                            // Added before the call because this call has no catch
                                            // of its own; a failure goes to the outer catch, which
                                            // does not add a name.
                                            methodsFail += $"GetPayerByStateCity; ";
                                            // The token source is never cancelled here, so both
                                            // payer calls run until they finish or fail.
                                            CancellationTokenSource cts = new CancellationTokenSource();
                                            var ct = cts.Token;
                                            var payersList =
                                                await RestApiClient.PayersApiService.GetPayerByStateCity(
                                                    "YOUR_SUBSCRIPTION_KEY",
                                                    Preferences.Get("BearerToken", ""),
                                                    ct,
                                                    responseRecipients.preparationId.ToString(),
                                                    _sqlData.DestCountryAbbr.Trim(),
                                                    _sqlData.DestCity,
                                                    _sqlData.TranTypeId,
                                                    _sqlData.DeliveryType,
                                                    _sqlData.OriAmount,
                                                    _sqlData.OriCurrency,
                                                    _sqlData.DestAmount,
                                                    _sqlData.DestCurrency,
                                                    _sqlData.DestState,
                                                    Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                                            // Finds the payer from the last wire by code, trimmed
                                            // and ignoring letter case; with no match, no payer or
                                            // branch is set.
                                            var payerInfo = payersList.FirstOrDefault(f => f.payerCode.Trim().ToUpper().Equals(_sqlData.AgPayerCode.Trim().ToUpper()));

                                            if (payerInfo != null)
                                            {
                                                branchService.TrackEventExtraData("Payer_selected_cash_payer_or_bank", responseRecipients.tranTypeId == 1 && responseRecipients.deliveryType.Equals("W") ? "payer_Cash Payer" : responseRecipients.tranTypeId == 1 && responseRecipients.deliveryType.Equals("D") ? "payer_Home Payer" : "payer_Bank Payer", payerInfo.payerName);
                                                GlobalValues.PayerName = payerInfo.payerName;
                                                validateAdditionalInfo.AccountId = payerInfo.payerId;
                                                var resultPayerPatch = new PayerPatchInput
                                                {
                                                    PreparationId = _sqlData.PreparationId.ToString(),
                                                    PayerCode = _sqlData.AgPayerCode,
                                                    BranchId = payerInfo.defaultBranchId,
                                                };
                                                // A payer that does not require a branch gets the
                                                // recipient id in the patch and uses its default
                                                // branch.
                                                if (payerInfo.mustSelectBranch == 0)
                                                {
                                                    resultPayerPatch.RecipientId = recipientId;
                                                }

                                                methodsFail += $"PatchPayer; ";
                                                await RestApiClient.WireApiService.PatchPayer("YOUR_SUBSCRIPTION_KEY", Preferences.Get("BearerToken", ""), resultPayerPatch, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                                                // No branch to choose: the branch id is cleared and
                                                // the payer's code, id and default branch are stored
                                                // in the flow.
                                                if (payerInfo.mustSelectBranch == 0)
                                                {
                                                    GlobalValues.BranchName = string.Empty;
                                                    _sqlData.BranchId = string.Empty;
                                                    _sqlData.AgPayerCode = payerInfo.payerCode.Trim();
                                                    _sqlData.AgPayerId = payerInfo.payerId.ToString();
                                                    _sqlData.DefaultBranchId = payerInfo.defaultBranchId;
                                                }
                                                else
                                                {
                                                    methodsFail += $"GetPayerBranches; ";
                                                    // Loads the payer's branches with fixed paging and
                                                    // sort arguments, then looks for the branch used on
                                                    // the last wire.
                                                    var branchDetailList = await RestApiClient.PayersApiService.GetPayerBranches("YOUR_SUBSCRIPTION_KEY", Preferences.Get("BearerToken", ""), ct, _sqlData.PreparationId.ToString(), _sqlData.DestCountryAbbr.Trim(), _sqlData.TranTypeId, _sqlData.DeliveryType, _sqlData.OriAmount, _sqlData.OriCurrency, _sqlData.DestAmount, _sqlData.DestCurrency, _sqlData.DestState, _sqlData.DestCity, _sqlData.AgPayerCode.Trim(), 1000, 1, "BranchId", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                                                    if (branchDetailList != null && branchDetailList.records != null)
                                                    {
                                                        // Compares against the branch id from the summary; a
                                                        // summary branch id that is not a whole number
                                                        // throws here and is handled by the outer catch.
                                                        var branchDetailInfo = branchDetailList.records.FirstOrDefault(f => f.branchId == int.Parse(summaryResult.BranchId.ToString()));
                                                        if (branchDetailInfo != null)
                                                        {
                                                            GlobalValues.BranchName = branchDetailInfo.brPlaceName;
                                                            _sqlData.BranchId = branchDetailInfo.branchId.ToString();
                                                            _sqlData.AgPayerCode = payerInfo.payerCode.Trim();
                                                            _sqlData.AgPayerId = payerInfo.payerId.ToString();
                                                            _sqlData.DefaultBranchId = payerInfo.defaultBranchId;

                                                            var resultPayerBranch = new BranchInput
                                                            {
                                                                PreparationId = _sqlData.PreparationId.ToString(),
                                                                BranchId = branchDetailInfo.branchId
                                                            };
                                                            methodsFail += $"PatchBranch; ";
                                                            await RestApiClient.WireApiService.PatchBranch("YOUR_SUBSCRIPTION_KEY", Preferences.Get("BearerToken", ""), resultPayerBranch, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                                                        }
                                                        else
                                                        {
                                                            // When the last wire's branch is not offered any
                                                            // more, both display names are cleared so no old
                                                            // payer or branch is shown.
                                                            GlobalValues.PayerName = string.Empty;
                                                            GlobalValues.BranchName = string.Empty;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        GlobalValues.PayerName = string.Empty;
                                                        GlobalValues.BranchName = string.Empty;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            methodsFail += $"GetSavedBankAccounts; ";
                                            // Finds the recipient's saved account whose payer code
                                            // matches the last wire's payer code, trimmed and
                                            // ignoring letter case.
                                            var savedBanks = await RestApiClient.RecipientsApiService.GetSavedBankAccounts("YOUR_SUBSCRIPTION_KEY", Preferences.Get("BearerToken", ""), Convert.ToInt32(recipientId), Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                                            var selectedSavedBank = savedBanks.FirstOrDefault(f => f.PayerCode.Trim().ToUpper().Equals(_sqlData.AgPayerCode.Trim().ToUpper()));
                                            if (selectedSavedBank != null)
                                            {
                                                branchService.TrackEventExtraData("Payer_selected_cash_payer_or_bank", responseRecipients.tranTypeId == 1 && responseRecipients.deliveryType.Equals("W") ? "payer_Cash Payer" : responseRecipients.tranTypeId == 1 && responseRecipients.deliveryType.Equals("D") ? "payer_Home Payer" : "payer_Bank Payer", selectedSavedBank.Name);

                                                // Round trip through the converter type so the
                                                // selected bank can be set on the converted form and
                                                // carried back into the flow.
                                                var resultSqlConvert = TransactionFlowConverter.ConvertFrom(_sqlData);
                                                resultSqlConvert.RecipientSelectedBank = selectedSavedBank;
                                                _sqlData = TransactionFlowConverter.ConvertBack(resultSqlConvert);
                                                // Set again after the round trip so the flow keeps
                                                // the saved account's trimmed payer code.
                                                _sqlData.AgPayerCode = selectedSavedBank.PayerCode.Trim();
                                                validateAdditionalInfo.AccountId = selectedSavedBank.AccountId;

                                                var recipientBankAccountDto = new RecipientBankAccountPatchInput
                                                {
                                                    PreparationId = summaryResult.PreparationId.ToString(),
                                                    BankAccountId = selectedSavedBank.AccountId,
                                                    PayerCode = _sqlData.AgPayerCode
                                                };
                                                methodsFail += $"UpdateRecipientBankAccount; ";
                                                await RestApiClient.WireApiService.UpdateRecipientBankAccount("YOUR_SUBSCRIPTION_KEY", Preferences.Get("BearerToken", ""), recipientBankAccountDto, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                                            }
                                        }
                                    }
                                    catch (Exception GetPayerEx)
                                    {
                                        if (!GetPayerEx.Message.Contains("403 - Unauthorized"))
                                            canContinue = false;
                                        Crashes.TrackError(GetPayerEx);
                                    }


                                    //Busqueda de metodos de pago
                                    try
                                    {
                                        var paymentOptions = (await RestApiClient.SendersApiService.GetPaymentMethods("YOUR_SUBSCRIPTION_KEY", Preferences.Get("BearerToken", ""), Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish));
                                        // Reuses the last wire's payment method only if it is
                                        // still available; otherwise the flow keeps an empty
                                        // sender bank.
                                        var userBank = paymentOptions.FirstOrDefault(f => f.IsAvailable && f.UserPaymentMethodInfoId == int.Parse(summaryResult.UserPaymentMethodId.ToString()));

                                        if (userBank != null)
                                        {
                                            // Labels the method for analytics: "BANK", "BANCO" or
                                            // "ACH" in the description means a bank account;
                                            // otherwise "DEBIT" means a debit card and anything
                                            // else a credit card. For example, "Visa Debit" gives
                                            // the debit label.
                                            branchService.TrackEventExtraData("Payment_method_selected", userBank.Description.ToUpper().Contains("BANK") || userBank.Description.ToUpper().Contains("BANCO") || userBank.Description.ToUpper().Contains("ACH") ? "payment_Bank Account" : !userBank.Description.ToUpper().Contains("DEBIT") ? "payment_Credit Card" : "payment_Debit Card", userBank.Description);
                                            _sqlData.SenderSelectedBank = JsonConvert.SerializeObject(userBank);

                                            var resultPaymentMethod = new PaymentMethodInput();
                                            resultPaymentMethod.PreparationId = _sqlData.PreparationId.ToString();
                                            // The method id is converted through a string, so an
                                            // id that is not a whole number throws and is handled
                                            // by the catch below.
                                            resultPaymentMethod.UserPaymentMethodInfoId = long.Parse(summaryResult.UserPaymentMethodId.ToString());

                                            await RestApiClient.WireApiService.PatchPaymentMethod("YOUR_SUBSCRIPTION_KEY", Preferences.Get("BearerToken", ""), resultPaymentMethod, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                                        }
                                        else
                                            _sqlData.SenderSelectedBank = "";
                                    }
                                    catch (Exception GetPaymentMethodEx)
                                    {
                                        if (!GetPaymentMethodEx.Message.Contains("403 - Unauthorized"))
                                            canContinue = false;
                                        methodsFail += $"GetPaymentMethods; ";
                                        Crashes.TrackError(GetPaymentMethodEx);
                                    }

                                    FeeRatesOutput resultPFR = new FeeRatesOutput();
                                    try
                                    {
                                        // Final price check, now with the sender's payment method
                                        // and the chosen payer code, so fees reflect the actual
                                        // choices.
                                        resultPFR = await RestApiClient.PricingApiService.GetFeeRates(_sqlData.PreparationId.ToString(), responseRecipients.destCountryAbbr.Trim(), responseRecipients.destCurrency.Trim(), responseRecipients.oriCountryAbbr, responseRecipients.oriStateAbbr.Trim(), _sqlData.StyleId.ToString(), _sqlData.TranTypeId.ToString(), _sqlData.DeliveryType, _sqlData.OriCurrency, responseRecipients.channelId.ToString(), "YOUR_SUBSCRIPTION_KEY", responseRecipients.oriAmount != 0 ? responseRecipients.oriAmount.ToString() : "1", null, _sqlData.SenderPaymentMethodId, _sqlData.AgPayerCode, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                                        // Overwrites the amounts from the last wire with the newly
                                        // quoted origin, destination and total amounts.
                                        _sqlData.OriAmount = (double)resultPFR.OrigAmount;
                                        _sqlData.DestAmount = (double)resultPFR.DestAmount;
                                        _sqlData.TotalAmount = (double)resultPFR.TotalAmount;
                                    }
                                    catch (Exception resultPFREx)
                                    {
                                        if (!resultPFREx.Message.Contains("403 - Unauthorized"))
                                            canContinue = false;
                                        methodsFail += $"GetFeeRates; ";
                                        Crashes.TrackError(resultPFREx);
                                    }

                                    //Verificación en base de datos local

                                    try
                                    {
                                        // Saves and continues only when no step set canContinue
                                        // false; otherwise this block returns and finally shows
                                        // the error.
                                        if (canContinue)
                                        {
                                            // A row with the same preparation id is updated in
                                            // place.
                                            var sqlTmp = await App.TransactionFlowDatabase.Get(x => x.PreparationId == _sqlData.PreparationId);
                                            if (sqlTmp != null && !string.IsNullOrEmpty(sqlTmp.PreparationId.ToString()))
                                            {
                                                await App.TransactionFlowDatabase.Update(_sqlData);
                                            }
                                            else
                                            {
                                                // With no matching row, the table gets the new flow;
                                                // if rows exist, the first one is deleted before
                                                // inserting.
                                                var result = await App.TransactionFlowDatabase.Get();
                                                if (result.Count == 0)
                                                {
                                                    await App.TransactionFlowDatabase.Insert(_sqlData);
                                                }
                                                else
                                                {
                                                    await App.TransactionFlowDatabase.Delete(result[0]);
                                                    await App.TransactionFlowDatabase.Insert(_sqlData);
                                                }
                                            }



                                            GlobalValues.IsSendMoney = true;
                                            AppShell.SendInProcess = true;
                                            // Not awaited because the method is async void; it
                                            // reports its own errors, and ShortCut is true so it
                                            // runs in shortcut mode.
                                            FlowBeneficiaryAdditionalInfo(_sqlData, Navigation, null, validateAdditionalInfo, false, AppShell.ShortCut);
                                        }

                                        // Returns in both cases; finally still runs and shows an
                                        // error only when canContinue is false.
                                        return;
                                    }
                                    catch (Exception saveSQLiteEx)
                                    {
                                        if (!saveSQLiteEx.Message.Contains("403 - Unauthorized"))
                                            canContinue = false;
                                        methodsFail += $"Save SqlData; ";
                                        Crashes.TrackError(saveSQLiteEx);
                                        // A save failure ends the method here; finally shows the
                                        // error if canContinue was cleared just above.
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // No earlier transfer to this recipient: subscribers to this message are
                        // told to start a normal transfer.
                        MessagingCenter.Send<string>("Redirect", "RedirectStartTransfer");
                    }
                    // Ends the successful path, whether or not a wire was found; finally only acts
                    // if canContinue is false.
                    return;
                }
                catch(Exception GetTransfersEx)
                {
                    // Failures that escape the steps above, such as a GetTransfers or last-wire
                    // error, end up here and follow the same 403 rule.
                    if (!GetTransfersEx.Message.Contains("403 - Unauthorized"))
                        canContinue = false;
                    methodsFail += $"GetTransfers; ";
                    Crashes.TrackError(GetTransfersEx);
                }
            }
            catch (ApiException ex)
            {
                // An API error reaching this level always stops the flow, whatever its message.
                canContinue = false;
                methodsFail += $"General; ";
                Crashes.TrackError(ex);
            }
            finally
            {
                // Shows the generic validation error title once, after the loading dialog is
                // hidden, whenever any step cleared canContinue.
                var customErrorMessage = string.Empty;
                customErrorMessage = AppResources.ErrorTitle_Validation;
                if (!canContinue)
                {
                    UserDialogs.Instance.HideLoading();
                    await HandleError.GetErrors(Navigation, customErrorMessage);
                }
            }
        }
        #endregion
    }
}

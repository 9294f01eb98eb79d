/*
 * Shows and manages one saved recipient fetched from the recipients API by id. LoadReceiverDetails
 * turns the API output into a RecipientUpdateInput that becomes CurrentRecipient, feeds the
 * nickname, full name and image bindings, and fills the shared GlobalValues.RecipientUpdateInput.
 * The name and phone editors replace that global after saving. The edit commands push those
 * editors with the recipient passed as the command parameter. Saving the nickname and deleting
 * both call the API, send "reload" and pop. Next and Delete do nothing until loading has produced
 * a CurrentRecipient.
 */
using System;
using Acr.UserDialogs;
using BeldaRo.Data;
using BeldaRo.Data.Recipients.RecipientDeleteInput;
using BeldaRo.Data.Recipients.RecipientUpdateInput;
using BeldaRo.Localization;
using BeldaRo.Utils;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Refit;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using static BeldaRo.Data.RestApiClient;

namespace BeldaRo.ViewModels
{
    /// <summary>
    /// View model of a saved recipient's page (from the recipient list): shows the recipient,
    /// saves a new nickname, opens the name and phone/address editors, and deletes the recipient.
    /// Saving and deleting send "reload" so the recipient list refreshes.
    /// </summary>
    public class EditRecipientViewModel : BaseViewModel
    {
        private const string ApiKey = "YOUR_API_KEY";
        public static string TAG = "EditRecipientViewModel";
        private RecipientUpdateInput currentRecipient;
        /// <summary>
        /// Edited separately from CurrentRecipient and copied into it only when saving.
        /// </summary>
        private string nickName;
        private string fullName;
        private string imageUrl;

        public Command BackCommand { get; }
        public Command HelpCommand { get; }
        public Command NextCommand { get; }
        public Command DeleteCommand { get; }
        public Command<RecipientUpdateInput> EditRecipientNameCommand { get; }
        public Command<RecipientUpdateInput> EditRecipientPhoneCommand { get; }

        public EditRecipientViewModel()
        {
            BackCommand = new Command(() => BackCommandExecute());
            HelpCommand = new Command(() => HelpCommandExecute());
            NextCommand = new Command(() => NextCommandExecute());
            DeleteCommand = new Command(() => DeleteCommandExecute());
            // The recipient comes from the command parameter bound in the page, not from
            // CurrentRecipient.
            EditRecipientNameCommand = new Command<RecipientUpdateInput>(async (recipient) => await Navigation.PushAsync(new EditRecipientNamePage(recipient)));
            EditRecipientPhoneCommand = new Command<RecipientUpdateInput>(async (recipient) => await Navigation.PushAsync(new EditRecipientPhoneAddressPage(recipient)));
        }

        public RecipientUpdateInput CurrentRecipient
        {
            get => currentRecipient;
            set => SetProperty(ref currentRecipient, value);
        }

        public string NickName
        {
            get => nickName;
            set => SetProperty(ref nickName, value);
        }

        public string FullName
        {
            get => fullName;
            set => SetProperty(ref fullName, value);
        }

        public string ImageUrl
        {
            get => imageUrl;
            set => SetProperty(ref imageUrl, value);
        }

        /// <summary>
        /// Loads the recipient with the given id (the list passes a long) from the backend.
        /// </summary>
        public async void LoadReceiverDetails(object receiverId)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                // Convert.ToInt64 accepts a long, an int or a numeric string. Null gives 0, and a
                // non-numeric value throws, which the general catch logs.
                long id = Convert.ToInt64(receiverId);
                // Sends the stored PreparationId preference along with the id. English is used
                // only when Language is "en-US".
                var output = await RecipientsApiService.GetRecipientDetail(ApiKey, Preferences.Get("BearerToken", ""), id, Preferences.Get("PreparationId", ""), Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                // A null output leaves the page and the global state as they were.
                if (output != null)
                {
                    // CountryAbbr is trimmed here, and the phone/address editor passes it
                    // unchanged to its states and cities lookups. A blank phone or address from
                    // the backend starts with its not-available flag set, e.g. Phone "  " keeps
                    // that text and sets PhoneNotAvailable to true.
                    CurrentRecipient = new RecipientUpdateInput
                    {
                        RecipientId = id,
                        FirstName = output.FirstName,
                        Last1 = output.Last1,
                        Last2 = output.Last2,
                        FullName = output.FullName,
                        Nickname = output.Nickname,
                        Country = output.Country,
                        CountryAbbr = output.CountryAbbr?.Trim(),
                        State = output.State,
                        City = output.City,
                        Zip = output.Zip,
                        Phone = output.Phone ?? string.Empty,
                        Address = output.Address ?? string.Empty,
                        PhoneNotAvailable = string.IsNullOrWhiteSpace(output.Phone),
                        AddressNotAvailable = string.IsNullOrWhiteSpace(output.Address),
                        ImageUrl = output.ImageUrl?.ToString()
                    };
                    // Shared with the editors, which replace it after saving. DeleteCommand clears
                    // it.
                    GlobalValues.RecipientUpdateInput = CurrentRecipient;
                    NickName = output.Nickname;
                    FullName = output.FullName;
                    ImageUrl = CurrentRecipient.ImageUrl;
                }
            }
            catch (ApiException ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
                // This branch hides the dialog before showing the backend's error. The HideLoading
                // after the try then runs on every path.
                await HandleError.GetErrors(Navigation, ex.Content);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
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
        /// Saves the nickname.
        /// </summary>
        public async void NextCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-NextCommandExecute");
            if (CurrentRecipient == null)
            {
                return;
            }
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                // Only the nickname changes on the loaded recipient. An entry of only spaces
                // becomes an empty string, and null stays null.
                CurrentRecipient.Nickname = NickName?.Trim();
                await RecipientsApiService.UpdateRecipientNickName(ApiKey, Preferences.Get("BearerToken", ""), CurrentRecipient, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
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

        /// <summary>
        /// Asks for confirmation, deletes the recipient and returns to the list.
        /// </summary>
        public async void DeleteCommandExecute()
        {
            Analytics.TrackEvent(TAG + "-DeleteCommandExecute");
            if (CurrentRecipient == null)
            {
                return;
            }
            try
            {
                // Shows the recipient's full name as the message under the delete title.
                // Cancelling returns before anything is sent or the loading dialog opens.
                var confirmed = await UserDialogs.Instance.ConfirmAsync(CurrentRecipient.FullName, AppResources.EditRecipient_Delete, AppResources.Common_Alert_OkButton, AppResources.Common_Alert_CancelButton);
                if (!confirmed)
                {
                    return;
                }
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                // The delete is sent with only the RecipientId.
                await RecipientsApiService.DeleteRecipient(ApiKey, Preferences.Get("BearerToken", ""), new RecipientDeleteInput { RecipientId = CurrentRecipient.RecipientId }, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                // Cleared so the global no longer holds the deleted recipient.
                GlobalValues.RecipientUpdateInput = null;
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
    }
}

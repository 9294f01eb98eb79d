/*
 * Drives a step in the sender additional-info flow where the user picks a relationship from a list
 * fetched from the server. Load fetches the relations for the current language, fills the bound
 * collection and restores an earlier choice from the shared GlobalValues state. Setting
 * SelectRelation writes the choice into GlobalValues.OptionalInfo and re-checks whether Next is
 * enabled. Next copies the choice into GlobalValues.OptionalInfoBK before pushing the next page,
 * and Close picks its destination from AppShell.FromValidate and AppShell.Level.
 */
#region

using System;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using BeldaRo.Data;
using static BeldaRo.Data.RestApiClient;
using BeldaRo.Data.Senders;
using BeldaRo.Data.Wire.WireInput;
using BeldaRo.Localization;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

#endregion

namespace BeldaRo.ViewModels
{
    public class SenderAdditionalInfoFourViewModel : BaseViewModel
    {
        /// <summary>
        /// Bound list of choices; Load appends fetched items and then trims entries from the front.
        /// </summary>
        public ObservableCollection<Relation> relations = new ObservableCollection<Relation>();

        public Relation selectrelation;

        public bool isEnabledNextBtn;
        private string showDescription;

        public SenderAdditionalInfoFourViewModel()
        {
            HelpCommand = new Command(() => HelpCommandExecute());
            CloseCommand = new Command(() => CloseCommandExecute());
            NextCommand = new Command(() => NextCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            // Nothing loads at construction; the view has to execute LoadCommand.
            LoadCommand = new Command(Load);
        }

        public Command HelpCommand { get; set; }
        public Command NextCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command LoadCommand { get; set; }


        public ObservableCollection<Relation> Relations
        {
            get => relations;
            set => SetProperty(ref relations, value);
        }


        public Relation SelectRelation
        {
            get => selectrelation;
            set
            {
                SetProperty(ref selectrelation, value);

                // The description is copied only when OptionalInfo exists, but ValidateFields
                // still runs, so clearing the selection turns Next off.
                if (GlobalValues.OptionalInfo != null && selectrelation != null)
                {
                    ShowDescription = selectrelation.Description;

                    GlobalValues.OptionalInfo.SndRevRelationship = selectrelation.Description;
                    GlobalValues.OptionalInfo.SelectRelation = selectrelation;
                }

                ValidateFields();
            }
        }

        public bool IsEnabledNextBtn
        {
            get => isEnabledNextBtn;
            set => SetProperty(ref isEnabledNextBtn, value);
        }

        public string ShowDescription
        {
            get => showDescription;
            set => SetProperty(ref showDescription, value);
        }

        public async void CloseCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            // FromValidate with Level 1 resets the flow and opens send money, Level 2 opens the
            // summary, and any other case clears the stack and jumps to the about route.
            if (AppShell.FromValidate && AppShell.Level == 1)
            {
                await AppShell.resetFlowToSendMoney();
                await Shell.Current.Navigation.PushAsync(new SendMoneyPage());
            }
            else if (AppShell.FromValidate && AppShell.Level == 2)
            {
                await Navigation.PushAsync(new SummaryPage());
            }
            else
            {
                // ToList takes a snapshot because RemovePage changes NavigationStack, and
                // enumerating the live stack while removing would throw.
                foreach (var page in Navigation.NavigationStack.ToList())
                    if (page != null)
                        Navigation.RemovePage(page);

                await Shell.Current.GoToAsync($"//{nameof(AboutPage)}");
            }
        }


        public async void NextCommandExecute()
        {
            try
            {
                // Both branches store the same value; the else branch first creates the backup
                // object so it can be assigned. If OptionalInfo is null, the backup's selection
                // becomes null.
                if (GlobalValues.OptionalInfoBK != null)
                {
                    GlobalValues.OptionalInfoBK.SelectRelation = GlobalValues.OptionalInfo?.SelectRelation;
                }
                else
                {
                    GlobalValues.OptionalInfoBK = new WireInput();
                    GlobalValues.OptionalInfoBK.SelectRelation = GlobalValues.OptionalInfo?.SelectRelation;
                }

                await Navigation.PushAsync(new SenderAdditionalInfoFivePage());
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(ex.Message, "Error", AppResources.OutsideUsOk);
            }
        }

        public async void OnAppearing()
        {
        }

        public async void Load()
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

                // Only a stored "en-US" maps to English; any other value, including the default
                // "en-MX", maps to Spanish. A missing token is sent as an empty string.
                var Query = await SendersApiService.GetRelations("YOUR_API_KEY",
                    Preferences.Get("BearerToken", ""),
                    Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                // A null or empty result leaves Relations as it was.
                if (Query != null && Query.Count > 0)
                {
                    Query.ForEach(x => { Relations.Add(x); });

                    // After an earlier load, the new items sit behind the old ones, and this loop
                    // removes exactly Query.Count items at index 0. For example, 4 old plus 4
                    // fetched gives 8 > 4, and four removals leave the 4 fetched items.
                    if (Relations.Count() > Query.Count())
                        for (var i = 1; i <= Query.Count(); i++)
                            Relations.RemoveAt(0);

                    if (GlobalValues.OptionalInfo != null && GlobalValues.OptionalInfo.SelectRelation != null &&
                        Relations != null)
                    {
                        // Matching goes by Id because the fetched items are new instances. The
                        // match is set through SelectRelation so the description and Next state
                        // update.
                        var list = new System.Collections.Generic.List<Relation>(Relations);
                        var index = list.FindIndex(x => x.Id == GlobalValues.OptionalInfo.SelectRelation.Id);
                        if (index != -1) SelectRelation = Relations[index];
                    }


                    // When returning from validation, the backed-up selection overrides the Id
                    // match and is assigned as the stored instance.
                    if (AppShell.FromValidate)
                        if (GlobalValues.OptionalInfoBK != null && GlobalValues.OptionalInfoBK.SelectRelation != null &&
                            Relations != null)
                            SelectRelation = GlobalValues.OptionalInfoBK.SelectRelation;
                }

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                // Failures are reported to App Center and the loading dialog is hidden, with no
                // alert to the user.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
            }
        }

        public void OnDisappearing()
        {
        }


        public async void BackCommandExecute()
        {
            // In Shell, ".." goes back one level.
            await Shell.Current.GoToAsync("..");
        }

        #region Commands

        public void HelpCommandExecute()
        {
            try
            {
                Navigation.ShowPopup(new HelpPopUp());
            }
            catch (Exception ex)
            {
                // A failure to show the popup is only reported to App Center.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        #endregion

        private void ValidateFields()
        {
            // Next is enabled only when a relation is selected and its description has
            // non-whitespace text.
            IsEnabledNextBtn = SelectRelation != null && !string.IsNullOrWhiteSpace(SelectRelation.Description);
        }
    }
}

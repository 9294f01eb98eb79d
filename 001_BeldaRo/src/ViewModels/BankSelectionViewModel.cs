/*
 * Drives a bank-picker screen for a transfer in progress. OnAppearing loads the stored transaction
 * row for the saved preparation id, asks the payer service for matching banks, decorates each
 * record and fills two collections: BanksList is what the screen shows, and BanksListTmp keeps the
 * full result that SearchText filters from. Choosing a bank writes its branch id into the
 * transaction row and opens the details page. OnAppearing has to run before a bank is chosen,
 * since OpenBankDetails updates the SqlData loaded there.
 */
using Acr.UserDialogs;
using BeldaRo.Data;
using BeldaRo.Data.Payer.GetBanksOutput;
using BeldaRo.Data.SQLite;
using BeldaRo.Localization;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace BeldaRo.ViewModels
{
    public class BankSelectionViewModel:BaseViewModel
    {
        /// <summary>
        /// Only passed on to RecipientBankDetailsPage when a bank is opened.
        /// </summary>
        private int? level = null;
        private string searchText;
        /// <summary>
        /// Decides where CloseCommand goes: false pushes a new SendMoneyPage, true pops one Shell
        /// level.
        /// </summary>
        private bool fromValidateInfo = false;
        private TransactionFlow sqlData = new TransactionFlow();
        private ObservableCollection<Record> banksList = new ObservableCollection<Record>();
        private ObservableCollection<Record> banksListTmp = new ObservableCollection<Record>();
        private Record selectedBank;
        public Command CloseCommand { get; set; }
        public Command HelpCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command SelectedBankChangedCommand { get; set; }
        public int? Level
        {
            get => level;
            set
            {
                SetProperty(ref level, value);
            }
        }
        public string SearchText
        {
            get => searchText;
            set
            {
                SetProperty(ref searchText, value);
                
                // Filtering always starts from the unfiltered BanksListTmp, so a search can both
                // narrow and widen. Both sides are upper-cased, so "nor" keeps any bank whose name
                // contains "NOR".
                if (!string.IsNullOrEmpty(searchText))
                {                   
                  
                    BanksList = new ObservableCollection<Record>(BanksListTmp.Where(w => w.BankName.ToUpper().Contains(value.ToUpper())));
                }
                else
                {
                    // Clearing the text restores a copy of the full list only when one was loaded;
                    // otherwise the shown list stays as it is.
                    if (BanksListTmp != null && BanksListTmp.Count > 0)                     
                    {
                        BanksList = new ObservableCollection<Record>(BanksListTmp);
                    }
                    
                }
                
            }
        }
        public bool FromValidateInfo
        {
            get => fromValidateInfo;
            set
            {
                SetProperty(ref fromValidateInfo, value);
            }
        }
        public TransactionFlow SqlData
        {
            get => sqlData;
            set
            {
                SetProperty(ref sqlData, value);
            }
        }
        public ObservableCollection<Record> BanksList
        {
            get => banksList;
            set
            {
                SetProperty(ref banksList, value);
            }
        }
        public ObservableCollection<Record> BanksListTmp
        {
            get => banksListTmp;
            set
            {
                SetProperty(ref banksListTmp, value);
            }
        }
        public Record SelectedBank
        {
            get => selectedBank;
            set
            {
                SetProperty(ref selectedBank, value);
            }
        }
        public BankSelectionViewModel()
        {
            HelpCommand = new Command(() => HelpCommandExecute());
            CloseCommand = new Command(() => CloseCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            SelectedBankChangedCommand = new Command(() => SelectedBankChangedCommandExecute());
        }
        async void CloseCommandExecute()
        {         
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            
            if (!FromValidateInfo)                            
            {
                
                await Shell.Current.Navigation.PushAsync(new SendMoneyPage() { });
            }
            else
            {
                await Shell.Current.GoToAsync("..");
            }


        }

        async void SelectedBankChangedCommandExecute()
        {
            // A null SelectedBank is ignored, so clearing the selection opens nothing.
            if(SelectedBank!=null)
            {
                OpenBankDetails(SelectedBank);
            }
        }
        public async void OnAppearing()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            try
            {
                // Guid.Parse throws on an empty or malformed stored id; that is tracked below.
                Guid prepId = Guid.Parse(Preferences.Get("PreparationId", "").ToString());
                // This row supplies every amount, currency and country sent to the bank query, and
                // OpenBankDetails later updates it with the chosen branch.
                var _sqlData = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);


                SqlData = _sqlData;

                var token = Preferences.Get("BearerToken", "");
                // The language argument is English only when the saved language is exactly
                // "en-US"; any other value, including the "en-MX" default, sends Spanish.
                var request = await RestApiClient.PayersApiService.GetBanks("YOUR_APP_ACCOUNT_NO",
                    Preferences.Get("BearerToken", ""), SqlData.PreparationId.ToString(),
                      SqlData.DestCountryAbbr, SqlData.OriAmount, SqlData.OriCurrency, SqlData.DestAmount
                      , SqlData.DestCurrency, 100, 1, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish
                   );

                // A null or empty Records list leaves both collections as they were.
                if (request.Records?.Count>0)
                {
                    var records = new ObservableCollection<Record>();
                    foreach (var item in request.Records)
                    {
                        if (item != null)
                        {
                            // A record is flagged as better rate when its FxGroupName matches
                            // "BETTER RATE" ignoring case, and the same test picks the shadow
                            // colour: FunGreen3 if it matches, CharcoalGray80 if not.
                            item.IsBetterRate = item.FxGroupName.ToUpper().Equals("BETTER RATE");
                            item.ShadowColor = item.FxGroupName.ToUpper().Equals("BETTER RATE") ? (Color)Application.Current.Resources["FunGreen3"] : (Color)Application.Current.Resources["CharcoalGray80"];
                            item.FxRateLabel = string.Format(AppResources.CashPickup_PayerFxRate, item.ExRate.ToString());
                            records.Add(item);
                        }
                    }
                    BanksList = new ObservableCollection<Record>(records);


                    // This is a separate collection, so later filtering can replace BanksList
                    // without touching the full set.
                    BanksListTmp = new ObservableCollection<Record>(records);

                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a bad preparation id or a failed request, is reported to
                // App Center, and the lists keep their current content.
                Crashes.TrackError(ex);

            }
            finally
            {
                // Runs on success and on failure alike, so the loading indicator shown at the
                // start is dismissed.
                UserDialogs.Instance.HideLoading();
            }
        }
        public void OnDisappearing()
        { }
        public async void OpenBankDetails(Record selectedBank)
        {

            // While a summary is being edited, this records whether the bank changed. With a saved
            // DefaultBranchId of 12, picking branch 15 sets it to true and picking branch 12 sets
            // it to false.
            if (AppShell.SummaryEdit && selectedBank !=null)
            {
                AppShell.ValidateByEditigInfo = SqlData.DefaultBranchId == int.Parse(selectedBank.BranchId.ToString())? false:true;
            }

            // Only a positive BranchId is stored; a null or non-positive selection resets
            // DefaultBranchId to 0.
            if (selectedBank != null && selectedBank.BranchId > 0)
            {
                SqlData.DefaultBranchId = int.Parse(selectedBank.BranchId.ToString());
            }
            else
                SqlData.DefaultBranchId = 0;

            // The database update finishes before the details page is pushed.
            await App.TransactionFlowDatabase.Update(SqlData);

            await Navigation.PushAsync(new RecipientBankDetailsPage(selectedBank,FromValidateInfo,Level)) ;
        }
        public async void BackCommandExecute()
        {

            await Shell.Current.GoToAsync("..");


        }

        public void HelpCommandExecute()
        {

            try
            {
                // A failure while showing the help popup is reported to App Center instead of
                // escaping the command.
                Navigation.ShowPopup(new HelpPopUp());              

            }
            catch (Exception  ex)
            {
                Crashes.TrackError(ex);
            }


        }
    }
}

/*
 * Runs the sender additional-information step where the user picks one SourceFound item from a
 * list fetched from the senders API. Load fills Sources and restores an earlier pick. Assigning
 * SelectSource copies the item and its description into the shared GlobalValues.OptionalInfo, and
 * Next is enabled only when that description is not blank. NextCommandExecute copies the pick into
 * the backup GlobalValues.OptionalInfoBK and chooses the next page from the compliance flags of
 * GlobalValues.WireValidateOutput. That output and its Compliance must therefore be set before
 * Next is used.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using BeldaRo.Data;
using BeldaRo.Data.Senders;
using BeldaRo.Data.Wire.WireInput;
using static BeldaRo.Data.RestApiClient;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Plugin.DeviceInfo;
using Xamarin.CommunityToolkit.Extensions;
using System.Runtime.CompilerServices;
using BeldaRo.Data.Wire;
using Xamarin.CommunityToolkit.UI.Views;

namespace BeldaRo.ViewModels
{
    public class SenderAdditionalInfoThreeViewModel : BaseViewModel
    {
        public SourceFound selectsource;
        public Command NextCommand { get; set; }
        public Command HelpCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command LoadCommand { get; set; }
        public ObservableCollection<SourceFound> Sources
        {
            get => sources;
            set => SetProperty(ref sources, value);
        }
        /// <summary>
        /// A null pick or a null OptionalInfo skips the write-back, but validation still runs, so a
        /// null pick disables Next.
        /// </summary>
        public SourceFound SelectSource
        {
            get => selectsource;
            set
            {
                SetProperty(ref selectsource, value);

                if (GlobalValues.OptionalInfo != null && selectsource != null)
                {
                    ShowDescription = selectsource.Description;

                    GlobalValues.OptionalInfo.FoundSource = selectsource.Description;
                    GlobalValues.OptionalInfo.SelectSource = selectsource;
                }

                ValidateFields();
            }
        }
        public bool isEnabledNextBtn;
        string showDescription;
        public bool IsEnabledNextBtn
        {
            get => isEnabledNextBtn;
            set { SetProperty(ref isEnabledNextBtn, value); }
        }
        public string ShowDescription
        {
            get => showDescription;
            set { SetProperty(ref showDescription, value); }
        }

        /// <summary>
        /// The collection is created once, so repeated Load calls append to the same instance.
        /// </summary>
        public ObservableCollection<SourceFound> sources = new ObservableCollection<SourceFound>();
        public SenderAdditionalInfoThreeViewModel()
        {
            CloseCommand = new Command(() => CloseCommandExecute());
            HelpCommand = new Command(() => HelpCommandExecute());
            NextCommand = new Command(() => NextCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            LoadCommand = new Command(Load);
        }

        public async void CloseCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(Localization.AppResources.Loading_Label);

            // Close routes by how the flow was entered. From validation at level 1, it resets the
            // send-money flow and opens SendMoneyPage; from validation at level 2, it opens
            // SummaryPage; otherwise it clears the stack and goes to AboutPage.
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
                // ToList takes a snapshot first, because removing pages from the live
                // NavigationStack inside the loop would change the collection being enumerated.
                foreach (var page in Navigation.NavigationStack.ToList())
                {
                    if (page != null)
                        Navigation.RemovePage(page);
                }

                // The // prefix makes this an absolute Shell route rather than a push onto the
                // current stack.
                await Shell.Current.GoToAsync("//AboutPage");
            }
        }
        public async void NextCommandExecute()
        {
            // The pick is kept in the backup, which is created when missing; a null OptionalInfo
            // stores a null pick.
            if (GlobalValues.OptionalInfoBK != null)
            {
                GlobalValues.OptionalInfoBK.SelectSource = GlobalValues.OptionalInfo?.SelectSource;
            }
            else
            {
                GlobalValues.OptionalInfoBK = new WireInput();
                GlobalValues.OptionalInfoBK.SelectSource = GlobalValues.OptionalInfo?.SelectSource;
            }

            // Additional wire info takes precedence over income verification. Null flags count as
            // false, and if neither flag is true, Next does not navigate.
            if (GlobalValues.WireValidateOutput.Compliance.RequireWireAddInfo != null && GlobalValues.WireValidateOutput.Compliance.RequireWireAddInfo.Value)
            {
                await Navigation.PushAsync(new SenderAdditionalInfoFourPage());
            }
            else
            {
                if (GlobalValues.WireValidateOutput.Compliance.RequiereIncomeVerif != null)
                {
                    if (GlobalValues.WireValidateOutput.Compliance.RequiereIncomeVerif.Value)
                        await Navigation.PushAsync(new SenderAdditionalInfoFivePage());
                }
            }
        }
        public async void OnAppearing()
        {

        }
        public async void Load()
        {
            try
            {
                UserDialogs.Instance.ShowLoading(Localization.AppResources.Loading_Label);

                // Only the preference value en-US maps to English; every other value maps to
                // Spanish.
                List<SourceFound> sourcefounds = await SendersApiService.GetSourceFounds("YOUR_API_KEY",
                                                                                                                  Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                if (sourcefounds != null)
                   if (sourcefounds.Count > 0)
                    {
                        // New items are appended after whatever Sources already holds from an
                        // earlier Load.
                        sourcefounds.ForEach(x =>
                        {
                            Sources.Add(x);
                        });
                        // On a reload, this removes sourcefounds.Count items from the front.
                        // Example: 5 items from a first load plus 5 from this one make 10, so the
                        // 5 older items are dropped and only the new list remains.
                        if (Sources.Count() > sourcefounds.Count())
                        {
                            for (int i = 1; i <= sourcefounds.Count(); i++)
                            {
                                Sources.RemoveAt(0);
                            }
                        }

                        if (GlobalValues.OptionalInfo != null)
                        {
                            if (GlobalValues.OptionalInfo.SelectSource != null && Sources != null)
                            {
                                // The earlier pick is matched by Id rather than by reference, so
                                // it is found in a freshly loaded list. Assigning the match runs
                                // the setter again, which refreshes ShowDescription and
                                // OptionalInfo.
                                var list = new List<SourceFound>(Sources);
                                var index = list.FindIndex(x => x.Id == GlobalValues.OptionalInfo.SelectSource.Id);


                                if (index != -1)
                                {
                                    SelectSource = Sources[index];
                                }

                            }
                        }

                        // When the step is entered from validation, the backup pick is applied
                        // last and overrides the one restored above. It is assigned as stored, not
                        // looked up in Sources.
                        if (AppShell.FromValidate)
                        {
                            if (GlobalValues.OptionalInfoBK != null && GlobalValues.OptionalInfoBK.SelectSource != null && Sources != null)
                            {
                                SelectSource = GlobalValues.OptionalInfoBK.SelectSource; 

                            }
                        }
                    }
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                // A failed fetch is only reported to App Center and the dialog hidden; the user
                // sees no error.
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
            }
        }

        public void OnDisappearing()
        {
        }

        public async void BackCommandExecute()
        {
            // Pops a single page off the Shell navigation stack.
            await Shell.Current.GoToAsync("..");
        }
        public void HelpCommandExecute()
        {
            try
            {
                // Errors while opening the help popup are reported to App Center and otherwise
                // ignored.
                Navigation.ShowPopup(new HelpPopUp());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }


        private void ValidateFields()
        {
            // Next needs a pick whose description is not null, empty or whitespace only.
            IsEnabledNextBtn = SelectSource != null && !string.IsNullOrWhiteSpace(SelectSource.Description);
        }
    }
}

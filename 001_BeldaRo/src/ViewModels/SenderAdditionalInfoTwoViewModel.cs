/*
 * Runs the sender additional-information step where the user picks a TransferPurpose, and starts a
 * fresh GlobalValues.OptionalInfo to gather data across these steps. OnAppearing seeds that object
 * with the preparation and transaction ids from preferences and with the device id. Load fetches
 * the purposes from the senders API and restores an earlier pick. Assigning SelectTransfer writes
 * the purpose name and item into OptionalInfo and gates Next. NextCommandExecute records the pick
 * in GlobalValues.OptionalInfoBK, then either moves forward by the compliance flags or, when
 * FromValidateInfo is true, pops back toward validation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using BeldaRo.Data;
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
using BeldaRo.Data.Senders;

namespace BeldaRo.ViewModels
{
    public class SenderAdditionalInfoTwoViewModel : BaseViewModel
    {
        public Command NextCommand { get; set; }
        public Command HelpCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command LoadCommand { get; set; }
        public ObservableCollection<TransferPurpose> Transfers
        {
            get => transfers;
            set => SetProperty(ref transfers, value);
        }
        private TransferPurpose selecttransfer;
        /// <summary>
        /// A null pick or a null OptionalInfo skips the write-back, but validation still runs, so a
        /// null pick disables Next.
        /// </summary>
        public TransferPurpose SelectTransfer
        {
            get => selecttransfer;
            set
            {
                SetProperty(ref selecttransfer, value);

                if (GlobalValues.OptionalInfo != null && selecttransfer != null)
                {
                    ShowDescription = selecttransfer.WirePurposeName;
                    
                    GlobalValues.OptionalInfo.WirePurpose = selecttransfer.WirePurposeName;
                    GlobalValues.OptionalInfo.SelectTransfer = selecttransfer;
                }
                ValidateFields();
            }
        }
        private bool fromValidateInfo;
        /// <summary>
        /// When true, Next pops back one or two pages instead of opening the next information step.
        /// </summary>
        public bool FromValidateInfo
        {
            get => fromValidateInfo;
            set { SetProperty(ref fromValidateInfo, value); }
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
        public ObservableCollection<TransferPurpose> transfers = new ObservableCollection<TransferPurpose>();
        public SenderAdditionalInfoTwoViewModel()
        {
            // Each new view model starts the shared OptionalInfo over and drops whatever was
            // stored there before; OptionalInfoBK is not touched.
            GlobalValues.OptionalInfo = new WireInput();

            HelpCommand = new Command(() => HelpCommandExecute());
            NextCommand = new Command(() => NextCommandExecute());
            CloseCommand = new Command(() => CloseCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            LoadCommand = new Command(Load);
        }
        public async void CloseCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(Localization.AppResources.Loading_Label);

            // Close routes by how the flow was entered. From validation at level 1, it resets to
            // SendMoneyPage; at level 2, it opens SummaryPage; otherwise it clears the stack and
            // goes to AboutPage.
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
                // ToList takes a snapshot first, because pages are removed from the live stack
                // inside the loop.
                foreach (var page in Navigation.NavigationStack.ToList())
                {
                    if (page != null)
                        Navigation.RemovePage(page);
                }

                await Shell.Current.GoToAsync("//AboutPage");
            }
        }
        public async void NextCommandExecute()
        {
            // On first use, the backup becomes the same object as OptionalInfo, not a copy. Later
            // edits to OptionalInfo therefore show in the backup until OptionalInfo is replaced,
            // as the constructor and OnAppearing do. After that, only the transfer pick is copied
            // across.
            if (GlobalValues.OptionalInfoBK == null)
            {
                GlobalValues.OptionalInfoBK = GlobalValues.OptionalInfo;
            }
            else
            {
                GlobalValues.OptionalInfoBK.SelectTransfer = GlobalValues.OptionalInfo?.SelectTransfer;
            }
            if (!FromValidateInfo)
            {
                // The forward route opens the next information step when additional wire info is
                // required, otherwise income verification when that is required, and otherwise
                // does not navigate. Null flags count as false.
                if (GlobalValues.WireValidateOutput.Compliance.RequireWireAddInfo != null && GlobalValues.WireValidateOutput.Compliance.RequireWireAddInfo.Value)
                {
                    await Navigation.PushAsync(new SenderAdditionalInfoThreePage());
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
            else
            {
                // The route back to validation pops one page when a photo ID or a photo ID image
                // is required, and two pages otherwise.
                if ((GlobalValues.WireValidateOutput.Compliance.RequierePhotoId != null && GlobalValues.WireValidateOutput.Compliance.RequierePhotoId.Value) ||
                    (GlobalValues.WireValidateOutput.Compliance.RequirePhotoIdImage != null && GlobalValues.WireValidateOutput.Compliance.RequirePhotoIdImage.Value))
                {
                    await Shell.Current.GoToAsync("..");
                }
                else
                {
                    await Shell.Current.GoToAsync("../..");
                }
            }
        }
        public async void OnAppearing()
        {
            try
            {
                // A new object is created on every appearance. If this runs before Load,
                // OptionalInfo holds no SelectTransfer, and only the OptionalInfoBK branch in Load
                // can restore an earlier pick.
                GlobalValues.OptionalInfo = new WireInput();

                // The ids are read as strings with empty defaults. Any exception in this block is
                // swallowed, which can leave OptionalInfo partly filled.
                GlobalValues.OptionalInfo.PreparationId = Preferences.Get("PreparationId", "");
                GlobalValues.OptionalInfo.TransactionId = Preferences.Get("TransactionId", "");
                GlobalValues.OptionalInfo.DeviceId = CrossDeviceInfo.Current.Id;
            }
            catch { }
        }
        public async void Load()
        {
            try
            {
                UserDialogs.Instance.ShowLoading(Localization.AppResources.Loading_Label);

                // Only the preference value en-US maps to English; every other value maps to
                // Spanish.
                List<TransferPurpose> transfers = await SendersApiService
                    .GetTransfersPurpose("YOUR_API_KEY", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                if (transfers != null)
                    if (transfers.Count > 0)
                    {
                        // New purposes are appended after whatever Transfers already holds from an
                        // earlier Load.
                        transfers.ForEach(x =>
                        {
                            Transfers.Add(x);
                        });

                        // On a reload, this removes transfers.Count items from the front. Example:
                        // 4 old purposes plus 4 new ones make 8, so the first 4 are removed and
                        // the new list remains.
                        if (Transfers.Count() > transfers.Count())
                        {
                            for (int i = 1; i <= transfers.Count(); i++)
                            {
                                Transfers.RemoveAt(0);
                            }
                        }

                        if (GlobalValues.OptionalInfo != null)
                        {
                            if (GlobalValues.OptionalInfo.SelectTransfer != null && Transfers != null)
                            {
                                var list = new List<TransferPurpose>(Transfers);
                                // The earlier pick is matched by WirePurposeId, so it is found in
                                // a freshly loaded list. Assigning the match reruns the setter and
                                // refreshes ShowDescription and OptionalInfo.
                                var index = list.FindIndex(x => x.WirePurposeId == GlobalValues.OptionalInfo.SelectTransfer.WirePurposeId);


                                if (index != -1)
                                {
                                    SelectTransfer = Transfers[index];
                                }

                            }
                        }

                        // When the step is entered from validation, the backup pick is applied
                        // last and overrides the one restored above. It is assigned as stored, not
                        // looked up in Transfers.
                        if (AppShell.FromValidate)
                        {
                            if (GlobalValues.OptionalInfoBK != null && GlobalValues.OptionalInfoBK.SelectTransfer != null && Transfers != null)
                            {
                                SelectTransfer = GlobalValues.OptionalInfoBK.SelectTransfer;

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
            // In the plain flow, Back pops two pages. It pops only one when AppShell.ShortCut or
            // AppShell.RequireSendIdInfo is set.
            if (!AppShell.ShortCut && !AppShell.RequireSendIdInfo)
            {
                await Shell.Current.GoToAsync("../..");
            }
            else
            {
                await Shell.Current.GoToAsync("..");
            }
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
            // Next needs a pick whose WirePurposeName is not null, empty or whitespace only.
            IsEnabledNextBtn = SelectTransfer != null &&  !string.IsNullOrWhiteSpace(SelectTransfer.WirePurposeName);
        }
    }
}

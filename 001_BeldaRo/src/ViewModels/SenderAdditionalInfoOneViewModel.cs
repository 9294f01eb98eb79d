/*
 * Runs the screen where a sender gives identity document details (ID type, number, expiration
 * date, issuing country and state, date of birth) and front and back photos of the document. Each
 * edit is copied into the shared GlobalValues.AdditionalInfoInput and re-runs ValidateFields,
 * which turns the Next button on or off. Load fetches the profile, countries and ID types, and
 * when AppShell.FromValidate is set it restores earlier choices from
 * GlobalValues.AdditionalInfoInputBK. Photos are uploaded as soon as they are picked, and the
 * returned identifiers are kept. NextCommandExecute then routes by
 * GlobalValues.WireValidateOutput.Compliance flags to a follow-up page or submits the documents.
 */
using Acr.UserDialogs;
using BeldaRo.Data;
using BeldaRo.Data.Configuration.CountriesOutput;
using BeldaRo.Data.ConfigurationStatesOutput;
using BeldaRo.Data.Senders.AdditionalInfoInput;
using BeldaRo.Data.Senders.AdditionalInfoOutput;
using BeldaRo.Data.Senders.IdTypesOutput;
using BeldaRo.Data.Senders.ProfileOutput;
using BeldaRo.Data.Senders.SaveProfileInput;
using BeldaRo.Data.SQLite;
using BeldaRo.Data.Wire.WireInput;
using BeldaRo.DependencyServices;
using BeldaRo.Helpers;
using BeldaRo.Localization;
using BeldaRo.Utils;
using BeldaRo.ViewModels.CustomUserDialogs;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Refit;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.ViewModels
{
    /// <summary>
    /// View model bound to the additional-info page. It holds no state of its own beyond the
    /// screen: every value that must outlive the page is written to GlobalValues or sent to the
    /// server. Most of its async methods are async void and are not awaited by their callers, so
    /// fetches and uploads finish in the background and update the page through their property
    /// setters.
    /// </summary>
    public class SenderAdditionalInfoOneViewModel : BaseViewModel
    {
        #region Services
        #endregion

        #region VARIABLES
        /// <summary>
        /// Backing field for IdNumber; the setter also copies the value into the shared input
        /// object.
        /// </summary>
        string _IdNumber;
        /// <summary>
        /// Profile snapshot built in Load from the fetched profile. NextCommandExecute sends it
        /// back through SetProfile when the compliance result asks for a date of birth. It stays
        /// null if the profile call fails.
        /// </summary>
        BeldaRo.Data.Senders.SaveProfileInput.SaveProfileInput currentSender;
        
        /// <summary>
        /// Nullable expiration date. Null means not yet chosen, and ValidateFields treats null as a
        /// missing required field.
        /// </summary>
        DateTime? _IdExpirationDate;


        /// <summary>
        /// Date of birth entered on this page. It is copied onto CurrentSender before the profile
        /// update in NextCommandExecute.
        /// </summary>
        DateTime? dob;


        /// <summary>
        /// Selected list items. Their setters mirror them into GlobalValues.AdditionalInfoInput so
        /// a later visit can restore them from the backup copy.
        /// </summary>
        CountriesOutput selectedCountry;
        StatesOutput selectedState;
        IdTypex selectedIdType;

        /// <summary>
        /// True once a displayed image is present for that side; set only by the FrontImage and
        /// BackImage setters.
        /// </summary>
        bool isFrontImageFilled = false;
        /// <summary>
        /// True while a photo for that side is being picked, taken or uploaded. It is raised before
        /// the picker opens and cleared by the image setter or by each cancel or failure path.
        /// </summary>
        bool isFrontImageFilling = false;
        bool isBackImageFilled = false;
        bool isBackImageFilling = false;

        ImageSource frontImage;
        ImageSource backImage;
        /// <summary>
        /// Server identifiers returned by PostSecureImage for each side. NextCommandExecute parses
        /// them as Guids, and an empty value means no image entry is sent for that side.
        /// </summary>
        string frontImageIdentifier;
        string backImageIdentifier;

        bool showIdInfo;
        /// <summary>
        /// Drives whether Next is tappable. ValidateFields is its only writer apart from the
        /// constructor.
        /// </summary>
        bool isEnableNextBtn = false;

        bool isCheckedInformation = false;
        bool isCheckedPictures = false;

        /// <summary>
        /// Shows the camera-permission and image-upload error dialogs.
        /// </summary>
        CustomUserDialogsClass customUserDialogsClass = new CustomUserDialogsClass();
        /// <summary>
        /// Public fields that also back the IsEnabledIDInfo and IsEnabledIDPictures properties.
        /// Writing the fields directly skips ValidateFields, so changes should go through the
        /// properties. Both start true, which makes every field and both photos required.
        /// </summary>
        public bool _isEnabledIDInfo = true;
        public bool _isEnabledIDPictures = true;
        string _SenderName;

        /// <summary>
        /// Picker sources. They are replaced as whole collections by GetCountries, GetStates and
        /// GetIdTypes rather than filled in place.
        /// </summary>
        ObservableCollection<CountriesOutput> countries = new ObservableCollection<CountriesOutput>();
        ObservableCollection<StatesOutput> states = new ObservableCollection<StatesOutput>();
        ObservableCollection<IdTypex> idTypesList = new ObservableCollection<IdTypex>();

        /// <summary>
        /// Local SQLite transaction record for the current PreparationId, read in OnAppearing.
        /// </summary>
        TransactionFlow sqlData = new TransactionFlow();

        /// <summary>
        /// Display copies of the chosen item's text, updated by the matching selection setters.
        /// </summary>
        string showDescriptionIdType = string.Empty;
        string showCountryName = string.Empty;
        string showStateName = string.Empty;


        ProfileOutput senderDetails;



        #endregion

        /// <summary>
        /// Wires the commands and starts a fresh shared input object for this page. The input
        /// object must exist before any property setter runs, because the setters only mirror
        /// values when it is non-null.
        /// </summary>
        public SenderAdditionalInfoOneViewModel()
        {
            // Creates the shared input only when ID info is not required and none exists yet.
            if (!AppShell.RequireSendIdInfo && GlobalValues.AdditionalInfoInput == null)
            {
                GlobalValues.AdditionalInfoInput = new AdditionalInfoInput();
            }

            // Each command forwards to a method below. TakePicture and DeletePhoto receive "Front"
            // or "Back" as the command parameter from the view.
            HelpCommand = new Command(() => HelpCommandExecute());
            NextCommand = new Command(() => NextCommandExecute());
            CloseCommand = new Command(() => CloseCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            LoadCommand = new Command(Load);
            TakePictureCommand = new Command<string>((s) => TakePictureCommandExecute(s));
            DeletePhotoCommand = new Command<string>((s) => DeletePhotoCommandExecute(s));

            // Replaces GlobalValues.AdditionalInfoInput in every case, whatever the check above
            // did. IdIsAvailable starts as IsEnabledIDInfo, which is true at this point.
            // OptionalInfo is also reset, so every new instance of this page starts from empty
            // shared inputs; earlier answers survive only in AdditionalInfoInputBK.
            GlobalValues.AdditionalInfoInput = new AdditionalInfoInput { IdIsAvailable = IsEnabledIDInfo };
            GlobalValues.OptionalInfo = new WireInput();
            // Next starts disabled until ValidateFields runs from a setter.
            IsEnableNextBtn = false;
        }

        #region CommandsBindings
        public Command HelpCommand { get; set; }
        public Command NextCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command LoadCommand { get; set; }
        public Command TakePictureCommand { get; set; }
        public Command DeletePhotoCommand { get; set; }
        #endregion

        #region Properties
        /// <summary>
        /// ID number typed by the user. It is mirrored to the shared input on every change and
        /// revalidated.
        /// </summary>
        public string IdNumber
        {
            get => _IdNumber;
            set
            {
                SetProperty(ref _IdNumber, value);
                // The null check guards against setters firing before the constructor has created
                // the shared input.
                if (GlobalValues.AdditionalInfoInput != null) GlobalValues.AdditionalInfoInput.IdNumber = _IdNumber;
                ValidateFields();
            }
        }
        /// <summary>
        /// The profile payload sent by SetProfile. It is assigned in Load from the server profile.
        /// </summary>
        public BeldaRo.Data.Senders.SaveProfileInput.SaveProfileInput CurrentSender
        {
            get { return currentSender; }
            set { SetProperty(ref currentSender, value); }
        }
        /// <summary>
        /// Whether the ID-details section is required. Changing it re-runs ValidateFields so Next
        /// reflects the new set of required fields.
        /// </summary>
        public bool IsEnabledIDInfo
        {
            get => _isEnabledIDInfo;
            set
            {
                SetProperty(ref _isEnabledIDInfo, value);
                ValidateFields();
            }
        }
        public bool IsEnabledIDPictures
        {
            get => _isEnabledIDPictures;
            set
            {
                SetProperty(ref _isEnabledIDPictures, value);
                ValidateFields();
            }
        }
        public DateTime? IdExpirationDate
        {
            get => _IdExpirationDate;
            set
            {
                SetProperty(ref _IdExpirationDate, value);
                ValidateFields();
            }
        }


        /// <summary>
        /// Date of birth; revalidates even though ValidateFields does not read it.
        /// </summary>
        public DateTime? DOB
        {
            get => dob;
            set
            {
                SetProperty(ref dob, value);
                ValidateFields();
            }
        }

        public ObservableCollection<CountriesOutput> Countries
        {
            get => countries;
            set => SetProperty(ref countries, value);
        }
        /// <summary>
        /// Selected issuing country. A non-null value updates the display name, copies Id into
        /// Code, stores the country and its Description in the shared input, then loads that
        /// country's states. Clearing it to null only revalidates.
        /// </summary>
        public CountriesOutput SelectedCountry
        {
            get => selectedCountry;
            set
            {
                this.SetProperty(ref selectedCountry, value);



                // Both checks are needed because the body dereferences selectedCountry and writes
                // into the shared input.
                if (value != null && GlobalValues.AdditionalInfoInput != null)
                {
                    ShowCountryName = selectedCountry?.Description;
                    // Overwrites Code on the selected object itself with its Id. GetStates is then
                    // called with that Id, and the "no country code" test in NextCommandExecute
                    // reads this Code.
                    selectedCountry.Code = selectedCountry.Id;


                    GlobalValues.AdditionalInfoInput.SelectedCountry = selectedCountry;
                    GlobalValues.AdditionalInfoInput.IdCountry = selectedCountry.Description;
                    // Fire-and-forget: GetStates is async void, so States fills in later and this
                    // setter returns at once.
                    GetStates(selectedCountry.Code);
                }
                ValidateFields();
            }
        }

        public ObservableCollection<StatesOutput> States
        {
            get => states;
            set => SetProperty(ref states, value);
        }
        /// <summary>
        /// Selected state. It writes through even when set to null, so the shared IdState and
        /// SelectedState also become null.
        /// </summary>
        public StatesOutput SelectedState
        {
            get => selectedState;
            set
            {
                this.SetProperty(ref selectedState, value);
                if (GlobalValues.AdditionalInfoInput != null)
                {
                    ShowStateName = selectedState?.Name;
                    // The state's Id is stored as text; the ?. makes IdState null when no state is
                    // selected.
                    GlobalValues.AdditionalInfoInput.IdState = selectedState?.Id.ToString();
                    GlobalValues.AdditionalInfoInput.SelectedState = selectedState;
                }
                ValidateFields();
            }
        }

        public ObservableCollection<IdTypex> IdTypesList
        {
            get => idTypesList;
            set => SetProperty(ref idTypesList, value);
        }
        /// <summary>
        /// Selected ID type. It stores the object, its IdType code and its Description in the
        /// shared input. NextCommandExecute checks the IdType code "SS" to also fill Ssn from the
        /// ID number.
        /// </summary>
        public IdTypex SelectedIdType
        {
            get => selectedIdType;
            set
            {
                this.SetProperty(ref selectedIdType, value);
                if (GlobalValues.AdditionalInfoInput != null)
                {
                    ShowDescriptionIdType = selectedIdType?.Description;
                    GlobalValues.AdditionalInfoInput.SelectedIdType = selectedIdType;
                    GlobalValues.AdditionalInfoInput.IdType = selectedIdType?.IdType;
                    GlobalValues.AdditionalInfoInput.IdTypeDescription = selectedIdType?.Description;
                }
                ValidateFields();
            }
        }

        /// <summary>
        /// Bindable flags for the image placeholders; both are driven by the image setters and the
        /// picture workflow.
        /// </summary>
        public bool IsFrontImageFilled
        {
            get => isFrontImageFilled;
            set => SetProperty(ref isFrontImageFilled, value);
        }
        /// <summary>
        /// Shows that a pick, capture or upload is in progress for the front side.
        /// </summary>
        public bool IsFrontImageFilling
        {
            get => isFrontImageFilling;
            set => SetProperty(ref isFrontImageFilling, value);
        }
        public bool IsBackImageFilled
        {
            get => isBackImageFilled;
            set => SetProperty(ref isBackImageFilled, value);
        }
        public bool IsBackImageFilling
        {
            get => isBackImageFilling;
            set => SetProperty(ref isBackImageFilling, value);
        }
        /// <summary>
        /// Displayed front image. Any assignment ends the in-progress state, sets
        /// IsFrontImageFilled to whether an image is present, and revalidates. Setting null, as
        /// DeletePhotoCommandExecute does, disables Next when pictures are required.
        /// </summary>
        public ImageSource FrontImage
        {
            get => frontImage;
            set
            {
                this.SetProperty(ref frontImage, value);

                // Cleared here so every successful path of the picture workflow stops the busy
                // indicator just by assigning the image.
                IsFrontImageFilling = false;
                IsFrontImageFilled = value != null;

                ValidateFields();
            }
        }
        /// <summary>
        /// Same behaviour as FrontImage for the back side of the document.
        /// </summary>
        public ImageSource BackImage
        {
            get => backImage;
            set
            {
                this.SetProperty(ref backImage, value);

                IsBackImageFilling = false;
                IsBackImageFilled = value != null;

                ValidateFields();
            }
        }
        /// <summary>
        /// The identifier is not revalidated: ValidateFields checks only that the images are shown,
        /// so an image whose upload failed still satisfies the picture requirement.
        /// </summary>
        public string FrontImageIdentifier
        {
            get => frontImageIdentifier;
            set => SetProperty(ref frontImageIdentifier, value);
        }
        public string BackImageIdentifier
        {
            get => backImageIdentifier;
            set => SetProperty(ref backImageIdentifier, value);
        }

        public bool ShowIdInfo
        {
            get => showIdInfo;
            set => SetProperty(ref showIdInfo, value);
        }

        /// <summary>
        /// Written by ValidateFields; the view binds the Next button's enabled state to it.
        /// </summary>
        public bool IsEnableNextBtn
        {
            get => isEnableNextBtn;
            set => SetProperty(ref isEnableNextBtn, value);
        }

        public bool IsCheckedInformation
        {
            get => isCheckedInformation;
            set => SetProperty(ref isCheckedInformation, value);
        }
        public bool IsCheckedPictures
        {
            get => isCheckedPictures;
            set => SetProperty(ref isCheckedPictures, value);
        }

        public string SenderName
        {
            get => _SenderName;
            set => SetProperty(ref _SenderName, value);
        }



        /// <summary>
        /// Local transaction session loaded in OnAppearing; it stays at the empty instance if that
        /// lookup fails.
        /// </summary>
        public TransactionFlow SqlData
        {
            get => sqlData;
            set => SetProperty(ref sqlData, value);
        }
        public ProfileOutput SenderDetails
        {
            get => senderDetails;
            set => SetProperty(ref senderDetails, value);
        }

        /// <summary>
        /// Display texts for the pickers, set from the chosen item's Description or Name.
        /// </summary>
        public string ShowDescriptionIdType
        {
            get => showDescriptionIdType;
            set => SetProperty(ref showDescriptionIdType, value);
        }
        public string ShowCountryName
        {
            get => showCountryName;
            set => SetProperty(ref showCountryName, value);
        }
        public string ShowStateName
        {
            get => showStateName;
            set => SetProperty(ref showStateName, value);
        }
        #endregion

        #region Commands
        /// <summary>
        /// Leaves the flow. When arriving from validation, level 1 resets to the send-money start
        /// and level 2 goes back to the summary in edit mode. Otherwise it empties the navigation
        /// stack and jumps to the absolute AboutPage route.
        /// </summary>
        public async void CloseCommandExecute()
        {
            // The loading overlay is shown before any await so the user sees activity during the
            // navigation below.
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            // Level 1 restarts the send-money flow and returns before the stack is cleared.
            if (AppShell.FromValidate)
            {
                if (AppShell.Level == 1)
                {
                    await AppShell.resetFlowToSendMoney();
                    await Shell.Current.Navigation.PushAsync(new SendMoneyPage());
                    return;
                }
            }
            // Level 2 marks that the summary is being revisited through editing, then pushes the
            // summary page.
            if (AppShell.FromValidate)
            {
                if (AppShell.Level == 2)
                {
                    AppShell.ValidateByEditigInfo = true;
                    await Navigation.PushAsync(new SummaryPage());
                    return;
                }
            }

            // ToList takes a snapshot first, because removing pages while enumerating the live
            // NavigationStack would change the collection being walked.
            foreach (var page in Navigation.NavigationStack.ToList())
            {
                if (page != null)
                {
                    Navigation.RemovePage(page);
                }
            }

            // The leading "//" makes Shell navigate to the absolute route, replacing the current
            // stack.
            await Shell.Current.GoToAsync($"//AboutPage");
        }
        /// <summary>
        /// Commits this page. It snapshots the shared input, adds the SSN and image identifiers,
        /// optionally updates the profile's date of birth, then picks the next step from the
        /// compliance flags. Any failure ends in one of the two catch blocks below.
        /// </summary>
        public async void NextCommandExecute()
        {
            try
            {
                // Stores a reference, not a copy: AdditionalInfoInputBK and AdditionalInfoInput
                // point to the same object until a new page instance replaces AdditionalInfoInput.
                // Load, GetCountries, GetIdTypes and GetStates restore from this backup when the
                // user comes back from validation.
                GlobalValues.AdditionalInfoInputBK = GlobalValues.AdditionalInfoInput;
                // With ID type code "SS" the ID number also serves as the SSN.
                if (!string.IsNullOrEmpty(GlobalValues.AdditionalInfoInput.IdType) && GlobalValues.AdditionalInfoInput.IdType == "SS" && !string.IsNullOrEmpty(GlobalValues.AdditionalInfoInput.IdNumber))
                {
                    GlobalValues.AdditionalInfoInput.Ssn = GlobalValues.AdditionalInfoInput.IdNumber.ToString();
                }

                // Builds the image list only from identifiers the upload returned. A side whose
                // upload failed has an empty identifier and is left out.
                List<IficationImage> ImagesDocuments = new List<IficationImage>();
                if (!string.IsNullOrEmpty(FrontImageIdentifier))
                {
                    IficationImage imageFront = new IficationImage();
                    // Guid.Parse throws a FormatException when the identifier is not a Guid. That
                    // exception lands in the general catch, which shows the message in an alert.
                    imageFront.FileName = Guid.Parse(FrontImageIdentifier);
                    imageFront.Orientation = "Front";
                    ImagesDocuments.Add(imageFront);

                }
                if (!string.IsNullOrEmpty(BackImageIdentifier))
                {
                    IficationImage imageBack = new IficationImage();
                    imageBack.FileName = Guid.Parse(BackImageIdentifier);
                    imageBack.Orientation = "Back";
                    ImagesDocuments.Add(imageBack);
                }
                // When neither side has an identifier, IdentificationImages and IsPhotoIdAvailable
                // keep whatever they held before.
                if (ImagesDocuments.Count != 0)
                {
                    GlobalValues.AdditionalInfoInput.IsPhotoIdAvailable = true;
                    GlobalValues.AdditionalInfoInput.IdentificationImages = null;
                    GlobalValues.AdditionalInfoInput.IdentificationImages = ImagesDocuments;
                }
                // A null date leaves any earlier expiration in the shared input untouched.
                if (IdExpirationDate != null)
                {
                    GlobalValues.AdditionalInfoInput.IdExpirationDate = IdExpirationDate;
                }
                // Writes the ID number again from the property, so the shared input matches the
                // screen even if it was reassigned after the setter ran.
                GlobalValues.AdditionalInfoInput.IdNumber = IdNumber;

                // Date of birth is pushed to the profile only when compliance asks for it. Errors
                // here are only logged so that the navigation below still happens.
                if (GlobalValues.WireValidateOutput.Compliance.RequireDob == true)
                {
                    try
                    {
                        // CurrentSender is null when the profile fetch in Load failed; the update
                        // is then skipped.
                        if (CurrentSender != null)
                        {
                            CurrentSender.DOB = DOB;
                            CurrentSender.DOBShow = IdExpirationDate?.ToString("yyyy-MM-dd");
                            // The language id is English only when the saved language is exactly
                            // "en-US"; any other value, including the default "en-MX", sends
                            // Spanish.
                            await RestApiClient.SendersApiService.SetProfile("<API_KEY>", Preferences.Get("BearerToken", ""), CurrentSender, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                        }
                    }
                    catch (Exception ex)
                    {
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    }
                }

                // Routing by compliance flags, checked in order: extra wire info goes to page two;
                // with no extra info, income check or SSN required, the documents are submitted
                // here; otherwise page five handles income or SSN.
                if (GlobalValues.WireValidateOutput.Compliance.RequireWireAddInfo == true)
                {
                    // The false argument is passed straight to the page constructor.
                    await Navigation.PushAsync(new SenderAdditionalInfoTwoPage(false));
                }
                else if (GlobalValues.WireValidateOutput.Compliance.RequireWireAddInfo != true && GlobalValues.WireValidateOutput.Compliance.RequiereIncomeVerif != true && GlobalValues.WireValidateOutput.Compliance.RequiereSs != true)
                {
                    // Resets the PIN and record id so no value from an earlier submission reaches
                    // the summary.
                    GlobalValues.PinNumber = null;
                    GlobalValues.CompSenderIdRecordId = 0L;
                    UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                    // Preparation and transaction ids come from Preferences; they default to empty
                    // strings when absent.
                    var prepId = Preferences.Get("PreparationId", "");
                    var transId = Preferences.Get("TransactionId", "");
                    var bearerToken = Preferences.Get("BearerToken", "");

                    GlobalValues.OptionalInfo.PreparationId = prepId;
                    GlobalValues.OptionalInfo.TransactionId = transId;
                    GlobalValues.OptionalInfo.DeviceId = GlobalValues.DeviceId;

                    // The compliance status is set to OK before submitting.
                    GlobalValues.OptionalInfo.StatusComplianceOk = true;
                    // Guard for a missing shared input; a new one is created marked as having no
                    // ID.
                    if (GlobalValues.AdditionalInfoInput == null)
                    {
                        GlobalValues.AdditionalInfoInput = new AdditionalInfoInput();
                        GlobalValues.AdditionalInfoInput.IdIsAvailable = false;
                    }
                    // Recomputes IdIsAvailable from the data actually entered rather than trusting
                    // the flag.
                    if (GlobalValues.AdditionalInfoInput.IdIsAvailable)
                    {
                        // The ID counts as absent only when every part is empty: no type, no
                        // number, no expiration, no country code, no state and no images. For
                        // example, a user who chose only a country still has an available ID.
                        if (string.IsNullOrWhiteSpace(GlobalValues.AdditionalInfoInput.IdType) && string.IsNullOrWhiteSpace(GlobalValues.AdditionalInfoInput.IdNumber)
                                && GlobalValues.AdditionalInfoInput.IdExpirationDate == null && (GlobalValues.AdditionalInfoInput.SelectedCountry == null || string.IsNullOrWhiteSpace(GlobalValues.AdditionalInfoInput.SelectedCountry.Code)) && string.IsNullOrWhiteSpace(GlobalValues.AdditionalInfoInput.IdState) && (GlobalValues.AdditionalInfoInput.IdentificationImages == null || GlobalValues.AdditionalInfoInput.IdentificationImages.Count <= 0))

                        {
                            // Nothing was entered, so the submission is sent as "no ID".
                            GlobalValues.AdditionalInfoInput.IdIsAvailable = false;
                        }
                        else
                        {
                            // Something was entered; the number is trimmed so stray spaces from
                            // typing are not submitted.
                            GlobalValues.AdditionalInfoInput.IdIsAvailable = true;
                            if (!string.IsNullOrWhiteSpace(GlobalValues.AdditionalInfoInput.IdNumber))
                            {
                                GlobalValues.AdditionalInfoInput.IdNumber = GlobalValues.AdditionalInfoInput.IdNumber.Trim();
                            }
                        }
                    }
                    else
                    {
                        GlobalValues.AdditionalInfoInput.IdIsAvailable = false;
                    }

                    // Ssn is filled only for an available SS-type ID and cleared in every other
                    // case, so an earlier SS entry cannot linger after the type changes.
                    if (GlobalValues.AdditionalInfoInput.IdIsAvailable == true && GlobalValues.AdditionalInfoInput.IdType == "SS")
                    {
                        GlobalValues.AdditionalInfoInput.Ssn = GlobalValues.AdditionalInfoInput.IdNumber.ToString();
                    }
                    else
                    {
                        GlobalValues.AdditionalInfoInput.Ssn = null;
                    }
                    // Images are sent only with an available ID and at least one entry; otherwise
                    // the list is dropped and IsPhotoIdAvailable is cleared to match.
                    if (GlobalValues.AdditionalInfoInput.IdIsAvailable == true && GlobalValues.AdditionalInfoInput.IdentificationImages != null && GlobalValues.AdditionalInfoInput.IdentificationImages.Count > 0)
                    {
                        GlobalValues.AdditionalInfoInput.IsPhotoIdAvailable = true;
                    }
                    else
                    {
                        GlobalValues.AdditionalInfoInput.IdentificationImages = null;
                        GlobalValues.AdditionalInfoInput.IsPhotoIdAvailable = false;
                    }

                    // FieldId is cleared and RecordId fixed at 1 before the documents are posted.
                    GlobalValues.AdditionalInfoInput.FieldId = null;
                    GlobalValues.AdditionalInfoInput.RecordId = 1;
                    // Refit call. A non-success HTTP status raises ApiException, which the first
                    // catch turns into the server's error display.
                    AdditionalInfoOutput resp = await RestApiClient.SendersApiService.PostSumbitDocuments(GlobalValues.AdditionalInfoInput, "<API_KEY>", bearerToken, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                    // A positive record id means the documents were stored. It is kept for the
                    // summary, and the shortcut flow is told to validate.
                    if (resp.CompSenderIdRecordId > 0)
                    {
                        if (AppShell.ShortCut)
                            AppShell.ShortCutValidate = true;
                        GlobalValues.CompSenderIdRecordId = resp.CompSenderIdRecordId;

                        await Navigation.PushAsync(new SummaryPage());
                    }
                    else if (resp.CompSenderIdRecordId == 0L && GlobalValues.AdditionalInfoInput.IdIsAvailable == false)
                    {
                        // A zero id is accepted only when no ID was sent. A zero id with an ID, or
                        // any negative id, keeps the user on this page after the overlay is
                        // hidden.
                        await Navigation.PushAsync(new SummaryPage());
                    }

                    // Hides the overlay shown at the start of the submit branch. The catches below
                    // hide it on failure.
                    UserDialogs.Instance.HideLoading();
                }
                else if (GlobalValues.WireValidateOutput.Compliance.RequireWireAddInfo != true && GlobalValues.WireValidateOutput.Compliance.RequiereIncomeVerif == true || GlobalValues.WireValidateOutput.Compliance.RequiereSs == true)
                {
                    // && binds tighter than ||, so this branch runs when RequiereSs is true, or
                    // when RequireWireAddInfo is not true and RequiereIncomeVerif is true.
                    // Reaching it already implies RequireWireAddInfo is not true and that at least
                    // one of the other two flags is true.
                    await Navigation.PushAsync(new SenderAdditionalInfoFivePage());
                }
            }
            catch (ApiException ex)
            {
                // Refit's ApiException is caught before the general Exception so the response body
                // goes to HandleError.GetErrors instead of a plain alert.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
                await HandleError.GetErrors(Navigation, ex.Content, false);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a null compliance object or a bad Guid, is logged and
                // shown as its message.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(ex.Message, "Error", AppResources.OutsideUsOk);
            }
        }
        /// <summary>
        /// Called by the page when it appears. It starts Load without awaiting it, then reads the
        /// local transaction row for the saved PreparationId.
        /// </summary>
        public async void OnAppearing()
        {
            // Execute returns as soon as the async void Load hits its first await, so the lookup
            // below runs alongside it.
            LoadCommand.Execute(null);
            try
            {
                // With no saved PreparationId, Guid.Parse throws on the empty string; the empty
                // catch then leaves SqlData as it was.
                Guid prepId = Guid.Parse(Preferences.Get("PreparationId", "").ToString());
                var session = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
                SqlData = session;
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Fills the page: builds CurrentSender from the server profile, starts the country and
        /// ID-type fetches, shows stored photo bytes, and restores backed-up answers when returning
        /// from validation. The overlay is hidden on both success and failure.
        /// </summary>
        public async void Load()
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

                try
                {
                    // The profile is fetched for this device id. A failure is only logged so that
                    // the lists still load.
                    var oSenderDetails = await RestApiClient.SendersApiService.GetProfile("<API_KEY>", Preferences.Get("BearerToken", ""), CrossDeviceInfo.Current.Id, 1);

                    if (oSenderDetails != null)
                    {
                        // Formats the localized prompt with the sender's full name.
                        SenderName = string.Format(AppResources.AdditionalInfo_ProvideInfoPerson,oSenderDetails.FullName);
                        // Copies the profile fields into the save-profile shape that SetProfile
                        // expects, adding the device id and the language chosen from Preferences.
                        var NewSender = new SaveProfileInput()
                        {
                            FullName = oSenderDetails.FullName,
                            FirstName = oSenderDetails.FirstName,
                            Last1 = oSenderDetails.Last1,
                            Last2 = oSenderDetails.Last2,
                            Address = oSenderDetails.Address,
                            Country = oSenderDetails.Country,
                            State = oSenderDetails.State,
                            City = oSenderDetails.City,
                            DeviceId = CrossDeviceInfo.Current.Id,
                            Zip = oSenderDetails.Zip,
                            Phone = oSenderDetails.Phone,
                            Citizenship = oSenderDetails.Citizenship,
                            Email = oSenderDetails.Email,
                            DefaultLanguageId = Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish
                        };
                        // DOB is copied from the page value, which is still empty on a first
                        // visit.
                        NewSender.SmsNotification = AppShell.AllowNotifications;
                        NewSender.DOB = DOB;
                        NewSender.DOBShow = IdExpirationDate?.ToString("yyyy-MM-dd");
                        CurrentSender = NewSender;
                    }
                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                }

                // The lists are fetched only when nothing is selected yet, so revisiting the page
                // keeps the user's choice. Both calls are async void and finish after Load
                // continues.
                if (selectedCountry == null) GetCountries();
                if (selectedIdType == null) GetIdTypes();

                // Photo bytes stored by the picture workflow are turned back into images. The
                // factory makes a fresh MemoryStream each time the image source is read.
                if (GlobalValues.AdditionalInfoInput != null)
                {
                    if (GlobalValues.AdditionalInfoInput.FrontImage != null)
                    {
                        // Setting null first runs the setter's clear path, then assigning the new
                        // source sets IsFrontImageFilled again and revalidates.
                        FrontImage = null;
                        FrontImage = ImageSource.FromStream(() => new MemoryStream(GlobalValues.AdditionalInfoInput.FrontImage));
                    }

                    if (GlobalValues.AdditionalInfoInput.BackImage != null)
                    {
                        BackImage = null;
                        BackImage = ImageSource.FromStream(() => new MemoryStream(GlobalValues.AdditionalInfoInput.BackImage));
                    }
                }

                // Restoring applies only when returning from validation with a backup, and while
                // the current input marks an ID as available.
                if (AppShell.FromValidate)
                {
                    if (GlobalValues.AdditionalInfoInputBK != null)
                    {
                        // The current input was created by this instance's constructor, so this
                        // reads IdIsAvailable as copied from IsEnabledIDInfo.
                        if (GlobalValues.AdditionalInfoInput.IdIsAvailable)
                        {
                            // The backup becomes the live input again, so later edits change the
                            // backed-up object too.
                            GlobalValues.AdditionalInfoInput = GlobalValues.AdditionalInfoInputBK;
                            // DOB comes from CurrentSender built above, so this restore path
                            // depends on the profile call having succeeded.
                            DOB = CurrentSender.DOB;

                            if (GlobalValues.AdditionalInfoInputBK.IdNumber != null)
                            {
                                IdNumber = GlobalValues.AdditionalInfoInputBK.IdNumber;
                            }
                            if (GlobalValues.AdditionalInfoInputBK.IdExpirationDate != null)
                            {
                                IdExpirationDate = GlobalValues.AdditionalInfoInputBK.IdExpirationDate;
                            }
                            // Backed-up photos are shown only when the backup was marked as having
                            // a photo ID.
                            if (GlobalValues.AdditionalInfoInputBK.IsPhotoIdAvailable)
                            {
                                if (GlobalValues.AdditionalInfoInputBK.FrontImage != null)
                                {
                                    FrontImage = null;
                                    FrontImage = ImageSource.FromStream(() => new MemoryStream(GlobalValues.AdditionalInfoInputBK.FrontImage));
                                }

                                if (GlobalValues.AdditionalInfoInputBK.BackImage != null)
                                {
                                    BackImage = null;
                                    BackImage = ImageSource.FromStream(() => new MemoryStream(GlobalValues.AdditionalInfoInputBK.BackImage));
                                }
                            }
                        }
                    }
                }

                // Hides the overlay shown at the start; the list fetches may still be running.
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
            }
        }
        public void OnDisappearing()
        {

        }
        /// <summary>
        /// Goes back through Shell. In the validation flow it first marks that the summary is being
        /// re-entered by editing.
        /// </summary>
        public async void BackCommandExecute()
        {

            // Tells the summary page that it is being revisited after an edit.
            if (AppShell.FromValidate)
            {
                AppShell.ValidateByEditigInfo = true;
            }

            // ".." pops one page in the shortcut flow; "../.." pops two otherwise.
            if (AppShell.ShortCut)
            {
                await Shell.Current.GoToAsync($"..");
            }
            else
            {
                await Shell.Current.GoToAsync($"../..");
            }
        }
        /// <summary>
        /// Shows the help popup; any failure to show it is only logged.
        /// </summary>
        public void HelpCommandExecute()
        {
            try
            {
                Navigation.ShowPopup(new HelpPopUp());
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }


        #endregion

        #region Public methods
        /// <summary>
        /// Loads countries sorted by Id. When returning from validation it restores the backed-up
        /// country. Through the SelectedCountry setter that also starts GetStates, which in turn
        /// restores the backed-up state.
        /// </summary>
        public async void GetCountries()
        {
            try
            {
                // Country names come in the same language chosen from Preferences as the other
                // calls.
                var resp = await RestApiClient.ConfigurationApiService.GetCountriesConfig("<API_KEY>", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                if (resp != null)
                {
                    if (resp.countryResponse.Count > 0)
                    {
                        // The collection is replaced whole so the picker receives a single change
                        // notification.
                        Countries = new ObservableCollection<CountriesOutput>(resp.countryResponse.OrderBy(country => country.Id));

                        // The same three restore conditions as in Load: from validation, backup
                        // present, ID marked available.
                        if (AppShell.FromValidate)
                        {
                            if (GlobalValues.AdditionalInfoInputBK != null)
                            {
                                if (GlobalValues.AdditionalInfoInput.IdIsAvailable)
                                {
                                    if (GlobalValues.AdditionalInfoInputBK.SelectedCountry != null)
                                    {
                                        SelectedCountry = GlobalValues.AdditionalInfoInputBK.SelectedCountry;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Loads the states for a country code (trimmed before the call) and, when returning from
        /// validation, restores the backed-up state. An empty or failed result leaves States
        /// unchanged.
        /// </summary>
        public async void GetStates(string abbr)
        {
            try
            {
                // A null abbr throws on Trim; the catch only logs it and States stays as it was.
                List<StatesOutput> resp = await RestApiClient.ConfigurationApiService.GetStates(abbr.Trim(), "<API_KEY>", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                // A null response also throws here and is caught and logged.
                if (resp.Count > 0)
                {
                    States = new ObservableCollection<StatesOutput>(resp);

                    if (AppShell.FromValidate)
                    {
                        if (GlobalValues.AdditionalInfoInputBK != null)
                        {
                            if (GlobalValues.AdditionalInfoInput.IdIsAvailable)
                            {
                                if (selectedCountry != null)
                                {
                                    // The backup is applied only while no state is selected, so it
                                    // never replaces a state the user has just picked.
                                    if (SelectedState == null)
                                    {
                                        if (GlobalValues.AdditionalInfoInputBK.SelectedState != null)
                                        {
                                            SelectedState = GlobalValues.AdditionalInfoInputBK.SelectedState;
                                        }
                                    }

                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Loads the ID types and, when returning from validation, restores the backed-up
        /// selection.
        /// </summary>
        public async void GetIdTypes()
        {
            try
            {
                IdTypesOutput resp = await RestApiClient.SendersApiService.GetIdTypes("<API_KEY>", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                if (resp != null)
                {
                    // Replaces the list whole; a response whose IdTypes is null throws and is only
                    // logged.
                    IdTypesList = new ObservableCollection<IdTypex>(resp.IdTypes);

                    if (AppShell.FromValidate)
                    {
                        if (GlobalValues.AdditionalInfoInputBK != null)
                        {
                            if (GlobalValues.AdditionalInfoInput.IdIsAvailable)
                            {
                                if (GlobalValues.AdditionalInfoInputBK.SelectedIdType != null)
                                {
                                    SelectedIdType = GlobalValues.AdditionalInfoInputBK.SelectedIdType;
                                }
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Removing a photo clears its upload identifier but not the stored bytes. The displayed
        /// image, the identifier and the Next state change.
        /// </summary>
        public void DeletePhotoCommandExecute(string type)
        {
            // Clearing IsTakePicture records that the last picture action was a delete. Any type
            // other than "Front" or "Back" changes nothing else.
            IsTakePicture = false;
            switch (type)
            {
                case "Front":
                    FrontImage = null;
                    FrontImageIdentifier = null;
                    break;
                case "Back":
                    BackImage = null;
                    BackImageIdentifier = null;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Set to true whenever the picture action sheet is about to be shown.
        /// </summary>
        public bool IsTakePicture { get; set; }

        /// <summary>
        /// Requests camera permission when it has never been asked, then asks the platform helper
        /// whether the camera is authorized and shows the settings dialog if not.
        /// </summary>
        public async Task AppPermissionsDialog()
        {
            PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.Camera>();
            // Only the Unknown state prompts; a denied state is left to the helper check below.
            if ((status == PermissionStatus.Unknown))
            {
                await Permissions.RequestAsync<Permissions.Camera>();
            }
            var version = GetDeviceOSVersion();

            // The helper's answer, not the request result above, decides whether the permission
            // dialog is shown.
            if (!DependencyService.Get<IOpenAppSettingsHelper>().IOSGetCameraAthorizationStatus())
            {
                ShowCameraDialog();
            }
        }
        /// <summary>
        /// Shows the dialog that explains the camera permission.
        /// </summary>
        void ShowCameraDialog()
        {
            customUserDialogsClass.CameraPermissionsDialog();
        }
        string GetDeviceOSVersion()
        {
            return DeviceInfo.VersionString;
        }


        /// <summary>
        /// Lets the user replace, pick, capture or delete the photo for one side. On iOS, camera
        /// permission is settled before the action sheet appears. On other platforms the sheet
        /// comes first and the Media or Camera permission is checked for the chosen source. Every
        /// path that gets a photo uploads it, shows it, stores its bytes and keeps the server
        /// identifier.
        /// </summary>
        public async void TakePictureCommandExecute(string type)
        {
            // Stays false unless a permission check below grants access; nothing is shown without
            // it.
            bool statusAuthorized = false;

            // iOS branch: the camera permission gates the whole action sheet, including the
            // gallery choice.
            if (Device.RuntimePlatform == "iOS")
            {
                PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.Camera>();

                // Unknown means never asked; only a Granted answer to the prompt authorizes.
                if (status == PermissionStatus.Unknown)
                {
                    PermissionStatus status1 = await Permissions.RequestAsync<Permissions.Camera>();
                    if (status1 == PermissionStatus.Granted)
                    {
                        statusAuthorized = true;
                    }
                }
                else if (status == PermissionStatus.Granted || status == PermissionStatus.Denied || status == PermissionStatus.Disabled | status == PermissionStatus.Restricted)
                {
                    if (status == PermissionStatus.Granted)
                    {
                        statusAuthorized = true;
                    }
                    else
                    {
                        // For a non-granted status the platform helper's answer decides. When it
                        // is false the settings dialog is shown and nothing else happens.
                        statusAuthorized = DependencyService.Get<IOpenAppSettingsHelper>().IsAthorized();

                        if (!statusAuthorized)
                        {
                            ShowCameraDialog();
                        }
                    }
                }
                else
                {
                    statusAuthorized = DependencyService.Get<IOpenAppSettingsHelper>().IsAthorized();

                    if (!statusAuthorized)
                    {
                        ShowCameraDialog();
                    }
                }

                // Reached only with access. It sets IsTakePicture and builds the action sheet.
                if (statusAuthorized)
                {
                    IsTakePicture = true;

                    // The sheet offers a delete choice only when that side already has an image; a
                    // null destructive title leaves it out.
                    string title = string.Empty;
                    MediaFile photo = null;
                    switch (type)
                    {
                        case "Front":
                            // Title for the delete choice, present only when the front image is
                            // set.
                            title = FrontImage != null ? AppResources.Photo_Delete : null;
                            break;
                        case "Back":
                            title = BackImage != null ? AppResources.Photo_Delete : null;
                            break;
                        default:
                            break;
                    }
                    // The sheet title names the side; any type other than "Front" is labelled as
                    // the back of the ID.
                    string action = await UserDialogs.Instance.ActionSheetAsync(string.Format(AppResources.Photo_Options_Title, type.Equals("Front") ? AppResources.Submit_Documents_IDFront : AppResources.Submit_Documents_IDBack), AppResources.Transfer_Notify_Cancel, title, null, AppResources.Photo_From_Galery, AppResources.Photo_From_Camera);

                    // Choices are matched case-insensitively against the localized labels. Cancel
                    // matches none of them and falls to the last else, which clears the busy flag.
                    if (action.ToLower() == AppResources.Photo_Delete.ToLower())
                    {
                        DeletePhotoCommand.Execute(type);
                    }
                    else if (action.ToLower() == AppResources.Photo_From_Galery.ToLower())
                    {
                        try
                        {
                            // Stops with an alert when the device cannot pick photos; this check
                            // runs before the busy flag is raised.
                            if (!CrossMedia.Current.IsPickPhotoSupported)
                            {
                                await UserDialogs.Instance.AlertAsync(AppResources.Photo_Gallery_NotSupport_S1, AppResources.Photo_Gallery_NotSupport, AppResources.OutsideUsOk);
                                return;
                            }

                            // Raises the busy flag only for the side being filled.
                            switch (type)
                            {
                                case "Front":
                                    IsFrontImageFilling = true;
                                    break;
                                case "Back":
                                    IsBackImageFilling = true;
                                    break;
                            }

                            // Gallery picks are compressed to quality 80, resized to Medium and
                            // saved without metadata.
                            var options = new PickMediaOptions()
                            {
                                CompressionQuality = 80,
                                SaveMetaData = false,
                                PhotoSize = PhotoSize.Medium
                            };

                            // Null means the user closed the picker without choosing.
                            photo = await CrossMedia.Current.PickPhotoAsync(options);

                            // On cancel the busy flag is cleared here, because no image setter
                            // will run.
                            if (photo == null)
                            {
                                switch (type)
                                {
                                    case "Front":
                                        IsFrontImageFilling = false;
                                        break;
                                    case "Back":
                                        IsBackImageFilling = false;
                                        break;
                                }

                                return;
                            }

                            // This stream is read later by ConvertStreamToByteArray to keep the
                            // raw bytes in the shared input.
                            var stream = photo.GetStream();
                            // ConvertStreamToByteArray uses this stream. The displayed image and
                            // the upload open their own streams from the file.
                            var imageSource = ImageSource.FromStream(() => photo.GetStream());

                            // Stays empty when the upload fails, which makes NextCommandExecute
                            // skip this side's image entry.
                            var imageResultId = "";
                            try
                            {
                                // Uploads a fresh stream as multipart field "file", named
                                // "Front.jpg" or "Back.jpg" with type image/jpeg.
                                var imageResult = await RestApiClient.SendersApiService.PostSecureImage(new StreamPart(photo.GetStream(), $"{type}.jpg", "image/jpeg", "file"), "<API_KEY>", Preferences.Get("BearerToken", ""), 1);
                                imageResultId = imageResult;
                                // The response body arrives quoted; both replacements strip the
                                // quote characters, so a body like "\"x\"" becomes x, the form
                                // Guid.Parse later expects.
                                imageResultId = imageResultId.Replace("/\"", "").Replace("\"", "");
                            }
                            catch (Exception ex)
                            {
                                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                                // After a failed upload the error dialog is shown, and the image
                                // is still displayed and stored below.
                                customUserDialogsClass.ErrorImageUploadDialog();
                            }




                            // Stores the result for the chosen side. The image setter clears the
                            // busy flag and revalidates, the bytes go to the shared input, and the
                            // identifier is kept for Next.
                            switch (type)
                            {
                                case "Front":
                                    FrontImage = null;
                                    FrontImage = imageSource;
                                    // Bytes are stored only if the shared input exists; the
                                    // displayed image and identifier are set regardless.
                                    if (GlobalValues.AdditionalInfoInput != null)
                                        GlobalValues.AdditionalInfoInput.FrontImage = GlobalValues.ConvertStreamToByteArray(stream);
                                    // The identifier is assigned after the image, so it may be
                                    // empty if the upload failed.
                                    FrontImageIdentifier = imageResultId;
                                    break;
                                case "Back":
                                    BackImage = null;
                                    BackImage = imageSource;
                                    if (GlobalValues.AdditionalInfoInput != null)
                                        GlobalValues.AdditionalInfoInput.BackImage = GlobalValues.ConvertStreamToByteArray(stream);
                                    BackImageIdentifier = imageResultId;
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                        }
                    }
                    else if (action.ToLower() == AppResources.Photo_From_Camera.ToLower())
                    {
                        // Camera path on iOS: the same steps as the gallery path, with a capture
                        // instead of a pick.
                        try
                        {
                            switch (type)
                            {
                                case "Front":
                                    IsFrontImageFilling = true;
                                    break;
                                case "Back":
                                    IsBackImageFilling = true;
                                    break;
                            }

                            // Captures from the rear camera with cropping, quality 80, no metadata
                            // and no copy saved to the album.
                            var options = new StoreCameraMediaOptions
                            {
                                AllowCropping = true,
                                CompressionQuality = 80,
                                DefaultCamera = CameraDevice.Rear,
                                SaveMetaData = false,
                                SaveToAlbum = false
                            };

                            // Null means the user left the camera without taking a picture.
                            photo = await CrossMedia.Current.TakePhotoAsync(options);

                            if (photo == null)
                            {
                                switch (type)
                                {
                                    case "Front":
                                        IsFrontImageFilling = false;
                                        break;
                                    case "Back":
                                        IsBackImageFilling = false;
                                        break;
                                }
                                return;
                            }

                            // As in the gallery path, this stream feeds the byte copy, and the
                            // image and upload open their own streams.
                            var stream = photo.GetStream();
                            var imageSource = ImageSource.FromStream(() => photo.GetStream());

                            var imageResultId = "";
                            try
                            {
                                var imageResult = await RestApiClient.SendersApiService.PostSecureImage(new StreamPart(photo.GetStream(), $"{type}.jpg", "image/jpeg", "file"), "<API_KEY>", Preferences.Get("BearerToken", ""), 1);
                                imageResultId = imageResult;
                                imageResultId = imageResultId.Replace("/\"", "").Replace("\"", "");
                            }
                            catch (Exception ex)
                            {
                                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                                customUserDialogsClass.ErrorImageUploadDialog();
                            }

                            // Same store step as the gallery path: image, byte copy, then
                            // identifier.
                            switch (type)
                            {
                                case "Front":
                                    FrontImage = null;
                                    FrontImage = imageSource;
                                    if (GlobalValues.AdditionalInfoInput != null)
                                        GlobalValues.AdditionalInfoInput.FrontImage = GlobalValues.ConvertStreamToByteArray(stream);
                                    FrontImageIdentifier = imageResultId;
                                    break;
                                case "Back":
                                    BackImage = null;
                                    BackImage = imageSource;
                                    if (GlobalValues.AdditionalInfoInput != null)
                                        GlobalValues.AdditionalInfoInput.BackImage = GlobalValues.ConvertStreamToByteArray(stream);
                                    BackImageIdentifier = imageResultId;
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                        }
                    }
                    else
                    {
                        // Cancel or an unmatched choice only clears the busy flag for that side.
                        switch (type)
                        {
                            case "Front":
                                IsFrontImageFilling = false;
                                break;
                            case "Back":
                                IsBackImageFilling = false;
                                break;
                        }
                    }
                }
            }
            else
            {
                // Non-iOS branch: the sheet is shown first, and each source checks its own
                // permission after it is chosen.
                IsTakePicture = true;

                string title = string.Empty;
                MediaFile photo = null;
                switch (type)
                {
                    case "Front":
                        title = FrontImage != null ? AppResources.Photo_Delete : null;
                        break;
                    case "Back":
                        title = BackImage != null ? AppResources.Photo_Delete : null;
                        break;
                    default:
                        break;
                }
                // Same sheet as on iOS: the delete choice appears only when that side has an
                // image.
                string action = await UserDialogs.Instance.ActionSheetAsync(string.Format(AppResources.Photo_Options_Title, type.Equals("Front") ? AppResources.Submit_Documents_IDFront : AppResources.Submit_Documents_IDBack), AppResources.Transfer_Notify_Cancel, title, null, AppResources.Photo_From_Galery, AppResources.Photo_From_Camera);

                if (action.ToLower() == AppResources.Photo_Delete.ToLower())
                {
                    DeletePhotoCommand.Execute(type);
                }
                else if (action.ToLower() == AppResources.Photo_From_Galery.ToLower())
                {
                    try
                    {
                        // The busy flag is raised before the permission check and the picker.
                        switch (type)
                        {
                            case "Front":
                                IsFrontImageFilling = true;
                                break;
                            case "Back":
                                IsBackImageFilling = true;
                                break;
                        }

                        // Reset so that only this gallery check decides authorization.
                        statusAuthorized = false;
                        PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.Media>();
                        // Unknown, Denied, Disabled and Restricted all trigger a new request, and
                        // only Granted authorizes.
                        if (status == PermissionStatus.Unknown || status == PermissionStatus.Denied || status == PermissionStatus.Disabled | status == PermissionStatus.Restricted)
                        {
                            PermissionStatus status1 = await Permissions.RequestAsync<Permissions.Media>();
                            if (status1 == PermissionStatus.Granted)
                            {
                                statusAuthorized = true;
                            }
                        }
                        else
                        {
                            // Any other status, such as Granted, counts as authorized without a
                            // prompt.
                            statusAuthorized = true;
                        }
                        
                        if (statusAuthorized)
                        {
                            try
                            {
                                // Stops with an alert when the device cannot pick photos.
                                if (!CrossMedia.Current.IsPickPhotoSupported)
                                {
                                    await UserDialogs.Instance.AlertAsync(AppResources.Photo_Gallery_NotSupport_S1, AppResources.Photo_Gallery_NotSupport, AppResources.OutsideUsOk);
                                    return;
                                }
                                var options = new PickMediaOptions()
                                {
                                    CompressionQuality = 80,
                                    SaveMetaData = false,
                                    PhotoSize = PhotoSize.Medium
                                };

                                photo = await CrossMedia.Current.PickPhotoAsync(options);
                            }
                            catch (Exception ex)
                            {
                                // A picker failure clears the busy flag and logs; photo stays
                                // null, so the check below returns.
                                switch (type)
                                {
                                    case "Front":
                                        IsFrontImageFilling = false;
                                        break;
                                    case "Back":
                                        IsBackImageFilling = false;
                                        break;
                                }
                                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                            }
                           

                            // Cancel and the failure above both end here with nothing stored.
                            if (photo == null)
                            {
                                switch (type)
                                {
                                    case "Front":
                                        IsFrontImageFilling = false;
                                        break;
                                    case "Back":
                                        IsBackImageFilling = false;
                                        break;
                                }
                                return;
                            }

                            // From here the steps match the iOS gallery path: byte-copy stream,
                            // display source, upload, then store.
                            var stream = photo.GetStream();
                            var imageSource = ImageSource.FromStream(() => photo.GetStream());

                            var imageResultId = "";
                            try
                            {
                                var imageResult = await RestApiClient.SendersApiService.PostSecureImage(new StreamPart(photo.GetStream(), $"{type}.jpg", "image/jpeg", "file"), "<API_KEY>", Preferences.Get("BearerToken", ""), 1);
                                imageResultId = imageResult;
                                imageResultId = imageResultId.Replace("/\"", "").Replace("\"", "");
                            }
                            catch (Exception ex)
                            {
                                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                                customUserDialogsClass.ErrorImageUploadDialog();
                            }




                            // Stores the image, its bytes and its identifier for the chosen side.
                            switch (type)
                            {
                                case "Front":
                                    FrontImage = null;
                                    FrontImage = imageSource;
                                    if (GlobalValues.AdditionalInfoInput != null)
                                        GlobalValues.AdditionalInfoInput.FrontImage = GlobalValues.ConvertStreamToByteArray(stream);
                                    FrontImageIdentifier = imageResultId;
                                    break;
                                case "Back":
                                    BackImage = null;
                                    BackImage = imageSource;
                                    if (GlobalValues.AdditionalInfoInput != null)
                                        GlobalValues.AdditionalInfoInput.BackImage = GlobalValues.ConvertStreamToByteArray(stream);
                                    BackImageIdentifier = imageResultId;
                                    break;
                            }
                        }
                        else
                        {
                            // Permission was not granted, so the busy flag is cleared and nothing
                            // is picked.
                            switch (type)
                            {
                                case "Front":
                                    IsFrontImageFilling = false;
                                    break;
                                case "Back":
                                    IsBackImageFilling = false;
                                    break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    }
                }
                else if (action.ToLower() == AppResources.Photo_From_Camera.ToLower())
                {
                    try
                    {
                        switch (type)
                        {
                            case "Front":
                                IsFrontImageFilling = true;
                                break;
                            case "Back":
                                IsBackImageFilling = true;
                                break;
                        }

                        // Camera path: the camera permission is checked only after the user chose
                        // the camera.
                        PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.Camera>();

                        // Same rule as for media: any non-granted status prompts again, and only
                        // Granted authorizes.
                        if (status == PermissionStatus.Unknown || status == PermissionStatus.Denied || status == PermissionStatus.Disabled | status == PermissionStatus.Restricted)
                        {
                            PermissionStatus status1 = await Permissions.RequestAsync<Permissions.Camera>();
                            if (status1 == PermissionStatus.Granted)
                            {
                                statusAuthorized = true;
                            }
                        }
                        else
                        {
                            statusAuthorized = true;
                        }

                        // With access, it captures, uploads and stores just like the iOS camera
                        // path.
                        if (statusAuthorized)
                        {
                            var options = new StoreCameraMediaOptions
                            {
                                AllowCropping = true,
                                CompressionQuality = 80,
                                DefaultCamera = CameraDevice.Rear,
                                SaveMetaData = false,
                                SaveToAlbum = false
                            };
                            photo = await CrossMedia.Current.TakePhotoAsync(options);

                            if (photo == null)
                            {
                                switch (type)
                                {
                                    case "Front":
                                        IsFrontImageFilling = false;
                                        break;
                                    case "Back":
                                        IsBackImageFilling = false;
                                        break;
                                }
                                return;
                            }

                            var stream = photo.GetStream();
                            var imageSource = ImageSource.FromStream(() => photo.GetStream());

                            var imageResultId = "";
                            try
                            {
                                var imageResult = await RestApiClient.SendersApiService.PostSecureImage(new StreamPart(photo.GetStream(), $"{type}.jpg", "image/jpeg", "file"), "<API_KEY>", Preferences.Get("BearerToken", ""), 1);
                                imageResultId = imageResult;
                                imageResultId = imageResultId.Replace("/\"", "").Replace("\"", "");
                            }
                            catch (Exception ex)
                            {
                                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                                customUserDialogsClass.ErrorImageUploadDialog();
                            }

                            switch (type)
                            {
                                case "Front":
                                    FrontImage = null;
                                    FrontImage = imageSource;
                                    if (GlobalValues.AdditionalInfoInput != null)
                                        GlobalValues.AdditionalInfoInput.FrontImage = GlobalValues.ConvertStreamToByteArray(stream);
                                    FrontImageIdentifier = imageResultId;
                                    break;
                                case "Back":
                                    BackImage = null;
                                    BackImage = imageSource;
                                    if (GlobalValues.AdditionalInfoInput != null)
                                        GlobalValues.AdditionalInfoInput.BackImage = GlobalValues.ConvertStreamToByteArray(stream);
                                    BackImageIdentifier = imageResultId;
                                    break;
                            }
                        }
                        else
                        {
                            // Camera permission was not granted; only the busy flag is cleared.
                            switch (type)
                            {
                                case "Front":
                                    IsFrontImageFilling = false;
                                    break;
                                case "Back":
                                    IsBackImageFilling = false;
                                    break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the camera path clears the busy flag before logging, so
                        // the placeholder does not stay busy.
                        switch (type)
                        {
                            case "Front":
                                IsFrontImageFilling = false;
                                break;
                            case "Back":
                                IsBackImageFilling = false;
                                break;
                        }

                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    }
                }
                else
                {
                    // Cancel or an unmatched choice clears the busy flag for that side.
                    switch (type)
                    {
                        case "Front":
                            IsFrontImageFilling = false;
                            break;
                        case "Back":
                            IsBackImageFilling = false;
                            break;
                    }
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Recomputes IsEnableNextBtn from the two section switches. The four if blocks cover all
        /// four true/false combinations and never overlap, so exactly one assignment runs on each
        /// call.
        /// </summary>
        private void ValidateFields()
        {
            // Both sections required: every ID field and both images must be present. For example,
            // a filled form with only the back photo missing leaves Next off.
            if (IsEnabledIDInfo && IsEnabledIDPictures)
            {
                // A null nullable DateTime gives "" from ToString, so the whitespace test fails
                // until an expiration date is chosen. Country and state count only if their
                // display text is non-blank.
                IsEnableNextBtn =
                !string.IsNullOrWhiteSpace(selectedIdType?.Description)
                && !string.IsNullOrWhiteSpace(IdNumber)
                && !string.IsNullOrWhiteSpace(IdExpirationDate.ToString())
                && !string.IsNullOrWhiteSpace(selectedCountry?.Description)
                && !string.IsNullOrWhiteSpace(selectedState?.Name)
                && FrontImage != null
                && BackImage != null;
            }
            // Neither section required: Next is always enabled.
            if (!IsEnabledIDInfo && !IsEnabledIDPictures)
            {
                IsEnableNextBtn = true;
            }
            // Pictures only: both the front and back images must be shown; upload success is not
            // checked here.
            if(!IsEnabledIDInfo && IsEnabledIDPictures)
            {
                IsEnableNextBtn = FrontImage != null && BackImage != null;
            }
            // Details only: type, number, expiration, country and state must all be present, with
            // no photos needed.
            if(IsEnabledIDInfo && !IsEnabledIDPictures)
            {
                IsEnableNextBtn =
                !string.IsNullOrWhiteSpace(selectedIdType?.Description)
                && !string.IsNullOrWhiteSpace(IdNumber)
                && !string.IsNullOrWhiteSpace(IdExpirationDate.ToString())
                && !string.IsNullOrWhiteSpace(selectedCountry?.Description)
                && !string.IsNullOrWhiteSpace(selectedState?.Name);
            }
        }
        #endregion
    }
}

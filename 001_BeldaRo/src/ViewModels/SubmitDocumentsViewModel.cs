/*
 * Collects identity and income-verification data for a document submission screen and posts it as
 * one request. LoadAPIs and the Get methods fetch the picker lists: countries, states, ID types
 * and income types. Each selection setter copies its value into the shared AdditionalInfoInput
 * object. Each of the three photo slots, "Front", "Back" and "Id", is filled by
 * TakePictureCommandExecute, which uploads the image at once and keeps both a preview and the
 * identifier the server returns. NextCommandExecute then works out availability flags from
 * whatever has been filled, attaches the image identifiers, posts the object and navigates back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using BeldaRo.Data.Configuration.CountriesOutput;
using BeldaRo.Data.ConfigurationStatesOutput;
using static BeldaRo.Data.RestApiClient;
using BeldaRo.Data.Senders;
using BeldaRo.Data.Senders.AdditionalInfoInput;
using BeldaRo.Data.Senders.AdditionalInfoOutput;
using BeldaRo.Data.Senders.IdTypesOutput;
using BeldaRo.Data.Senders.IncomeTypesOutput;
using BeldaRo.Utils;
using BeldaRo.ViewModels.CustomUserDialogs;
using BeldaRo.Views;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Refit;
using Rg.Plugins.Popup.Pages;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using PickMediaOptions = Plugin.Media.Abstractions.PickMediaOptions;

namespace BeldaRo.ViewModels
{
    /// <summary>
    /// Backs the document submission screen. Every picker and photo slot writes into
    /// AdditionalInfoInput, and NextCommandExecute turns that object and the stored image
    /// identifiers into a single post. Setters go through the base class's SetProperty, and
    /// Navigation also comes from the base class.
    /// </summary>
    public class SubmitDocumentsViewModel: BaseViewModel
    {
        /// <summary>
        /// One shared helper for both the camera-permission dialog and the image-upload error
        /// dialog; every picture flow uses this same instance.
        /// </summary>
        CustomUserDialogsClass customUserDialogsClass = new CustomUserDialogsClass();

        /// <summary>
        /// Guard for LoadAPIs: true means a new load may start. It starts true so the first call
        /// proceeds. LoadAPIs sets it false before clearing the selections and back to true in its
        /// finally block.
        /// </summary>
        bool finishLoadAPIs = true;
        public bool FinishLoadAPIs
        {
            get => finishLoadAPIs;
            set => SetProperty(ref finishLoadAPIs, value);
        }

        /// <summary>
        /// GetCountries replaces the whole collection through this setter instead of editing the
        /// existing one. A failed or empty fetch leaves the previous list in place.
        /// </summary>
        ObservableCollection<CountriesOutput> countries = new ObservableCollection<CountriesOutput>();
        public ObservableCollection<CountriesOutput> Countries
        {
            get => countries;
            set => SetProperty(ref countries, value);
        }

        CountriesOutput selectedCountry;
        public CountriesOutput SelectedCountry
        {
            get => selectedCountry;
            // The country's Description, not its Id or Code, goes into IdCountry, while its
            // trimmed Id is what GetStates uses to fetch states. A null country, or one with an
            // empty Description, skips both steps, so clearing the selection leaves IdCountry and
            // the current states as they were.
            set
            {
                SetProperty(ref selectedCountry, value);
                if (value != null && !string.IsNullOrEmpty(value.Description))
                {
                    AdditionalInfoInput.IdCountry = value.Description;
                    GetStates(value.Id.Trim());
                }
            } 
        }

        /// <summary>
        /// GetIncomeTypes creates this collection on its first successful load and afterwards
        /// updates it in place rather than replacing it.
        /// </summary>
        ObservableCollection<IncomeTypesOutput> incomeTypes = new ObservableCollection<IncomeTypesOutput>();
        public ObservableCollection<IncomeTypesOutput> IncomeTypes
        {
            get => incomeTypes;
            set => SetProperty(ref incomeTypes, value);
        }

        IncomeTypesOutput selectedIncomeType;
        public IncomeTypesOutput SelectedIncomeTypes
        {
            get => selectedIncomeType;
            // A null value leaves IncomeTypeId at its previous number. For that reason
            // NextCommandExecute checks SelectedIncomeTypes as well as IncomeTypeId before
            // treating income verification as available.
            set
            {
                SetProperty(ref selectedIncomeType, value);
                if (value != null)
                    AdditionalInfoInput.IncomeTypeId = value.Id;
            }
        }

        /// <summary>
        /// GetStates replaces this when a non-empty list arrives, and LoadAPIs empties it when it
        /// resets the pickers.
        /// </summary>
        ObservableCollection<StatesOutput> states = new ObservableCollection<StatesOutput>();
        public ObservableCollection<StatesOutput> States
        {
            get => states;
            set => SetProperty(ref states, value);
        }

        StatesOutput selectedState;
        public StatesOutput SelectedState
        {
            get => selectedState;
            // Stores the state's Name, not an id, in IdState. CurrentState also writes IdState, so
            // whichever of the two setters ran last decides the value that gets posted.
            set
            {
                SetProperty(ref selectedState, value);
                AdditionalInfoInput.IdState = selectedState.Name;
            }
        }

        string currentState;
        public string CurrentState
        {
            get => currentState;
            // Writes straight into IdState, including null. CountryChanged sets it to null, which
            // blanks IdState before the new state list arrives.
            set
            {
                SetProperty(ref currentState, value);
                AdditionalInfoInput.IdState = value;
            } 
        }
        ImageSource frontImage;
        public ImageSource FrontImage
        {
            // Each image setter also drives its slot's two flags: any assignment ends the Filling
            // state, and Filled becomes true only for a non-null image. The picture flows set
            // Filling true before picking and let this assignment clear it once the image is
            // ready.
            get => frontImage; set
            {
                SetProperty(ref frontImage, value);
                IsFrontImageFilling = false;
                IsFrontImageFilled = value != null;
            }
        }
        ImageSource backImage;
        public ImageSource BackImage
        {
            // Same flag handling as FrontImage, for the "Back" slot.
            get => backImage; set
            {
                SetProperty(ref backImage, value);
                IsBackImageFilling = false;
                IsBackImageFilled = value != null;
            }
        }
        ImageSource idImage;
        public ImageSource IdImage
        {
            // Same flag handling, for the slot named "Id". NextCommandExecute puts this slot's
            // upload identifier into IncomeVerificationImages rather than IdentificationImages.
            get => idImage; set
            {
                SetProperty(ref idImage, value);
                IsIdImageFilling = false;
                IsIdImageFilled = value != null;
            }
        }

        /// <summary>
        /// Each slot has a Filled and Filling pair, set by the image setters and the picture flows.
        /// Filling marks a pick or upload in progress. The flows set it back to false on cancel, on
        /// a null photo, on refused permission and when the image is assigned.
        /// </summary>
        bool isFrontImageFilled = false;
        public bool IsFrontImageFilled
        {
            get => isFrontImageFilled; set
            { 
                SetProperty(ref isFrontImageFilled, value); 
            }
        }

        bool isFrontImageFilling = false;
        public bool IsFrontImageFilling
        {
            get => isFrontImageFilling; set
            {
                SetProperty(ref isFrontImageFilling, value);
            }
        }

        bool isBackImageFilled = false;
        public bool IsBackImageFilled
        {
            get => isBackImageFilled; set
            { 
                SetProperty(ref isBackImageFilled, value); 
            }
        }

        bool isBackImageFilling = false;
        public bool IsBackImageFilling
        {
            get => isBackImageFilling; set
            {
                SetProperty(ref isBackImageFilling, value);
            }
        }

        bool isIdImageFilled = false;
        public bool IsIdImageFilled
        {
            get => isIdImageFilled; set
            {
                SetProperty(ref isIdImageFilled, value); 
            }
        }

        bool isIdImageFilling = false;
        public bool IsIdImageFilling
        {
            get => isIdImageFilling; set
            {
                SetProperty(ref isIdImageFilling, value);
            }
        }

        /// <summary>
        /// Choices for the ID type picker, replaced as a whole by GetIdTypes whenever it gets a
        /// non-null response.
        /// </summary>
        ObservableCollection<IdTypex> idTypesList = new ObservableCollection<IdTypex>();
        public ObservableCollection<IdTypex> IdTypesList
        {
            get => idTypesList; set
            {
                SetProperty(ref idTypesList, value);
            }
        }
        
        IdTypex selectedIdType;
        public IdTypex SelectedIdType
        {
            get => selectedIdType;
            // Uses null-conditional access, so a null selection blanks IdType and
            // IdTypeDescription, unlike the country and income-type setters. The reset of
            // SelectedIdType in LoadAPIs therefore clears both. NextCommandExecute compares IdType
            // with "SS".
            set
            {
                SetProperty(ref selectedIdType, value);
                AdditionalInfoInput.IdType = value?.IdType;
                AdditionalInfoInput.IdTypeDescription = value?.Description;
            }
        }

        /// <summary>
        /// Holds the cleaned string the upload service returned for the Front image.
        /// NextCommandExecute parses it with Guid.Parse, so a non-GUID value fails the whole
        /// submission in its general catch. An empty string left by a failed upload counts as no
        /// image.
        /// </summary>
        string frontImageIdentifier;
        public string FrontImageIdentifier
        {
            get => frontImageIdentifier; set
            {
                SetProperty(ref frontImageIdentifier, value);
            }
        }

        /// <summary>
        /// Back counterpart of FrontImageIdentifier, sent with Orientation "Back" when present.
        /// </summary>
        string backImageIdentifier;
        public string BackImageIdentifier
        {
            get => backImageIdentifier; set
            {
                SetProperty(ref backImageIdentifier, value); 
            }
        }

        /// <summary>
        /// Identifier for the "Id" slot. Its presence alone is enough to make income verification
        /// available in NextCommandExecute.
        /// </summary>
        string idImageIdentifier;
        public string IdImageIdentifier
        {
            get => idImageIdentifier; set
            {
                SetProperty(ref idImageIdentifier, value); 
            }
        }

        /// <summary>
        /// The request object that every selection setter writes into and NextCommandExecute posts.
        /// Setters write to whatever instance is current, so replacing it through this property
        /// drops all values gathered so far.
        /// </summary>
        AdditionalInfoInput additionalInfoInput = new AdditionalInfoInput();
        public AdditionalInfoInput AdditionalInfoInput
        {
            get => additionalInfoInput;
            set => SetProperty(ref additionalInfoInput, value);
        }
        
        #region COMMANDS
        /// <summary>
        /// TakePictureCommand and DeletePhotoCommand take the slot name as their parameter:
        /// "Front", "Back" or "Id". Any other string changes none of the slot properties.
        /// </summary>
        public Command TakePictureCommand { get; set; }
        public Command DeletePhotoCommand { get; set; }
        public Command HelpCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command NextCommand { get; set; }
        #endregion
        
        /// <summary>
        /// The constructor only wires the commands; the picker lists are fetched later by LoadAPIs,
        /// not here.
        /// </summary>
        public SubmitDocumentsViewModel()
        {
            #region COMMANDS_INITIALIZATION
            TakePictureCommand = new Command<string>((s) => TakePictureCommandExecute(s));
            DeletePhotoCommand = new Command<string>((s) => DeletePhotoCommandExecute(s));
            HelpCommand = new Command(() => HelpCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            NextCommand = new Command(() => NextCommandExecute());
            #endregion
        }
        
        /// <summary>
        /// Builds the final request from the form state and posts it. Being async void, it catches
        /// its exceptions inside, and its finally block hides the loading indicator shown first.
        /// The steps run in order: ID availability, SSN, identification images, income
        /// verification, fixed record fields, then the post and the navigation back.
        /// </summary>
        public async void NextCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(Localization.AppResources.Loading_Label);
            try
            {   
                // ID data counts as available when any one of these holds: an ID type with Id
                // above zero, a non-blank ID number, an expiration date, a country with a Code, a
                // state with a Name, or a front or back image identifier. For example, a user who
                // only uploaded a front photo still gets IdIsAvailable true.
                if((SelectedIdType!= null && selectedIdType.Id>0) || !string.IsNullOrWhiteSpace(AdditionalInfoInput.IdNumber) || AdditionalInfoInput.IdExpirationDate != null || (SelectedCountry != null && !string.IsNullOrWhiteSpace(SelectedCountry.Code)) || (SelectedState != null && !string.IsNullOrWhiteSpace(SelectedState.Name)) ||  !string.IsNullOrWhiteSpace(FrontImageIdentifier) || !string.IsNullOrWhiteSpace(BackImageIdentifier) )
                {
                    AdditionalInfoInput.IdIsAvailable = true;
                    if (!string.IsNullOrWhiteSpace(AdditionalInfoInput.IdNumber))
                    {
                        // Only the ID number is trimmed here; the other fields go out exactly as
                        // the setters stored them.
                        AdditionalInfoInput.IdNumber = AdditionalInfoInput.IdNumber.Trim();
                    }
                }
                else
                {
                    AdditionalInfoInput.IdIsAvailable = false;
                }

                // With ID type "SS" the ID number is also sent as Ssn. Any other type sets Ssn to
                // null, so a value computed on an earlier press does not carry over.
                if (AdditionalInfoInput.IdType == "SS")
                {
                    AdditionalInfoInput.Ssn = AdditionalInfoInput.IdNumber?.ToString();
                }
                else
                {
                    AdditionalInfoInput.Ssn = null;
                }

                // A fresh list is built on each press, so repeated submissions do not pile up
                // duplicate entries. Each identifier is parsed as a Guid and tagged with its
                // orientation. If only one side was uploaded, the list holds just that side.
                if(!string.IsNullOrWhiteSpace(FrontImageIdentifier) || !string.IsNullOrWhiteSpace(BackImageIdentifier))
                {
                    AdditionalInfoInput.IdentificationImages = new List<IficationImage>();
                    AdditionalInfoInput.IsPhotoIdAvailable = true;
                    if (!string.IsNullOrWhiteSpace(FrontImageIdentifier))
                    {
                        AdditionalInfoInput.IdentificationImages.Add(new IficationImage
                        {
                            FileName = Guid.Parse(FrontImageIdentifier),
                            Orientation = "Front"
                        });
                    }
                    if (!string.IsNullOrWhiteSpace(BackImageIdentifier))
                    {
                        AdditionalInfoInput.IdentificationImages.Add(new IficationImage
                        {
                            FileName = Guid.Parse(BackImageIdentifier),
                            Orientation = "Back"
                        });
                    }
                }
                else
                {
                    AdditionalInfoInput.IsPhotoIdAvailable = false;
                }
                
                // Income verification is available with an "Id"-slot image, or with a selected
                // income type whose Id and the copied IncomeTypeId are both above zero. The image
                // goes into IncomeVerificationImages with Orientation "Front". Selecting only an
                // income type sets the flag without building that list.
                if (!string.IsNullOrWhiteSpace(IdImageIdentifier) || (SelectedIncomeTypes != null && SelectedIncomeTypes.Id>0 && AdditionalInfoInput.IncomeTypeId > 0))
                {
                    AdditionalInfoInput.IsIncomeVerificationAvailable = true;
                    if (!string.IsNullOrWhiteSpace(IdImageIdentifier))
                    {
                        AdditionalInfoInput.IncomeVerificationImages = new List<IficationImage>();
                        AdditionalInfoInput.IncomeVerificationImages.Add(new IficationImage
                        {
                            FileName = Guid.Parse(IdImageIdentifier),
                            Orientation = "Front"
                        });
                    }
                }
                else
                {
                    AdditionalInfoInput.IsIncomeVerificationAvailable = false;
                }

                // These two request fields get the same fixed values on every submission,
                // overwriting anything already in the object.
                AdditionalInfoInput.FieldId = null;
                AdditionalInfoInput.RecordId = 1;

                var AdditionalInfoInputJson = JsonConvert.SerializeObject(AdditionalInfoInput);
                // The request goes out with the stored bearer token, or an empty string when none
                // is stored. It also carries a language number: 1 when the stored Language is
                // "en-US", otherwise 2, which covers the "en-MX" default.
                AdditionalInfoOutput additionalInfoOutput = await SendersApiService.PostSumbitDocuments(AdditionalInfoInput, "YOUR_API_KEY", Preferences.Get("BearerToken",""), Preferences.Get("Language", "en-MX") == "en-US"? 1 : 2);
                // A positive CompSenderIdRecordId counts as success: it is stored in Preferences,
                // and a success alert is awaited before navigating back. Zero or a negative value
                // navigates back without any message.
                if (additionalInfoOutput.CompSenderIdRecordId > 0)
                {
                    Preferences.Set("CompSenderIdRecordId", additionalInfoOutput.CompSenderIdRecordId);

                    await UserDialogs.Instance.AlertAsync(Localization.AppResources.SuccessBody, Localization.AppResources.SuccessTitle, Localization.AppResources.OutsideUsOk);
                    await Shell.Current.GoToAsync("..");
                }
                else
                {
                    await Shell.Current.GoToAsync("..");
                }
            }
            catch(ApiException ex)
            {
                // Refit ApiException: the response body and Navigation are handed to
                // HandleError.GetErrors. Loading is hidden before the error is handled; the
                // finally block hides it again, which is what covers the success path.
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
                await HandleError.GetErrors(Navigation, ex.Content);
            }
            catch (Exception ex)
            {
                // Any other failure, including a FormatException from Guid.Parse on a malformed
                // identifier, is logged to App Center and its message shown in an alert without a
                // title.
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(ex.Message, null, Localization.AppResources.OutsideUsOk);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        public async void BackCommandExecute()
        {
            // Goes one level back in the Shell stack without posting; values already written into
            // AdditionalInfoInput stay on this instance.
            await Shell.Current.GoToAsync("..");
        }

        public void HelpCommandExecute()
        {
            try
            {
                // Shows the help popup through the Xamarin Community Toolkit ShowPopup extension;
                // a failure here is logged and otherwise ignored.
                Navigation.ShowPopup(new HelpPopUp());
            }
            catch (Exception eex)
            {
                Crashes.TrackError(eex);
            }
        }

        #region FILE SECTION
        /// <summary>
        /// The type must be "Front", "Back" or "Id". Setting an image to null also clears its
        /// filling flag and its filled flag through the setter. The upload identifier is also
        /// cleared, so NextCommandExecute does not send it.
        /// </summary>
        public void DeletePhotoCommandExecute(string type)
        {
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
                case "Id":
                    IdImage = null;
                    IdImageIdentifier = null;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Set to true at the start of a picture flow: on iOS only once the camera is authorized,
        /// on Android before the action sheet appears.
        /// </summary>
        public bool IsTakePicture { get; set; }

        /// <summary>
        /// Requests camera permission only when its status is still Unknown; a Denied status is not
        /// asked again here. On iOS a platform helper then reports camera authorization, and a
        /// false answer shows the settings dialog. GetIncomeTypes awaits this at the end of each
        /// load that completes without an exception.
        /// </summary>
        public async Task AppPermissionsDialog()
        {
            if (await Permissions.CheckStatusAsync<Permissions.Camera>() == PermissionStatus.Unknown)
            {
                await Permissions.RequestAsync<Permissions.Camera>();
            }
            
            GetDeviceOSVersion();

            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                var result = DependencyService.Get<BeldaRo.DependencyServices.IOpenAppSettingsHelper>().IOSGetCameraAthorizationStatus();
                if (!result)
                {
                    ShowCameraDialog();
                }
            }
        }

        /// <summary>
        /// Single entry point to the camera-permission dialog, used by AppPermissionsDialog and by
        /// the iOS picture flow.
        /// </summary>
        private void ShowCameraDialog()
        {
            customUserDialogsClass.CameraPermissionsDialog();
        }

        private string GetDeviceOSVersion()
        {
            return DeviceInfo.VersionString;
        }

        /// <summary>
        /// Lets the user pick or photograph an image for one slot, upload it at once, and keep both
        /// the preview and the server identifier. iOS and Android run separate copies of the same
        /// flow. iOS checks camera authorization once, up front, through a platform helper. Android
        /// requests media or camera permission only after the user chooses Gallery or Camera.
        /// </summary>
        public async void TakePictureCommandExecute(string type)
        {
            // Shared result of the permission checks; it starts false and only a granted check
            // sets it to true.
            bool statusAuthorized = false;
            #region IOS

            if (Device.RuntimePlatform == "iOS")
            {
                // A false result shows the permission dialog and ends the call with no slot
                // property changed.
                statusAuthorized = DependencyService.Get<BeldaRo.DependencyServices.IOpenAppSettingsHelper>().IsAthorized();

                if (!statusAuthorized)
                {
                    ShowCameraDialog();
                }

                if (statusAuthorized)
                {
                    #region SUBMIT_DOCUMENT

                    IsTakePicture = true;
                    string deleteMessage = string.Empty;
                    Plugin.Media.Abstractions.MediaFile photo = null;

                    switch (type)
                    {
                        case "Front":
                            // The Delete option is offered only when the slot already holds an
                            // image; passing null as the destructive text leaves that button out
                            // of the action sheet.
                            deleteMessage = FrontImage != null ? Localization.AppResources.Photo_Delete : null;
                            break;
                        case "Back":
                            deleteMessage = BackImage != null ? Localization.AppResources.Photo_Delete : null;
                            break;
                        case "Id":
                            deleteMessage = IdImage != null ? Localization.AppResources.Photo_Delete : null;
                            break;
                        default:
                            break;
                    }

                    // The title uses the front-side label only for "Front"; both "Back" and "Id"
                    // use the back-side label. The buttons are Cancel, the optional Delete,
                    // Gallery and Camera.
                    var action = await UserDialogs.Instance.ActionSheetAsync(string.Format(Localization.AppResources.Photo_Options_Title, type.Equals("Front") ? Localization.AppResources.Submit_Documents_IDFront : Localization.AppResources.Submit_Documents_IDBack), Localization.AppResources.Transfer_Notify_Cancel, deleteMessage, null, Localization.AppResources.Photo_From_Galery, Localization.AppResources.Photo_From_Camera);

                    // The returned button text is matched case-insensitively against the localized
                    // labels. Cancel, or any text matching none of them, falls to the final else.
                    if (action.ToLower() == Localization.AppResources.Photo_Delete.ToLower())
                    {
                        DeletePhotoCommand.Execute(type);
                    }
                    else if (action.ToLower() == Localization.AppResources.Photo_From_Galery.ToLower())
                    {
                        #region FROM_GALERY

                        try
                        {
                            // An unsupported gallery ends the flow before any Filling flag has
                            // been set, so nothing needs resetting.
                            if (!CrossMedia.Current.IsPickPhotoSupported)
                            {
                                await UserDialogs.Instance.AlertAsync(Localization.AppResources.Photo_Gallery_NotSupport_S1, Localization.AppResources.Photo_Gallery_NotSupport, Localization.AppResources.OutsideUsOk);
                                return;
                            }

                            // Filling goes true before the picker opens, so the slot shows
                            // progress across picking and uploading. The null-photo branch below
                            // or the image assignment at the end clears it.
                            switch (type)
                            {
                                case "Front":
                                    IsFrontImageFilling = true;
                                    break;
                                case "Back":
                                    IsBackImageFilling = true;
                                    break;
                                case "Id":
                                    IsIdImageFilling = true;
                                    break;
                            }

                            // Picks with JPEG quality 80 at the plugin's Medium size, without
                            // saving metadata.
                            photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions 
                            {
                                CompressionQuality = 80,
                                SaveMetaData = false,
                                PhotoSize = PhotoSize.Medium
                            });

                            // A null photo means the picker returned nothing, for example after a
                            // cancel; the slot's flag is reset and the call returns.
                            if (photo == null)
                            {
                                switch (type)
                                {
                                    case "Front":
                                        IsFrontImageFilling = false;
                                        return;
                                    case "Back":
                                        IsBackImageFilling = false;
                                        return;
                                    case "Id":
                                        IsIdImageFilling = false;
                                        return;
                                    default:
                                        break;
                                }
                            }
                            // The preview's ImageSource wraps this stream, while the upload below
                            // makes its own GetStream call.
                            var stream = photo.GetStream();
                            ImageSource image = ImageSource.FromStream(() => stream);
                            // Starts empty so a failed upload leaves an empty identifier, which
                            // NextCommandExecute treats as no image.
                            string imageResultId = "";
                            try
                            {
                                // Uploads a multipart part named "file", with file name type plus
                                // ".jpg" and content type image/jpeg. Quotes are stripped from the
                                // reply: a response /"X" first loses the slash-quote pair, giving
                                // X", and then the remaining quote, giving X.
                                string imageIdentifier = await SendersApiService.PostSecureImage(new StreamPart(photo.GetStream(), type + ".jpg", "image/jpeg", "file"), "YOUR_API_KEY", Preferences.Get("BearerToken", ""),1);
                                imageResultId = imageIdentifier;
                                imageResultId = imageResultId.Replace("/\"", "").Replace("\"", "");
                            }
                            catch (Exception ex)
                            {
                                // Upload errors do not stop the flow: the error dialog appears,
                                // yet the preview is still assigned below while the identifier
                                // stays empty.
                                Crashes.TrackError(ex);
                                customUserDialogsClass.ErrorImageUploadDialog();
                            }

                            // Assigning the image through its setter clears Filling and sets
                            // Filled. For "Id" the slot is set to null first and then to the new
                            // image, so its setter runs twice and ends with Filled true.
                            switch (type)
                            {
                                case "Front":
                                    FrontImage = image;
                                    FrontImageIdentifier = imageResultId;
                                    return;
                                case "Back":
                                    BackImage = image;
                                    BackImageIdentifier = imageResultId;
                                    return;
                                case "Id":
                                    IdImage = null;
                                    IdImage = image;
                                    IdImageIdentifier = imageResultId;
                                    return;
                                default:
                                    break;
                            }

                        }
                        catch (Exception ex) 
                        { 
                            Crashes.TrackError(ex);
                        }
                        #endregion
                    }
                    else if (action.ToLower() == Localization.AppResources.Photo_From_Camera.ToLower())
                    {
                        #region TAKE_PHOTO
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
                                case "Id":
                                    IsIdImageFilling = true;
                                    break;
                            }

                            // Camera capture allows cropping, opens the rear camera, uses quality
                            // 80 and does not save the shot to the album. The rest matches the
                            // gallery path.
                            photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                            {
                                AllowCropping = true,
                                CompressionQuality = 80,
                                DefaultCamera = CameraDevice.Rear,
                                SaveMetaData = false,
                                SaveToAlbum = false
                            });

                            if (photo == null)
                            {
                                switch (type)
                                {
                                    case "Front":
                                        IsFrontImageFilling = false;
                                        return;
                                    case "Back":
                                        IsBackImageFilling = false;
                                        return;
                                    case "Id":
                                        IsIdImageFilling = false;
                                        return;
                                    default:
                                        break;
                                }
                            }
                            // Same preview, upload and slot assignment steps as the gallery path
                            // above, including the empty identifier after a failed upload.
                            var stream = photo.GetStream();
                            ImageSource image = ImageSource.FromStream(() => stream);
                            string imageResultId = "";
                            try
                            {
                                string imageIdentifier = await SendersApiService.PostSecureImage(new StreamPart(photo.GetStream(), type + ".jpg", "image/jpeg", "file"), "YOUR_API_KEY", Preferences.Get("BearerToken", ""), 1);
                                imageResultId = imageIdentifier;
                                imageResultId = imageResultId.Replace("/\"", "").Replace("\"", "");
                            }
                            catch (Exception ex)
                            {
                                Crashes.TrackError(ex);
                                customUserDialogsClass.ErrorImageUploadDialog();
                            }
                            switch (type)
                            {
                                case "Front":
                                    FrontImage = image;
                                    FrontImageIdentifier = imageResultId;
                                    return;
                                case "Back":
                                    BackImage = image;
                                    BackImageIdentifier = imageResultId;
                                    return;
                                case "Id":
                                    IdImage = null;
                                    IdImage = image;
                                    IdImageIdentifier = imageResultId;
                                    return;
                                default:
                                    break;
                            }
                        }
                        catch (Exception ex) 
                        { 
                            Crashes.TrackError(ex);
                        }
                        #endregion
                    }
                    else
                    {
                        // Cancel or an unmatched button resets the slot's Filling flag and leaves
                        // the image and identifier untouched.
                        switch (type)
                        {
                            case "Front":
                                IsFrontImageFilling = false;
                                break;
                            case "Back":
                                IsBackImageFilling = false;
                                break;
                            case "Id":
                                IsIdImageFilling = false;
                                break;
                            default:
                                break;
                        }
                    }
                    #endregion
                }
            }

            #endregion

            #region ANDROID

            else
            {
                // Android sets IsTakePicture before any permission check, unlike the iOS branch.
                IsTakePicture = true;

                #region SUBMIT_DOCUMENT

                string deleteMessage = string.Empty;
                Plugin.Media.Abstractions.MediaFile photo = null;

                switch (type)
                {
                    case "Front":
                        deleteMessage = FrontImage != null ? Localization.AppResources.Photo_Delete : null;
                        break;
                    case "Back":
                        deleteMessage = BackImage != null ? Localization.AppResources.Photo_Delete : null;
                        break;
                    case "Id":
                        deleteMessage = IdImage != null ? Localization.AppResources.Photo_Delete : null;
                        break;
                    default:
                        break;
                }

                // Same action sheet as on iOS, with the same title, Delete and matching rules.
                var action = await UserDialogs.Instance.ActionSheetAsync(string.Format(Localization.AppResources.Photo_Options_Title, type.Equals("Front") ? Localization.AppResources.Submit_Documents_IDFront : Localization.AppResources.Submit_Documents_IDBack), Localization.AppResources.Transfer_Notify_Cancel, deleteMessage, null, Localization.AppResources.Photo_From_Galery, Localization.AppResources.Photo_From_Camera);

                if (action.ToLower() == Localization.AppResources.Photo_Delete.ToLower())
                {
                    DeletePhotoCommand.Execute(type);
                }
                else if (action.ToLower() == Localization.AppResources.Photo_From_Galery.ToLower())
                {
                    #region FROM_GALERY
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
                            case "Id":
                                IsIdImageFilling = true;
                                break;
                        }

                        // Media permission is requested when its status is Unknown, Denied,
                        // Disabled or Restricted, and only a Granted answer authorizes. Any other
                        // current status, Granted included, proceeds without asking.
                        PermissionStatus status = await Permissions
                            .CheckStatusAsync<Permissions.Media>();
                        if (status == PermissionStatus.Unknown ||
                            status == PermissionStatus.Denied ||
                            status == PermissionStatus.Disabled ||
                            status == PermissionStatus.Restricted )
                        {
                            var result = await Permissions.RequestAsync<Permissions.Media>();
                            if (result == PermissionStatus.Granted)
                            {
                                statusAuthorized = true;
                            }
                        }
                        else
                        {
                            statusAuthorized = true;
                        }
                        if (statusAuthorized)
                        {
                            // If picking throws, the Filling flag is reset and photo stays null,
                            // so the null check below ends the call.
                            try
                            {
                                if (!CrossMedia.Current.IsPickPhotoSupported)
                                {
                                    await UserDialogs.Instance.AlertAsync(Localization.AppResources.Photo_Gallery_NotSupport_S1, Localization.AppResources.Photo_Gallery_NotSupport, Localization.AppResources.OutsideUsOk);
                                    return;
                                }

                                photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                                {
                                    CompressionQuality = 80,
                                    SaveMetaData = false,
                                    PhotoSize = PhotoSize.Medium
                                });
                            }
                            catch (Exception)
                            {
                                switch (type)
                                {
                                    case "Front":
                                        IsFrontImageFilling = false;
                                        break;
                                    case "Back":
                                        IsBackImageFilling = false;
                                        break;
                                    case "Id":
                                        IsIdImageFilling = false;
                                        break;
                                }
                            }

                            if (photo == null)
                            {
                                switch (type)
                                {
                                    case "Front":
                                        IsFrontImageFilling = false;
                                        return;
                                    case "Back":
                                        IsBackImageFilling = false;
                                        return;
                                    case "Id":
                                        IsIdImageFilling = false;
                                        return;
                                    default:
                                        break;
                                }
                            }
                            // Same preview, upload and assignment steps as the iOS paths, with the
                            // upload's language argument fixed at 1.
                            var stream = photo.GetStream();
                            ImageSource image = ImageSource.FromStream(() => stream);
                            string imageResultId = "";
                            try
                            {
                                string imageIdentifier = await SendersApiService.PostSecureImage(new StreamPart(photo.GetStream(), type + ".jpg", "image/jpeg", "file"), "YOUR_API_KEY", Preferences.Get("BearerToken", ""),1);
                                imageResultId = imageIdentifier;
                                imageResultId = imageResultId.Replace("/\"", "").Replace("\"", "");
                            }
                            catch (Exception ex)
                            {
                                Crashes.TrackError(ex);
                                customUserDialogsClass.ErrorImageUploadDialog();
                            }

                            switch (type)
                            {
                                case "Front":
                                    FrontImage = image;
                                    FrontImageIdentifier = imageResultId;
                                    return;
                                case "Back":
                                    BackImage = image;
                                    BackImageIdentifier = imageResultId;
                                    return;
                                case "Id":
                                    IdImage = null;
                                    IdImage = image;
                                    IdImageIdentifier = imageResultId;
                                    return;
                                default:
                                    break;
                            }

                        }
                        else
                        {
                            // Permission was not granted: reset the slot's flag and end the call
                            // without opening the gallery.
                            switch (type)
                            {
                                case "Front":
                                    IsFrontImageFilling = false;
                                    return;
                                case "Back":
                                    IsBackImageFilling = false;
                                    return;
                                case "Id":
                                    IsIdImageFilling = false;
                                    return;
                                default:
                                    break;
                            }
                        }
                    }
                    catch (Exception ex) {
                        Crashes.TrackError(ex);
                    }
                    #endregion
                }
                else if (action.ToLower() == Localization.AppResources.Photo_From_Camera.ToLower())
                {
                    #region TAKE_PHOTO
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
                            case "Id":
                                IsIdImageFilling = true;
                                break;
                        }
                        // Camera permission follows the same status rules as the media permission
                        // in the gallery branch.
                        PermissionStatus status = await Permissions
                           .CheckStatusAsync<Permissions.Camera>();
                        if (status == PermissionStatus.Unknown ||
                            status == PermissionStatus.Denied ||
                            status == PermissionStatus.Disabled ||
                            status == PermissionStatus.Restricted )
                        {
                            var result = await Permissions.RequestAsync<Permissions.Camera> ();
                            if (result == PermissionStatus.Granted)
                            {
                                statusAuthorized = true;
                            }
                        }
                        else
                        {
                            statusAuthorized = true;
                        }
                        if (statusAuthorized)
                        {
                            photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                            {
                                AllowCropping = true,
                                CompressionQuality = 80,
                                DefaultCamera = CameraDevice.Rear,
                                SaveMetaData = false,
                                SaveToAlbum = false
                            });

                            // Same null-photo handling as the other paths: reset the slot's flag
                            // and return.
                            if (photo == null)
                            {
                                switch (type)
                                {
                                    case "Front":
                                        IsFrontImageFilling = false;
                                        return;
                                    case "Back":
                                        IsBackImageFilling = false;
                                        return;
                                    case "Id":
                                        IsIdImageFilling = false;
                                        return;
                                    default:
                                        break;
                                }
                            }

                            var stream = photo.GetStream();
                            ImageSource image = ImageSource.FromStream(() => stream);
                            string imageResultId = "";
                            try
                            {
                                string imageIdentifier = await SendersApiService.PostSecureImage(new StreamPart(photo.GetStream(), type + ".jpg", "image/jpeg", "file"), "YOUR_API_KEY", Preferences.Get("BearerToken", ""),1);
                                imageResultId = imageIdentifier;
                                imageResultId = imageResultId.Replace("/\"", "").Replace("\"", "");
                            }
                            catch (Exception ex)
                            {
                                Crashes.TrackError(ex);
                                customUserDialogsClass.ErrorImageUploadDialog();
                            }
                            switch (type)
                            {
                                case "Front":
                                    FrontImage = image;
                                    FrontImageIdentifier = imageResultId;
                                    return;
                                case "Back":
                                    BackImage = image;
                                    BackImageIdentifier = imageResultId;
                                    return;
                                case "Id":
                                    IdImage = null;
                                    IdImage = image;
                                    IdImageIdentifier = imageResultId;
                                    return;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            switch (type)
                            {
                                case "Front":
                                    IsFrontImageFilling = false;
                                    return;
                                case "Back":
                                    IsBackImageFilling = false;
                                    return;
                                case "Id":
                                    IsIdImageFilling = false;
                                    return;
                                default:
                                    break;
                            }
                        }
                    }
                    catch (Exception ex) 
                    {
                        // Any exception in the Android camera path resets the slot's Filling flag
                        // before the error is logged.
                        switch (type)
                        {
                            case "Front":
                                IsFrontImageFilling = false;
                                break;
                            case "Back":
                                IsBackImageFilling = false;
                                break;
                            case "Id":
                                IsIdImageFilling = false;
                                break;
                        }
                        Crashes.TrackError(ex);
                    }
                    #endregion
                }
                else
                {
                    // Cancel or an unmatched button resets the slot's Filling flag, as on iOS.
                    switch (type)
                    {
                        case "Front":
                            IsFrontImageFilling = false;
                            break;
                        case "Back":
                            IsBackImageFilling = false;
                            break;
                        case "Id":
                            IsIdImageFilling = false;
                            break;
                        default:
                            break;
                    }
                }
                #endregion
            }

            #endregion
        }
        #endregion

        #region API CONSUMPTION
        /// <summary>
        /// Resets the pickers and starts fresh fetches of countries, ID types and income types. The
        /// three Get methods are async void and not awaited, so the finally block runs as soon as
        /// they have started. The loading dialog is then hidden and FinishLoadAPIs is true again
        /// while results are still on their way; each fetch assigns its list whenever it completes.
        /// </summary>
        public void LoadAPIs()
        {
            try
            {
                if (FinishLoadAPIs)
                {
                    FinishLoadAPIs = false;
                    try
                    {
                        // The empty catch swallows any exception from these setters, so any
                        // assignment after the first one that throws is skipped.
                        SelectedIdType = null;
                        // Clearing the country or income type leaves IdCountry and IncomeTypeId in
                        // AdditionalInfoInput as they were, because those setters ignore null.
                        SelectedCountry = null;
                        SelectedIncomeTypes = null;
                        // States is replaced with an empty list, since no country is selected
                        // after the reset.
                        States = new ObservableCollection<StatesOutput>();
                    }
                    catch
                    {
                    }
                    GetCountries();
                    GetIdTypes();
                    GetIncomeTypes();
                }
                else
                {
                    // The return still passes through the finally block, which hides the loading
                    // dialog and sets FinishLoadAPIs to true.
                    return;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                FinishLoadAPIs = true;
            }
        }

        /// <summary>
        /// Blanks CurrentState, and IdState with it, then reloads states for the selected country;
        /// GetStates trims the Id itself.
        /// </summary>
        public void CountryChanged()
        {
            if (SelectedCountry != null)
            {
                CurrentState = null;
                GetStates(SelectedCountry.Id);
            }
        }

        public async void GetIdTypes()
        {
            try
            {  
                // The language number comes from LanguagesEnum: English when the stored Language
                // is "en-US", Spanish otherwise, including the "en-MX" default. A null response
                // leaves the previous list, and a failure is only logged.
                IdTypesOutput idTypesOutput = await SendersApiService.GetIdTypes("YOUR_API_KEY", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                if (idTypesOutput != null)
                {
                    IdTypesList = new ObservableCollection<IdTypex>(idTypesOutput.IdTypes);
                }
            }
            catch (Exception ex) 
            { 
                Crashes.TrackError(ex);
            }
        }

        public async void GetCountries()
        {
            try
            {
                // The language argument is 1 for "en-US" and 2 for anything else, matching the
                // numbers used by the submission post.
                CountriesConfig countriesConfig = await ConfigurationApiService.GetCountriesConfig("YOUR_API_KEY" ,Preferences.Get("Language", "en-MX") == "en-US"? 1 : 2);

                // A null response or an empty country list keeps the previous Countries
                // collection.
                if (countriesConfig != null && countriesConfig.countryResponse.Count > 0)
                {
                    // Sorted by Id before display. Id is compared as text, so "10" comes before
                    // "9".
                    Countries = new ObservableCollection<CountriesOutput>(countriesConfig.countryResponse.OrderBy(country => country.Id));
                }
            }
            catch (Exception ex) 
            { 
                Crashes.TrackError(ex);
            }
        }

        public async void GetStates(string abbr)
        {
            try
            {
                // Fetches states for the trimmed country key. A non-empty result replaces States.
                // An empty one keeps the old list and only hides the loading dialog, and a failure
                // is logged and hides it as well.
                List<StatesOutput> statesList = await ConfigurationApiService.GetStates(abbr.Trim(), "YOUR_API_KEY", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                if (statesList.Count > 0)
                {
                    States = new ObservableCollection<StatesOutput>(statesList);
                }
                else
                    UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex) 
            { 
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Records whether GetIncomeTypes has created its collection yet; this class only ever sets
        /// it to true, after the first non-null load.
        /// </summary>
        bool loadFirstTime;
        public async void GetIncomeTypes()
        {
            try
            {
                var result = await SendersApiService.GetIncomeTypes("YOUR_API_KEY", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                // The first non-null result creates the collection. Later loads take the else
                // branch and update the existing collection in place.
                if (result != null && !loadFirstTime)
                {
                    IncomeTypes = new ObservableCollection<IncomeTypesOutput>(result);
                    loadFirstTime = true;
                }
                else
                {
                    // Each incoming item removes the current first entry and appends itself,
                    // rotating the old items out. With old [A, B, C] and new [D, E, F] the list
                    // goes to [B, C, D], then [C, D, E], then [D, E, F]. This trace assumes both
                    // lists have the same length.
                    foreach (var item in result)
                    {
                        IncomeTypes.RemoveAt(0);
                        IncomeTypes.Add(item);
                    }

                    // The selection is cleared after the refresh; the setter ignores null, so
                    // IncomeTypeId keeps its last value until another type is chosen.
                    if (SelectedIncomeTypes != null)
                    {
                        SelectedIncomeTypes = null;
                    }
                }

                // Camera permission is checked only after income types have loaded without an
                // exception, so the screen's load sequence ends with this permission step.
                await AppPermissionsDialog();
            }
            catch (Exception ex) 
            { 
                Crashes.TrackError(ex);
            }
        }
        #endregion     
    }
}

/*
 * Backs a sender-details screen that collects occupation, employer name and phone, income type, an
 * SSN and one photo used as income proof, then submits them and moves to the summary. Each bound
 * property mirrors its value into the shared GlobalValues objects (OptionalInfo and
 * AdditionalInfoInput) as the user edits, and each one re-runs ValidateFields to turn the Next
 * button on or off. Load, run through LoadCommand, restores earlier answers from those globals or
 * from their backup copies, then fetches the occupation and income-type lists and reselects the
 * saved entries by Id. Taking a picture uploads it at once and keeps the returned identifier,
 * which NextCommandExecute later attaches to the request it builds, backs up and posts before
 * navigating.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.ComponentModel;
using Acr.UserDialogs;
using BeldaRo.Localization;
using Plugin.Media.Abstractions;
using Plugin.Media;
using Refit;
using BeldaRo.Data;
using FFImageLoading;
using Plugin.Fingerprint;
using BeldaRo.Utils;
using System.Collections.ObjectModel;
using Microsoft.AppCenter.Crashes;
using BeldaRo.Data.Senders;
using BeldaRo.Views;
using Xamarin.CommunityToolkit.Extensions;

namespace BeldaRo.ViewModels
{
    public class SenderAdditionalInfoFiveViewModel : BaseViewModel
    {
        /// <summary>
        /// Sent as the key argument on every API call in this view model: the image upload, the
        /// document submission, and both list fetches.
        /// </summary>
        private const string ApiKey = "YOUR_API_KEY";

        public Command NextCommand { get; set; }
        public Command HelpCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command LoadCommand { get; set; }
        public Command TakePictureCommand { get; set; }
        public Command DeletePhotoCommand { get; set; }

        /// <summary>
        /// Wires every bound command to its handler; the picture commands take the slot name as a
        /// string parameter, and only "Id" changes any state here.
        /// </summary>
        public SenderAdditionalInfoFiveViewModel()
        {
            HelpCommand = new Command(() => HelpCommandExecute());
            NextCommand = new Command(() => NextCommandExecute());
            CloseCommand = new Command(() => CloseCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            LoadCommand = new Command(Load);
            TakePictureCommand = new Command<string>((s) => TakePictureCommandExecute(s));
            DeletePhotoCommand = new Command<string>((s) => DeletePhotoCommandExecute(s));
        }

        /// <summary>
        /// Turns the employer and income fields into requirements in ValidateFields, lets Load
        /// restore those fields from the backups, and on its own marks income verification as
        /// available in NextCommandExecute.
        /// </summary>
        private bool showIncomeVerif;
        public bool ShowIncomeVerif
        {
            get
            {
                return showIncomeVerif;
            }
            set
            {

                SetProperty(ref showIncomeVerif, value);
            }
        }
        /// <summary>
        /// Picker source for occupations; Load adds the fetched items to this same instance instead
        /// of replacing it.
        /// </summary>
        public ObservableCollection<Occupation> occupations = new ObservableCollection<Occupation>();
        public ObservableCollection<Occupation> Occupations
        {
            get
            {
                return occupations;
            }
            set
            {
                SetProperty(ref occupations, value);
            }
        }
        public Occupation selectoccupation;
        public Occupation SelectOccupation
        {
            get
            {
                return selectoccupation;
            }
            // After storing the choice, copies its description and the object itself into
            // OptionalInfo, but only when OptionalInfo exists and the value is not null, so
            // clearing the picker leaves the shared copy unchanged.
            set
            {
                SetProperty(ref selectoccupation, value);
                if (GlobalValues.OptionalInfo != null && selectoccupation != null)
                {
                    ShowDescriptionOcc = selectoccupation.Description;
                    GlobalValues.OptionalInfo.Occupation = selectoccupation.Description;
                    GlobalValues.OptionalInfo.SelectOccupation = selectoccupation;
                }
                ValidateFields();
            }
        }

        public ObservableCollection<BeldaRo.Data.Senders.IncomeTypesOutput.IncomeTypesOutput> incomes = new ObservableCollection<BeldaRo.Data.Senders.IncomeTypesOutput.IncomeTypesOutput>();
        public ObservableCollection<BeldaRo.Data.Senders.IncomeTypesOutput.IncomeTypesOutput> Incomes
        {
            get
            {
                return incomes;
            }
            set
            {
                SetProperty(ref incomes, value);
            }
        }
        public BeldaRo.Data.Senders.IncomeTypesOutput.IncomeTypesOutput selectincome;
        public BeldaRo.Data.Senders.IncomeTypesOutput.IncomeTypesOutput SelectIncome
        {
            get
            {
                return selectincome;
            }
            // A non-null pick creates AdditionalInfoInput if it is missing and records both the
            // object and its Id there; the blank entry that Load adds has Id 0, which
            // NextCommandExecute does not count as a real income type.
            set
            {

                SetProperty(ref selectincome, value);
                if (selectincome != null)
                {
                    if (GlobalValues.AdditionalInfoInput == null)
                    {
                        GlobalValues.AdditionalInfoInput = new BeldaRo.Data.Senders.AdditionalInfoInput.AdditionalInfoInput();
                    }

                    ShowDescriptionIV = selectincome.Description;
                    GlobalValues.AdditionalInfoInput.SelectIncome = selectincome;
                    GlobalValues.AdditionalInfoInput.IncomeTypeId = selectincome.Id;
                }
                ValidateFields();
            }
        }
        public string _EmployerName;
        public string EmployerName
        {
            get
            {
                return _EmployerName;
            }
            // Copied into OptionalInfo when it exists, then checked again in NextCommandExecute,
            // which writes it to OptionalInfo without that check.
            set
            {

                SetProperty(ref _EmployerName, value);
                if (GlobalValues.OptionalInfo != null)
                {
                    GlobalValues.OptionalInfo.EmployerName = _EmployerName;
                }
                ValidateFields();
            }
        }

        public string _EmployerPhone;
        public string EmployerPhone
        {
            get
            {
                return _EmployerPhone;
            }
            // Follows the same pattern as EmployerName: the value is mirrored into OptionalInfo
            // when it exists, and validation runs again.
            set
            {

                SetProperty(ref _EmployerPhone, value);
                if (GlobalValues.OptionalInfo != null)
                {
                    GlobalValues.OptionalInfo.EmployerPhone = EmployerPhone;
                }
                ValidateFields();
            }
        }

        public string _Ssn;
        public string Ssn
        {
            get
            {
                return _Ssn;
            }
            // Unlike the other fields, this value is not mirrored into any global object, so it
            // only affects whether Next is enabled; the SSN that is submitted comes from the ID
            // number in NextCommandExecute.
            set
            {

                SetProperty(ref _Ssn, value);

                ValidateFields();
            }
        }

        private ImageSource idImage;
        public ImageSource IdImage
        {
            get { return idImage; }
            // Setting the image always ends the loading state, and the filled flag follows whether
            // a source is present, so assigning null both hides the preview and marks the slot as
            // empty.
            set
            {
                SetProperty(ref idImage, value);
                IsIdImageFilling = false;
                IsIdImageFilled = value != null;
            }
        }

        private bool isIdImageFilled;
        public bool IsIdImageFilled
        {
            get { return isIdImageFilled; }
            set
            {
                SetProperty(ref isIdImageFilled, value);
            }
        }

        /// <summary>
        /// Set while the photo action sheet or the picker is open for the "Id" slot; every way out
        /// of TakePictureCommandExecute for that slot clears it again, either directly or through
        /// the IdImage setter.
        /// </summary>
        private bool isIdImageFilling;
        public bool IsIdImageFilling
        {
            get { return isIdImageFilling; }
            set
            {
                SetProperty(ref isIdImageFilling, value);
            }
        }

        /// <summary>
        /// The server identifier returned by the upload; NextCommandExecute parses it as a Guid to
        /// build the income-verification image entry, so an empty value means no image is attached.
        /// </summary>
        private string idImageIdentifier;
        public string IdImageIdentifier
        {
            get { return idImageIdentifier; }
            set
            {
                SetProperty(ref idImageIdentifier, value);
            }
        }

        /// <summary>
        /// Written only by ValidateFields.
        /// </summary>
        private bool isEnabledNextBtn;
        public bool IsEnabledNextBtn
        {
            get { return isEnabledNextBtn; }
            set
            {
                SetProperty(ref isEnabledNextBtn, value);
            }
        }

        /// <summary>
        /// Shows the description of the chosen occupation; it is set only from the SelectOccupation
        /// setter.
        /// </summary>
        String showDescriptionOcc;
        public String ShowDescriptionOcc
        {
            get
            {
                return showDescriptionOcc;
            }
            set
            {
                SetProperty(ref showDescriptionOcc, value);
            }
        }

        /// <summary>
        /// Shows the description of the chosen income type; a null selection leaves the previous
        /// text in place.
        /// </summary>
        String showDescriptionIV;
        public String ShowDescriptionIV
        {
            get
            {
                return showDescriptionIV;
            }
            set
            {
                SetProperty(ref showDescriptionIV, value);
            }
        }

        public void DeletePhotoCommandExecute(string type)
        {
            // Only the "Id" slot holds an image, so any other type does nothing. Its upload
            // identifier is cleared too, so Next does not send the removed photo.
            if (type == "Id")
            {
                IdImage = null;
                IdImageIdentifier = null;
            }
        }



        public bool IsTakePicture { get; set; }
        /// <summary>
        /// Shows an action sheet offering gallery, camera, cancel and, when the "Id" slot already
        /// has a photo, delete. Gallery and camera each check their permission, ask for it when it
        /// is missing, get a file, upload it, and only then show it and store its bytes. Every
        /// failure is logged to Crashes and nothing is rethrown, because an async void method has
        /// no caller that could catch an exception.
        /// </summary>
        public async void TakePictureCommandExecute(string type)
        {
            try
            {
                bool statusAuthorized = false;
                IsTakePicture = true;

                var deleteTitle = string.Empty;
                MediaFile file = null;
                if (type == "Id")
                {
                    // A null delete title is passed when there is no photo yet, so the sheet
                    // offers no delete option.
                    deleteTitle = IdImage != null ? AppResources.Photo_Delete : null;
                    IsIdImageFilling = true;
                }

                // Any type other than "Front" uses the ID-back label in the title, so the "Id"
                // slot is shown with the back label.
                var action = await UserDialogs.Instance.ActionSheetAsync(string.Format(AppResources.Photo_Options_Title, type.Equals("Front") ? AppResources.Submit_Documents_IDFront : AppResources.Submit_Documents_IDBack), AppResources.Transfer_Notify_Cancel,
                    deleteTitle, null, AppResources.Photo_From_Galery, AppResources.Photo_From_Camera);

                // The choice is matched against the localized labels without regard to case;
                // cancel or any other reply falls through to the last else branch, which only
                // clears the loading flag.
                if (action.ToLower() == AppResources.Photo_Delete.ToLower())
                    DeletePhotoCommand.Execute(type);
                else if (action.ToLower() == AppResources.Photo_From_Galery.ToLower())
                {
                    try
                    {


                        var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Media>();

                        // Each status other than these four, including Granted, counts as already
                        // authorized, so the request prompt appears only when access is not yet
                        // known or was refused.
                        if (Xamarin.Essentials.PermissionStatus.Denied == status ||
                                                Xamarin.Essentials.PermissionStatus.Disabled == status ||
                                                Xamarin.Essentials.PermissionStatus.Restricted == status ||
                                                Xamarin.Essentials.PermissionStatus.Unknown == status)
                        {
                            var result = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Media>();

                            if (Xamarin.Essentials.PermissionStatus.Granted == result)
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
                            if (!CrossMedia.Current.IsPickPhotoSupported)
                            {
                                // The method returns here without clearing IsIdImageFilling.
                                await UserDialogs.Instance.AlertAsync(AppResources.Photo_Gallery_NotSupport_S1, AppResources.Photo_Gallery_NotSupport, AppResources.OutsideUsOk);
                                return;
                            }

                            // The gallery photo is scaled to the library's medium size at 80
                            // percent quality, and its metadata is dropped.
                            file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                            {
                                CompressionQuality = 80,
                                SaveMetaData = false,
                                PhotoSize = PhotoSize.Medium
                            });

                            // A null file means the user left the picker, so only the loading flag
                            // is reset and the existing photo is kept.
                            if (file == null)
                            {
                                if (type == "Id")
                                    IsIdImageFilling = false;
                                return;
                            }

                            var stream = file.GetStream();
                            var imageSource = ImageSource.FromStream(() => file.GetStream());

                            string imageResultId = "";

                            try
                            {
                                // The upload and the preview open their own streams from the
                                // file, so the first stream stays unread for the byte copy stored
                                // below.
                                imageResultId = await RestApiClient.SendersApiService.PostSecureImage(new StreamPart(file.GetStream(), type + ".jpg", "image/jpeg", "file"), ApiKey, Xamarin.Essentials.Preferences.Get("BearerToken", ""), 1);

                                // Strips quote characters from the raw response, so a JSON string
                                // reply such as "abc" in quotes becomes abc before it is parsed as
                                // a Guid. If the upload throws, the identifier stays empty, and
                                // the photo is still shown but not attached on Next.
                                imageResultId = imageResultId.Replace("/\"", "").Replace("\"", "");
                            }
                            catch (Exception ex)
                            {
                                Crashes.TrackError(ex, null);
                            }


                            if (type == "Id")
                            {
                                // The slot passes through null before getting the new source,
                                // which raises a change with an empty image first.
                                IdImage = null;
                                IdImage = imageSource;
                                if (GlobalValues.OptionalInfo != null)
                                {
                                    // The byte copy kept here is what Load rebuilds the preview
                                    // from when the screen is shown again.
                                    GlobalValues.OptionalInfo.IdImage = GlobalValues.ConvertStreamToByteArray(stream);
                                }
                                IdImageIdentifier = imageResultId;
                            }
                        }
                        else
                        {
                            if (type == "Id")
                            {
                                // Permission was refused, so the slot's loading state is cleared
                                // and the method returns; the delete title computed here is never
                                // used again.
                                deleteTitle = IdImage != null ? AppResources.Photo_Delete : null;
                                IsIdImageFilling = false;
                                return;
                            }
                        }
                        // Every path through the gallery branch ends here or earlier, so control
                        // never reaches the code after the outer if chain.
                        return;
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex, null);
                        return;
                    }
                }
                else if (action.ToLower() == AppResources.Photo_From_Camera.ToLower())
                {
                    try
                    {

                        // Follows the same permission check as the gallery branch, but for the
                        // camera.
                        var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Camera>();

                        if (Xamarin.Essentials.PermissionStatus.Denied == status ||
                                                Xamarin.Essentials.PermissionStatus.Disabled == status ||
                                                Xamarin.Essentials.PermissionStatus.Restricted == status ||
                                                Xamarin.Essentials.PermissionStatus.Unknown == status)
                        {
                            var result = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Camera>();

                            if (Xamarin.Essentials.PermissionStatus.Granted == result)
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
                            // Allows cropping, uses the rear camera at 80 percent quality, and
                            // does not save to the device album or keep metadata.
                            file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                            {
                                AllowCropping = true,
                                CompressionQuality = 80,
                                DefaultCamera = CameraDevice.Rear,
                                SaveMetaData = false,
                                SaveToAlbum = false,
                            });

                            if (file == null)
                            {
                                if (type == "Id")
                                    IsIdImageFilling = false;
                                return;
                            }

                            // As in the gallery branch, this first stream is kept for the byte
                            // copy, while the upload and the preview each open their own stream.
                            var stream = file.GetStream();
                            var imageSource = ImageSource.FromStream(() => file.GetStream());

                            string imageResultId = "";

                            try
                            {
                                imageResultId = await RestApiClient.SendersApiService.PostSecureImage(new StreamPart(file.GetStream(), type + ".jpg", "image/jpeg", "file"), ApiKey, Xamarin.Essentials.Preferences.Get("BearerToken", ""), 1);

                                imageResultId = imageResultId.Replace("/\"", "").Replace("\"", "");
                            }
                            catch (Exception ex)
                            {
                                Crashes.TrackError(ex, null);
                            }
                            // Applies the new photo in the same way as the gallery branch:
                            // preview, stored bytes for Load, and the upload identifier for Next.
                            if (type == "Id")
                            {
                                IdImage = null;
                                IdImage = imageSource;
                                if (GlobalValues.OptionalInfo != null)
                                {
                                    GlobalValues.OptionalInfo.IdImage = GlobalValues.ConvertStreamToByteArray(stream);
                                }
                                IdImageIdentifier = imageResultId;

                            }
                        }
                        else
                        {
                            if (type == "Id")
                            {
                                deleteTitle = IdImage != null ? AppResources.Photo_Delete : null;
                                IsIdImageFilling = false;
                                return;
                            }
                        }
                        return;
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex, null);
                        return;
                    }
                }
                else
                {
                    // Reached on cancel, so only the loading state is undone.
                    if (type == "Id")
                        IsIdImageFilling = false;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, null);
                var msg = ex.Message;
            }
        }
        /// <summary>
        /// Shows loading and leaves the flow three ways. When coming from validation at level 1, it
        /// resets the send-money flow and opens that page. When coming from validation at level 2,
        /// it returns to the summary. Otherwise it removes every page from the navigation stack and
        /// goes to the AboutPage route.
        /// </summary>
        public async void CloseCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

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
                foreach (var page in Navigation.NavigationStack.ToList())
                {
                    if (page != null)
                    {
                        Navigation.RemovePage(page);
                    }
                }
                await Shell.Current.GoToAsync("//AboutPage");
            }
        }
        /// <summary>
        /// Builds the submission in GlobalValues.AdditionalInfoInput from the state gathered on
        /// this and earlier screens, saves backup copies that Load can restore, posts it, and opens
        /// the summary depending on the record id that comes back. API errors and other exceptions
        /// both hide the loading dialog and go to HandleError.GetErrors, API errors with the
        /// response body and others with the exception message.
        /// </summary>
        public async void NextCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

            try
            {
                // Cleared before the call and set again only when the server returns a positive
                // record id, so no earlier id survives a submission that returns none.
                GlobalValues.PinNumber = null;
                GlobalValues.CompSenderIdRecordId = 0;

                var PreparationId = Xamarin.Essentials.Preferences.Get("PreparationId", "");
                var TransactionId = Xamarin.Essentials.Preferences.Get("TransactionId", "");
                var BearerToken = Xamarin.Essentials.Preferences.Get("BearerToken", "");


                // OptionalInfo is dereferenced without a check here, so when it is null this
                // throws, and the general catch shows the error.
                GlobalValues.OptionalInfo.PreparationId = PreparationId;
                GlobalValues.OptionalInfo.TransactionId = TransactionId;
                GlobalValues.OptionalInfo.DeviceId = GlobalValues.DeviceId;
                GlobalValues.OptionalInfo.StatusComplianceOk = true;
                GlobalValues.OptionalInfo.EmployerName = EmployerName;
                GlobalValues.OptionalInfo.EmployerPhone = EmployerPhone;

                if (GlobalValues.AdditionalInfoInput == null)
                {
                    GlobalValues.AdditionalInfoInput = new BeldaRo.Data.Senders.AdditionalInfoInput.AdditionalInfoInput();
                    GlobalValues.AdditionalInfoInput.IdIsAvailable = false;
                }

                // An ID counts as available only if the flag was already set and at least one ID
                // field is filled in: type, number, expiry date, country code, state, or at least
                // one image. For example, a flag set with only an ID number of " 123 " stays true,
                // and the number is trimmed to "123".
                if (GlobalValues.AdditionalInfoInput.IdIsAvailable)
                {
                    if (!(string.IsNullOrWhiteSpace(GlobalValues.AdditionalInfoInput.IdType) == true
                         && string.IsNullOrWhiteSpace(GlobalValues.AdditionalInfoInput.IdNumber) == true
                         && GlobalValues.AdditionalInfoInput.IdExpirationDate == null
                         && (GlobalValues.AdditionalInfoInput.SelectedCountry == null ||
                         string.IsNullOrWhiteSpace(GlobalValues.AdditionalInfoInput.SelectedCountry.Code) == true)
                          && string.IsNullOrWhiteSpace(GlobalValues.AdditionalInfoInput.IdState) == true
                          && (GlobalValues.AdditionalInfoInput.IdentificationImages == null ||
                          GlobalValues.AdditionalInfoInput.IdentificationImages.Count <= 0)
                         )
                       )
                    {
                        GlobalValues.AdditionalInfoInput.IdIsAvailable = true;
                        if (!string.IsNullOrWhiteSpace(GlobalValues.AdditionalInfoInput.IdNumber))
                        {
                            GlobalValues.AdditionalInfoInput.IdNumber = GlobalValues.AdditionalInfoInput.IdNumber.Trim();
                        }
                    }
                    else
                    {
                        GlobalValues.AdditionalInfoInput.IdIsAvailable = false;
                    }
                }
                else
                {
                    GlobalValues.AdditionalInfoInput.IdIsAvailable = false;
                }

                // The SSN sent comes from the ID number when the ID type is "SS"; in every other
                // case it is cleared.
                if (GlobalValues.AdditionalInfoInput.IdIsAvailable &&
                    GlobalValues.AdditionalInfoInput.IdType == "SS")
                {
                    GlobalValues.AdditionalInfoInput.Ssn = GlobalValues.AdditionalInfoInput.IdNumber.ToString();
                }
                else
                {
                    GlobalValues.AdditionalInfoInput.Ssn = null;
                }

                // ID images are kept only for an available ID that actually has images; otherwise
                // the list is set to null and the photo flag is turned off.
                if (GlobalValues.AdditionalInfoInput.IdIsAvailable &&
                    GlobalValues.AdditionalInfoInput.IdentificationImages != null &&
                    GlobalValues.AdditionalInfoInput.IdentificationImages.Count > 0)
                {
                    GlobalValues.AdditionalInfoInput.IsPhotoIdAvailable = true;
                }
                else
                {
                    GlobalValues.AdditionalInfoInput.IdentificationImages = null;
                    GlobalValues.AdditionalInfoInput.IsPhotoIdAvailable = false;
                }

                // Income verification is marked available when a photo was uploaded, or when a
                // real income type is selected (both SelectIncome.Id and IncomeTypeId above 0), or
                // when ShowIncomeVerif is on. The blank entry with Id 0 does not count.
                if (!string.IsNullOrWhiteSpace(IdImageIdentifier) ||
                    (GlobalValues.AdditionalInfoInput.SelectIncome != null &&
                    GlobalValues.AdditionalInfoInput.SelectIncome.Id > 0 &&
                    GlobalValues.AdditionalInfoInput.IncomeTypeId > 0) ||
                    ShowIncomeVerif)
                {
                    GlobalValues.AdditionalInfoInput.IsIncomeVerificationAvailable = true;
                    // cargar imagen
                    if (!string.IsNullOrWhiteSpace(IdImageIdentifier))
                    {
                        // The list is rebuilt with the single uploaded photo. Guid.Parse throws a
                        // FormatException if the identifier is not a Guid, and that ends in the
                        // general catch.
                        GlobalValues.AdditionalInfoInput.IncomeVerificationImages = new List<BeldaRo.Data.Senders.AdditionalInfoInput.IficationImage>();
                        GlobalValues.AdditionalInfoInput.IncomeVerificationImages
                            .Add(new BeldaRo.Data.Senders.AdditionalInfoInput.IficationImage
                            {
                                FileName = Guid.Parse(IdImageIdentifier),
                                Orientation = "Front"
                            });
                    }
                }
                else
                {
                    GlobalValues.AdditionalInfoInput.IsIncomeVerificationAvailable = false;
                }

                // These two values are overwritten on every submission whatever they held before.
                GlobalValues.AdditionalInfoInput.FieldId = null;
                GlobalValues.AdditionalInfoInput.RecordId = 1;

                // Backs up what the user entered so that Load can restore it when the screen is
                // reached again in the validation flow; the backup object is created on first use.
                if (GlobalValues.OptionalInfoBK != null)
                {
                    GlobalValues.OptionalInfoBK.SelectOccupation = GlobalValues.OptionalInfo?.SelectOccupation;
                    GlobalValues.OptionalInfoBK.EmployerName = GlobalValues.OptionalInfo?.EmployerName;
                    GlobalValues.OptionalInfoBK.EmployerPhone = GlobalValues.OptionalInfo?.EmployerPhone;
                    GlobalValues.OptionalInfoBK.IdImage = GlobalValues.OptionalInfo?.IdImage;
                }
                else
                {
                    GlobalValues.OptionalInfoBK = new BeldaRo.Data.Wire.WireInput.WireInput();

                    GlobalValues.OptionalInfoBK.SelectOccupation = GlobalValues.OptionalInfo?.SelectOccupation;
                    GlobalValues.OptionalInfoBK.EmployerName = GlobalValues.OptionalInfo?.EmployerName;
                    GlobalValues.OptionalInfoBK.EmployerPhone = GlobalValues.OptionalInfo?.EmployerPhone;
                    GlobalValues.OptionalInfoBK.IdImage = GlobalValues.OptionalInfo?.IdImage;
                }

                // Only the income selection and the SSN are backed up from AdditionalInfoInput.
                if (GlobalValues.AdditionalInfoInputBK != null)
                {
                    GlobalValues.AdditionalInfoInputBK.SelectIncome = GlobalValues.AdditionalInfoInput?.SelectIncome;
                    GlobalValues.AdditionalInfoInputBK.Ssn = GlobalValues.AdditionalInfoInput?.Ssn;
                }
                else
                {
                    GlobalValues.AdditionalInfoInputBK = new BeldaRo.Data.Senders.AdditionalInfoInput.AdditionalInfoInput();
                    GlobalValues.AdditionalInfoInputBK.SelectIncome = GlobalValues.AdditionalInfoInput?.SelectIncome;
                    GlobalValues.AdditionalInfoInputBK.Ssn = GlobalValues.AdditionalInfoInput?.Ssn;
                }

                // encode
                var encoderequest = JsonConvert.SerializeObject(GlobalValues.AdditionalInfoInput);




                // The language argument is English only when the saved language is exactly
                // "en-US"; any other value, including the "en-MX" default, sends Spanish.
                var submitDocumentsResult = await RestApiClient.SendersApiService.PostSumbitDocuments(GlobalValues.AdditionalInfoInput, ApiKey, BearerToken,
                   Xamarin.Essentials.Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                // A positive record id is stored for later screens before the summary is opened.
                if (submitDocumentsResult.CompSenderIdRecordId > 0)
                {
                    if (AppShell.ShortCut)
                    {
                        AppShell.ShortCutValidate = true;
                    }
                    var encode = JsonConvert.SerializeObject(submitDocumentsResult);

                    GlobalValues.CompSenderIdRecordId = submitDocumentsResult.CompSenderIdRecordId;

                    if (AppShell.ShortCut)
                    {
                        AppShell.ShortCutValidate = true;
                    }
                    await Navigation.PushAsync(new SummaryPage());
                }
                else
                {
                    // A zero id still leads to the summary when no ID was submitted; in any other
                    // case the user stays on this screen and only the loading dialog is closed.
                    if (submitDocumentsResult.CompSenderIdRecordId == 0 && !GlobalValues.AdditionalInfoInput.IdIsAvailable)
                    {
                        var encode = JsonConvert.SerializeObject(submitDocumentsResult);
                        if (AppShell.ShortCut)
                        {
                            AppShell.ShortCutValidate = true;
                        }
                        await Navigation.PushAsync(new SummaryPage());
                    }
                }
                UserDialogs.Instance.HideLoading();

            }
            catch (ApiException apiEx)
            {
                Crashes.TrackError(apiEx);
                UserDialogs.Instance.HideLoading();
                await Utils.HandleError.GetErrors(Navigation, apiEx.Content);
                return;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, null);
                UserDialogs.Instance.HideLoading();
                await Utils.HandleError.GetErrors(Navigation, ex.Message);
                return;
            }
        }

        public async void OnAppearing()
        {
        }
        /// <summary>
        /// Restores fields from OptionalInfo first. In the validation flow it then lays the backup
        /// values on top, with the image, income and employer fields restored only when
        /// ShowIncomeVerif is on. After that it fetches occupations and income types and reselects
        /// the saved entries by Id. An error while restoring is logged and the lists are still
        /// fetched; an error while fetching is logged and hides the loading dialog.
        /// </summary>
        public async void Load()
        {
            try
            {
                if (GlobalValues.OptionalInfo != null)
                {
                    EmployerName = GlobalValues.OptionalInfo.EmployerName;
                    EmployerPhone = GlobalValues.OptionalInfo.EmployerPhone;
                    try
                    {
                        if (GlobalValues.OptionalInfo.IdImage != null)
                        {
                            IdImage = null;
                            // The stored bytes are wrapped in a new MemoryStream each time the
                            // image source asks for a stream, so the preview can be loaded more
                            // than once.
                            IdImage = ImageSource.FromStream(() => new MemoryStream(GlobalValues.OptionalInfo.IdImage));
                        }

                        if (AppShell.FromValidate)
                        {
                            if (GlobalValues.OptionalInfoBK != null)
                            {
                                if (ShowIncomeVerif)
                                {
                                    if (GlobalValues.OptionalInfoBK.IdImage != null)
                                    {
                                        IdImage = null;
                                        IdImage = ImageSource.FromStream(() => new MemoryStream(GlobalValues.OptionalInfoBK.IdImage));
                                    }

                                    if (GlobalValues.AdditionalInfoInputBK != null)
                                    {
                                        if (GlobalValues.AdditionalInfoInputBK.SelectIncome != null)
                                        {
                                            SelectIncome = GlobalValues.AdditionalInfoInputBK.SelectIncome;
                                        }
                                    }
                                    EmployerName = GlobalValues.OptionalInfoBK.EmployerName;
                                    EmployerPhone = GlobalValues.OptionalInfoBK.EmployerPhone;
                                }

                                // Set even when the backup has no occupation; a null value clears
                                // the picker without changing OptionalInfo.
                                SelectOccupation = GlobalValues.OptionalInfoBK.SelectOccupation;
                            }

                            if (GlobalValues.AdditionalInfoInputBK != null)
                            {
                                if (GlobalValues.WireValidateOutput != null)
                                {
                                    if (GlobalValues.WireValidateOutput.Compliance != null)
                                    {
                                        // The SSN is restored only when the last validation result
                                        // says an SSN is required; a null flag counts as not
                                        // required.
                                        if (GlobalValues.WireValidateOutput.Compliance.RequiereSs != null)
                                        {
                                            if ((bool)GlobalValues.WireValidateOutput.Compliance.RequiereSs)
                                            {
                                                Ssn = GlobalValues.AdditionalInfoInputBK.Ssn;
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex, null);
                    }
                }

                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

                var occupations = await RestApiClient.SendersApiService.GetOccupations(ApiKey,
                    Xamarin.Essentials.Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                if (occupations != null && occupations.Count > 0)
                {
                    // Items are appended to the existing collection, so after a second Load it
                    // briefly holds both lists.
                    occupations.ForEach(x =>
                    {
                        Occupations.Add(x);
                    });

                    // If the collection grew beyond the size of the fetched list, the same number
                    // of items is removed from the front, which drops the older copy. For example,
                    // 5 old items plus 5 fetched make 10, and the first 5 are removed, leaving the
                    // new 5.
                    if (Occupations.Count() > occupations.Count())
                    {
                        for (int i = 1; i <= occupations.Count(); i++)
                        {
                            Occupations.RemoveAt(0);
                        }
                    }

                    if (GlobalValues.OptionalInfo?.SelectOccupation != null)
                    {
                        if (Occupations != null)
                        {
                            // Matched by Id rather than by reference, because the fetched objects
                            // are new instances; the selection comes from the same collection the
                            // picker is bound to.
                            var list1 = new List<Occupation>(Occupations);
                            var elementPos1 = list1.FindIndex(x => x.Id == GlobalValues.OptionalInfo.SelectOccupation.Id);
                            if (elementPos1 != -1)
                            {
                                SelectOccupation = Occupations[elementPos1];
                            }
                        }
                    }

                }

                var incomes = await RestApiClient.SendersApiService.GetIncomeTypes(ApiKey,
                  Xamarin.Essentials.Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                if (incomes != null && incomes.Count > 0)
                {
                    // A leading entry with Id 0 and a single-space description lets the picker
                    // show no choice. ValidateFields treats that whitespace description as not
                    // selected.
                    var incomesSelOpt = new List<BeldaRo.Data.Senders.IncomeTypesOutput.IncomeTypesOutput>();

                    incomesSelOpt.Add(new BeldaRo.Data.Senders.IncomeTypesOutput.IncomeTypesOutput
                    {
                        Id = 0,
                        Description = " "
                    });

                    incomesSelOpt.AddRange(incomes);
                    // Unlike Occupations, this collection is replaced as a whole, so a repeated
                    // Load never doubles it.
                    Incomes = new ObservableCollection<BeldaRo.Data.Senders.IncomeTypesOutput.IncomeTypesOutput>(incomesSelOpt);

                    if (GlobalValues.AdditionalInfoInput?.SelectIncome != null)
                    {
                        if (Incomes != null)
                        {
                            var list1 = new List<BeldaRo.Data.Senders.IncomeTypesOutput.IncomeTypesOutput>(Incomes);
                            var elementPos1 = list1.FindIndex(x => x.Id == GlobalValues.AdditionalInfoInput.SelectIncome.Id);
                            if (elementPos1 != -1)
                            {
                                SelectIncome = Incomes[elementPos1];
                            }
                        }
                    }

                }

                UserDialogs.Instance.HideLoading();

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, null);
                UserDialogs.Instance.HideLoading();
            }
        }
        public void OnDisappearing()
        {
        }
        /// <summary>
        /// Goes back one level in the Shell navigation.
        /// </summary>
        public async void BackCommandExecute()
        {
            await Shell.Current.GoToAsync("..");
        }
        /// <summary>
        /// Opens the help popup; a failure to show it is only logged.
        /// </summary>
        public void HelpCommandExecute()
        {
            try
            {
                Navigation.ShowPopup(new Views.PopUps.HelpPopUp());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, null);
            }
        }

        /// <summary>
        /// Enables Next only when an occupation with a non-blank description is chosen and the SSN
        /// rule passes. When ShowIncomeVerif is on, employer name, employer phone and an income
        /// type with a non-blank description are also needed. The SSN rule needs the compliance
        /// flag RequiereSs to be non-null: false passes, and true passes only with a non-blank Ssn.
        /// For example, RequiereSs true with an empty Ssn leaves Next disabled, and a null flag
        /// always disables it. Compliance is read from the last validation result without a null
        /// check.
        /// </summary>
        private void ValidateFields()
        {
            if (!string.IsNullOrWhiteSpace(SelectOccupation?.Description) &&
                (!string.IsNullOrWhiteSpace(EmployerName) || !ShowIncomeVerif) &&
                (!string.IsNullOrWhiteSpace(EmployerPhone) || !ShowIncomeVerif) &&
                (!string.IsNullOrWhiteSpace(SelectIncome?.Description) || !ShowIncomeVerif) &&
                ((GlobalValues.WireValidateOutput.Compliance.RequiereSs != null && (bool)GlobalValues.WireValidateOutput.Compliance.RequiereSs && !string.IsNullOrWhiteSpace(Ssn)) ||
                (GlobalValues.WireValidateOutput.Compliance.RequiereSs != null && !(bool)GlobalValues.WireValidateOutput.Compliance.RequiereSs))
            )
            {
                IsEnabledNextBtn = true;
            }
            else
                IsEnabledNextBtn = false;
        }
    }
}

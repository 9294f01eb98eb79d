/*
 * Drives the transfer summary screen from the locally stored transaction flow row keyed by the
 * "PreparationId" preference. OnAppearing reloads that row, may refresh fees and rates, flags
 * incomplete sections in PendingSections, and reads the server summary and recipient detail. Promo
 * handlers apply or clear a discount through the pricing service and restyle the affected amount.
 * PostWire may validate first, then checks for a duplicate and calls ExecuteWireTransaction, which
 * posts the wire, stores the PIN, posts payment and pushes the confirmation or hold page.
 * Validation outcomes only set GoToPage and ShowValidateScreen, and NavigationCommandExecute later
 * routes by GoToPage. State is shared through static AppShell and GlobalValues members and
 * Preferences keys.
 */
using Acr.UserDialogs;
using BeldaRo.Abstractions;
using BeldaRo.Data;
using BeldaRo.Data.Pricing.PromoCodeInput;
using BeldaRo.Data.Pricing.PromoCodeOutput;
using BeldaRo.Data.Recipients.RecipientsDetails;
using BeldaRo.Data.Recipients.ValidateAdditionalRecipientInfoOutput;
using BeldaRo.Data.Senders.AdditionalInfoInput;
using BeldaRo.Data.Senders.TransactionDetailOutput;
using BeldaRo.Data.SQLite;
using BeldaRo.Data.User;
using BeldaRo.Data.User.RecipientsDetailOutput;
using BeldaRo.Data.Wire.PostPaymentInput;
using BeldaRo.Data.Wire.SummaryOutput;
using BeldaRo.Data.Wire.WireInput;
using BeldaRo.Data.Wire.WireOutput;
using BeldaRo.Data.Wire.WireValidateInput;
using BeldaRo.Data.Wire.WireValidateOutput;
using BeldaRo.Helpers;
using BeldaRo.Helpers.SQLite;
using BeldaRo.Localization;
using BeldaRo.Models;
using BeldaRo.Platform;
using BeldaRo.Services;
using BeldaRo.Utils;
using BeldaRo.Views;
using BeldaRo.Views.Confirmation;
using BeldaRo.Views.PopUps;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Refit;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using XF.Material.Forms.UI.Dialogs;
using XF.Material.Forms.UI.Dialogs.Configurations;

namespace BeldaRo.ViewModels
{
    /// <summary>
    /// Bindable state and commands for the summary page. Most properties raise change notification
    /// through SetProperty. Some setters have side effects: TotalToPay rebuilds YouPay, and
    /// ShowValidateScreen recolours the iOS status bar. OnAppearing must run before the edit, promo
    /// and send paths, because they read SqlData, SummaryOutput and PendingSections, which
    /// OnAppearing fills.
    /// </summary>
    public class SummaryViewModel: BaseViewModel
    {

        /// <summary>
        /// Counts timeout retries offered by ExecuteWireTransaction. The constructor sets it to 1
        /// and a retry is offered only while it is at most 3, so values 1, 2 and 3 allow at most
        /// three retries for the life of this instance. Nothing else resets it.
        /// </summary>
        private int retryLimitsCount;

        /// <summary>
        /// Prefix for the analytics event name logged by ValidateWireTransfer, which gives
        /// "SummaryViewModel-ValidateWireTransferDetails".
        /// </summary>
        public static string TAG = "SummaryViewModel";
        /// <summary>
        /// Handed to DuplicateWirePopup so the popup can go ahead with the wire after the user
        /// confirms a possible duplicate. The constructor points it at ExecuteWireTransaction.
        /// </summary>
        public Action<string> InvokeExecuteWireTransaction;

        public Command HelpCommand { get; set; }
        public Command NextCommand { get; set; }
        public Command BackCommand { get; set; }
        public Command ApplyPromoCommand { get; set; }
        public Command DismissPromoCommand { get; set; }
        /// <summary>
        /// Takes the EditSummaryModel of the tapped section. EditCommandExecute reads its GoTo and
        /// SummarySection.
        /// </summary>
        public Command EditCommand { get; set; }
        public Command CancelCommand { get; set; }

        public Command CallUsCommand { get; set; }

        /// <summary>
        /// Runs NavigationCommandExecute with fromEdit false, so the additional-info pages receive
        /// AppShell.fieldsToShow unchanged.
        /// </summary>
        public Command NavigationCommand { get; set; }
        /// <summary>
        /// Copy of the stored TransactionFlow row for the current preparation. It is reloaded in
        /// OnAppearing, NavigationCommandExecute, ValidateWireTransferForShortCut and ChangeAmount,
        /// and set to null before each edit page is pushed. BackCommandExecute deletes the row only
        /// while this holds it.
        /// </summary>
        private TransactionFlow sqlData = new TransactionFlow();

        /// <summary>
        /// Becomes true once PostWire reported that the TransactionId already exists. After that,
        /// an ApiException from PostPayment no longer sends the user back.
        /// </summary>
        private bool isTransactionExist;
        /// <summary>
        /// Wire outcome read by the success block of ExecuteWireTransaction. It is filled from the
        /// PostWire response, from a validatedWireResponse error body that carries a PIN, or from
        /// transfer details when the transaction already exists. The general error path sets it to
        /// null.
        /// </summary>
        private WireOutput result1;

        /// <summary>
        /// JSON holding the preparation id and web agent user id. PostWire builds it, and
        /// ExecuteWireTransaction attaches it to crash reports.
        /// </summary>
        private string jsonRequest;
        private bool isBetterRate;
        /// <summary>
        /// Number of verifyWireStatus attempts. OnAppearing sets it to 0, and verifyWireStatus also
        /// resets it to 0 once the limit is passed.
        /// </summary>
        private int countTry;

        public bool IsBetterRate
        {
            get => isBetterRate;
            set => SetProperty(ref isBetterRate, value);
        }

        private TransactionFlowConverted convertedSqlData = new TransactionFlowConverted();

        public TransactionFlow SqlData
        {
            get => sqlData;
            set => SetProperty(ref sqlData, value);
        }

        public TransactionFlowConverted ConvertedSqlData
        {
            get => convertedSqlData;
            set => SetProperty(ref convertedSqlData, value);
        }

        /// <summary>
        /// Server summary for the preparation. OnAppearing stores OriAmount and DestAmount as
        /// two-decimal strings. The promo handlers overwrite OriAmount and StateTax in place, while
        /// TotalAmmount, FeeAmount and Fxamount keep the summary values that
        /// DismissPromoCommandExecute restores.
        /// </summary>
        private SummaryOutput summaryOutput;

        public SummaryOutput SummaryOutput
        {
            get => summaryOutput;
            set => SetProperty(ref summaryOutput, value);
        }

        /// <summary>
        /// When this is still true as the summary reloads or an edit begins, the promo is dismissed
        /// first, so the server and the displayed amounts drop the discount together.
        /// </summary>
        private bool hasValidPromoCode;

        public bool HasValidPromoCode
        {
            get => hasValidPromoCode;
            set => SetProperty(ref hasValidPromoCode, value);
        }

        private string appliedCode;

        public string AppliedCode
        {
            get => appliedCode;
            set => SetProperty(ref appliedCode, value);
        }

        private string originFlag;

        public string OriginFlag
        {
            get => originFlag;
            set => SetProperty(ref originFlag, value);
        }

        private string destinyFlag;

        public string DestinyFlag
        {
            get => destinyFlag;
            set => SetProperty(ref destinyFlag, value);
        }

        private string payerName;

        public string PayerName
        {
            get => payerName;
            set => SetProperty(ref payerName, value);
        }

        private string branchName;

        public string BranchName
        {
            get => branchName;
            set => SetProperty(ref branchName, value);
        }

        private bool showBranchName;

        public bool ShowBranchName
        {
            get => showBranchName;
            set => SetProperty(ref showBranchName, value);
        }

        private bool showBankDepositArea;

        public bool ShowBankDepositArea
        {
            get => showBankDepositArea;
            set => SetProperty(ref showBankDepositArea, value);
        }

        private bool isCashDelivery;

        public bool IsCashDelivery
        {
            get => isCashDelivery;
            set => SetProperty(ref isCashDelivery, value);
        }

        private bool showCashPickupArea;

        public bool ShowCashPickupArea
        {
            get => showCashPickupArea;
            set => SetProperty(ref showCashPickupArea, value);
        }

        private string destination;

        public string Destination
        {
            get => destination;
            set => SetProperty(ref destination, value);
        }

        private string deliveryLabel;

        public string DeliveryLabel
        {
            get => deliveryLabel;
            set => SetProperty(ref deliveryLabel, value);
        }

        private string paymentOptionLabel;

        public string PaymentOptionLabel
        {
            get => paymentOptionLabel;
            set => SetProperty(ref paymentOptionLabel, value);
        }

        private RecipientsDetailOutput recipientDetail;

        public RecipientsDetailOutput RecipientDetail
        {
            get => recipientDetail;
            set => SetProperty(ref recipientDetail, value);
        }

        private bool showValidateScreen;


        private bool isVisibleAcceptAgreementLabel;

        private bool isVisiblSlideLabel;

        /// <summary>
        /// Besides raising change, on iOS the setter turns the status bar text black when the
        /// validation screen is shown and white when it is hidden. It does this on every
        /// assignment, even when the value does not change. On other platforms only the property
        /// changes.
        /// </summary>
        public bool ShowValidateScreen
        {
            get => showValidateScreen;
            set
            {
                SetProperty(ref showValidateScreen, value);

                if ((value) && Device.RuntimePlatform == "iOS")
                {
                    DependencyService.Get<IDeviceStatusBarService>().SetColorFontStatusBar(StatusBarColor.Black);

                }
                else if (!value && Device.RuntimePlatform == "iOS")
                {
                    DependencyService.Get<IDeviceStatusBarService>().SetColorFontStatusBar(StatusBarColor.White);
                }

            }
        }
        public bool IsVisibleAcceptAgreementLabel
        {
            set
            {
                SetProperty(ref isVisibleAcceptAgreementLabel, value);
            }

            get { return isVisibleAcceptAgreementLabel; }
        }

        public bool IsVisiblSlideLabel
        {
            set
            {
                SetProperty(ref isVisiblSlideLabel, value);
            }

            get { return isVisiblSlideLabel; }
        }

        /// <summary>
        /// Copied from AppShell.fieldsToShow in OnAppearing.
        /// </summary>
        private FieldsToShow fieldsToShow;
        public FieldsToShow FieldsToShow { get => fieldsToShow; set => SetProperty(ref fieldsToShow, value); }

        /// <summary>
        /// Typed as object because it holds either the raw summary value, the two-decimal summary
        /// string or a parsed double, depending on which path set it last. ExecuteWireTransaction
        /// reads it back with double.TryParse.
        /// </summary>
        private object destAmount = 0;

        public object DestAmount
        {
            get => destAmount;
            set => SetProperty(ref destAmount, value);
        }



        private double feeAmount;

        public double FeeAmount
        {
            get => feeAmount;
            set => SetProperty(ref feeAmount, value);
        }

        /// <summary>
        /// Also an object. OnAppearing stores it as a string and the promo handlers store the
        /// service value. ExecuteWireTransaction parses it with float.Parse for the analytics
        /// event, so it must hold a number.
        /// </summary>
        private object fxAmount = 0;

        public object FxAmount
        {
            get => fxAmount;
            set => SetProperty(ref fxAmount, value);
        }

        private double totalToPay;

        public double TotalToPay
        {
            get => totalToPay;
            // Each assignment rebuilds YouPay. The interpolation puts a literal dollar sign before
            // the unformatted value, and string.Format then fills any {0} in the resource label
            // with OriCurrency. For example, 105.5 gives the label followed by "$105.5".
            set
            {
                SetProperty(ref totalToPay, value);
                YouPay = string.Format($"{AppResources.TransferSummary_ValueToPayLabel} ${TotalToPay}", SummaryOutput?.OriCurrency);
            }
        }

        private double discountAmount;

        public double DiscountAmount
        {
            get => discountAmount;
            set => SetProperty(ref discountAmount, value);
        }

        private bool isFeeDiscount;

        public bool IsFeeDiscount
        {
            get => isFeeDiscount;
            set => SetProperty(ref isFeeDiscount, value);
        }

        private string discountLabel;

        public string DiscountLabel
        {
            get => discountLabel;
            set => SetProperty(ref discountLabel, value);
        }

        /// <summary>
        /// SummarySectionEnum values that OnAppearing found incomplete. EditCommandExecute lets the
        /// user edit only these while CanContinueSend is false. PayerInfo can appear twice, because
        /// both the payer check and the recipient bank check add it.
        /// </summary>
        private List<int> PendingSections = new List<int>();

        /// <summary>
        /// Messages for every incomplete section, joined by single spaces in the order the checks
        /// run. EditCommandExecute shows it when a blocked section is tapped.
        /// </summary>
        private string alertMsgToShowInfoPending;

        public string AlertMsgToShowInfoPending
        {
            get => alertMsgToShowInfoPending;
            set => SetProperty(ref alertMsgToShowInfoPending, value);
        }

        /// <summary>
        /// Becomes false when any section check in OnAppearing fails, and OnAppearing sets it back
        /// to true at the start of each check pass.
        /// </summary>
        private bool canContinueSend = true;

        public bool CanContinueSend
        {
            get => canContinueSend;
            set => SetProperty(ref canContinueSend, value);
        }

        private Color cardBankDepositInfoBgColor = Color.White;

        public Color CardBankDepositInfoBgColor
        {
            get => cardBankDepositInfoBgColor;
            set => SetProperty(ref cardBankDepositInfoBgColor, value);
        }

        private Color cardCashPHomeInfoBgColor = Color.White;

        public Color CardCashPHomeInfoBgColor
        {
            get => cardCashPHomeInfoBgColor;
            set => SetProperty(ref cardCashPHomeInfoBgColor, value);
        }

        private Color cardPaymentInfoBgColor = Color.White;

        public Color CardPaymentInfoBgColor
        {
            get => cardPaymentInfoBgColor;
            set => SetProperty(ref cardPaymentInfoBgColor, value);
        }

        /// <summary>
        /// Starts as the "CharcoalGray" application resource. ApplyPromoCommandExecute switches it
        /// to "FunGreen" when the discount goes into the destination amount, and
        /// DismissPromoCommandExecute switches it back.
        /// </summary>
        private Color destAmountBgColor = (Color)Application.Current?.Resources["CharcoalGray"];

        public Color DestAmountBgColor
        {
            get => destAmountBgColor;
            set => SetProperty(ref destAmountBgColor, value);
        }

        /// <summary>
        /// Same scheme as the destination amount, but the green highlight marks a discount taken
        /// off the fee and the total.
        /// </summary>
        private Color totalFeeBgColor = (Color)Application.Current?.Resources["CharcoalGray"];

        public Color TotalFeeBgColor
        {
            get => totalFeeBgColor;
            set => SetProperty(ref totalFeeBgColor, value);
        }

        /// <summary>
        /// Default fonts. The promo handlers switch these to heavier weights for whichever amount
        /// carries the discount.
        /// </summary>
        private string destAmountFFamily = "MontserratMedium";
        private string destAmountFFamilyFX = "MontserratRegular";
        private string totalFeeFFamily = "MontserratRegular";

        public string DestAmountFFamily
        {
            get => destAmountFFamily;
            set => SetProperty(ref destAmountFFamily, value);
        }

        public string DestAmountFFamilyFX
        {
            get => destAmountFFamilyFX;
            set => SetProperty(ref destAmountFFamilyFX, value);
        }

        public string TotalFeeFFamily
        {
            get => totalFeeFFamily;
            set => SetProperty(ref totalFeeFFamily, value);
        }

        /// <summary>
        /// One EditSummaryModel per editable section. GoTo is the page key that
        /// NavigationCommandExecute switches on, and SummarySection is matched against
        /// PendingSections in EditCommandExecute.
        /// </summary>
        private EditSummaryModel wireAmounts = new EditSummaryModel { GoTo = "SendMoneyPage", SummarySection = (int)Enums.SummarySectionEnum.WireAmounts };

        public EditSummaryModel WireAmounts
        {
            get => wireAmounts;
            set => SetProperty(ref wireAmounts, value);
        }

        private EditSummaryModel beneficiary = new EditSummaryModel { GoTo = "RecipientsPage", SummarySection = (int)Enums.SummarySectionEnum.Beneficiary };

        public EditSummaryModel Beneficiary
        {
            get => beneficiary;
            set => SetProperty(ref beneficiary, value);
        }

        private EditSummaryModel beneficiaryAdditionalInfo = new EditSummaryModel { GoTo = "RecipientAdditionalInfoPage", SummarySection = (int)Enums.SummarySectionEnum.BeneficiaryAdditionalInfo };

        public EditSummaryModel BeneficiaryAdditionalInfo
        {
            get => beneficiaryAdditionalInfo;
            set => SetProperty(ref beneficiaryAdditionalInfo, value);
        }

        private EditSummaryModel beneficiaryIDInfo = new EditSummaryModel { GoTo = "RecipientAdditionalInfoMorePage", SummarySection = (int)Enums.SummarySectionEnum.BeneficiaryIDInfo };

        public EditSummaryModel BeneficiaryIDInfo
        {
            get => beneficiaryIDInfo;
            set => SetProperty(ref beneficiaryIDInfo, value);
        }

        /// <summary>
        /// Its GoTo matches no page directly. EditCommandExecute turns it into the cash pickup page
        /// or the recipient bank page according to TranTypeId.
        /// </summary>
        private EditSummaryModel payerInfo = new EditSummaryModel { GoTo = "RecipientBankPage_CashPickupHomeDeliveryPage", SummarySection = (int)Enums.SummarySectionEnum.PayerInfo };

        public EditSummaryModel PayerInfo
        {
            get => payerInfo;
            set => SetProperty(ref payerInfo, value);
        }

        private EditSummaryModel paymentMethodInfo = new EditSummaryModel { GoTo = "SelectPaymentMethod", SummarySection = (int)Enums.SummarySectionEnum.PaymentMethodInfo };
        public EditSummaryModel PaymentMethodInfo
        {
            get => paymentMethodInfo;
            set => SetProperty(ref paymentMethodInfo, value);
        }


        private bool showCodeErrorMsj;
        public bool ShowCodeErrorMsj
        {
            get => showCodeErrorMsj;
            set => SetProperty(ref showCodeErrorMsj, value);
        }

        private string codeErrorMsj;
        public string CodeErrorMsj
        {
            get => codeErrorMsj;
            set => SetProperty(ref codeErrorMsj, value);
        }

        /// <summary>
        /// Key for the switch in NavigationCommandExecute. EditCommandExecute and the validation
        /// methods set it, and an empty value makes navigation a no-op.
        /// </summary>
        private string goToPage;
        public string GoToPage
        {
            get => goToPage;
            set => SetProperty(ref goToPage, value);
        }

        private string messageBrokeRule;

        public string MessageBrokeRule
        {
            get => messageBrokeRule;
            set => SetProperty(ref messageBrokeRule, value);
        }

        private bool isErrorPage;

        public bool IsErrorPage
        {
            get => isErrorPage;
            set => SetProperty(ref isErrorPage, value);
        }

        /// <summary>
        /// Set only for integrity result 7. It makes the SendMoneyPage branch remove every page
        /// that was on the stack before pushing SendMoneyPage.
        /// </summary>
        private bool deleteCheckpoint;

        public bool DeleteCheckpoint
        {
            get => deleteCheckpoint;
            set => SetProperty(ref deleteCheckpoint, value);
        }

        /// <summary>
        /// Set for accumulator result 2. It makes NavigationCommandExecute first ask whether to
        /// change the payer or the amount.
        /// </summary>
        private bool isChoice;

        public bool IsChoice
        {
            get => isChoice;
            set => SetProperty(ref isChoice, value);
        }

        /// <summary>
        /// Amount limit reported by the accumulator check. ChangeAmount passes it to AmountPopup.
        /// </summary>
        private double availableAmount;

        public double AvailableAmount
        {
            get => availableAmount;
            set => SetProperty(ref availableAmount, value);
        }


        private string youPay;

        public string YouPay
        {
            get => youPay;
            set => SetProperty(ref youPay, value);
        }

        /// <summary>
        /// Wires each command to its handler. It also sets the retry counter and the
        /// duplicate-popup delegate, which the send path depends on.
        /// </summary>
        public SummaryViewModel()
        {
            HelpCommand = new Command(() => HelpCommandExecute());
            NextCommand = new Command(() => NextCommandExecute());
            BackCommand = new Command(() => BackCommandExecute());
            ApplyPromoCommand = new Command(() => ApplyPromoCommandExecute());
            DismissPromoCommand = new Command(() => DismissPromoCommandExecute());
            EditCommand = new Command<EditSummaryModel>((goTo) => EditCommandExecute(goTo));
            CallUsCommand = new Command(() => CallUsCommandExecute());
            NavigationCommand = new Command(() => NavigationCommandExecute(false));
            CancelCommand = new Command(CloseCommandExecute);
            retryLimitsCount = 1;
            isTransactionExist = false;
            InvokeExecuteWireTransaction = new Action<string>(ExecuteWireTransaction);
        }

        /// <summary>
        /// Runs each time the page appears. It resets shell flags, reloads the row, may refresh
        /// pricing, evaluates the section checks, then loads the summary and recipient. The method
        /// is async void, so callers cannot await it, and an exception before the first try block
        /// is not caught here.
        /// </summary>
        public async void OnAppearing()
        {

            // Clears leftovers of an earlier edit or validation round. SendInProcess stays true
            // until BackCommandExecute or the SendMoneyPage branch clears it.
            AppShell.sqlDataBK = null;
            AppShell.FromValidate = false;
            AppShell.Level = null;
            countTry = 0;

            AppShell.SummaryEdit = false;

            AppShell.SendInProcess = true;

            DestinyFlag = GlobalValues.DestinyFlag;
            OriginFlag = GlobalValues.OriginFlag;
            PayerName = GlobalValues.PayerName;
            BranchName = GlobalValues.BranchName;

            ShowBranchName = (!string.IsNullOrEmpty(GlobalValues.BranchName));
            FieldsToShow = AppShell.fieldsToShow;

            // Requires the "PreparationId" preference to hold a GUID. The empty default would make
            // Guid.Parse throw, and that call is outside any try block.
            Guid prepId = Guid.Parse(Preferences.Get("PreparationId", "").ToString());
            // The local variable shadows the field. Assigning through SqlData raises the change
            // notification.
            TransactionFlow sqlData = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
            SqlData = sqlData;

            try
            {
                // One-shot request to recalculate pricing before the summary is read. The loading
                // dialog shown here is hidden in the finally of the later try block, and that
                // finally runs whether or not the dialog was shown.
                if (AppShell.ApplyFeesAndRates)
                {
                    UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
                    // The response is discarded, so only the server-side recalculation matters. A
                    // payment method id of 0 is sent as null, a blank payer code as null, and the
                    // language is English only for "en-US"; any other value, including the "en-MX"
                    // default, sends Spanish.
                    await RestApiClient.PricingApiService.GetFeeRates($"{SqlData.PreparationId}", SqlData.DestCountryAbbr.Trim(), SqlData.DestCurrency, "USA", SqlData.OriStateAbbr, $"{SqlData.StyleId}", $"{SqlData.TranTypeId}", SqlData.DeliveryType, "USD", "17", "YOUR_SUBSCRIPTION_KEY", $"{SqlData.OriAmount}", null, SqlData.SenderPaymentMethodId == 0 ? (int?)null : SqlData.SenderPaymentMethodId, string.IsNullOrEmpty(SqlData.AgPayerCode) ? null : SqlData.AgPayerCode, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                }
            }
            catch (Exception e)
            {
                // A failed refresh is only logged. The summary still loads with whatever pricing
                // the server already holds.
                Crashes.TrackError(e);
            }

            // Cleared after the attempt whether or not it succeeded, so a failed refresh is not
            // retried on the next appearance.
            AppShell.ApplyFeesAndRates = false;

            ConvertedSqlData = TransactionFlowConverter.ConvertFrom(SqlData);

            try
            {
                IsBetterRate = ConvertedSqlData.IsBetterRate;

                // City and state of the cash or home delivery location. The payer check below
                // blanks this when no payer is chosen.
                Destination = $"{ConvertedSqlData.RecipientInfo.CashHomeCity}, {ConvertedSqlData.RecipientInfo.CashHomeState}";

                // For cash pickup with DeliveryType exactly "W" this uses the pickup location
                // label, for any other cash pickup the home delivery label, and for every other
                // transfer type the bank delivery label.
                DeliveryLabel = (sqlData.TranTypeId == (int)PaymentWayEnum.CashPickup ? (sqlData.DeliveryType.Equals("W") ? AppResources.TransferSummary_PickupLocationLabel : AppResources.TransferSummary_HomeDeliveryLabel) : AppResources.TransferSummary_BankDeliveryLabel);

                // Separator for AlertMsgToShowInfoPending. It is empty until a message exists and
                // then stays a single space, so the first message is added without a leading
                // space.
                string concat = string.Empty;

                // Cash pickup shows the cash area and hides the bank area, while any other type
                // shows the bank area. The pickup card needs DeliveryType "W" in any letter case.
                ShowBankDepositArea = ConvertedSqlData.TranTypeId == (int)PaymentWayEnum.CashPickup ? false : true;
                IsCashDelivery = ConvertedSqlData.TranTypeId == (int)PaymentWayEnum.CashPickup ? true : false;
                ShowCashPickupArea = ConvertedSqlData.TranTypeId == (int)PaymentWayEnum.CashPickup && ConvertedSqlData.DeliveryType.ToUpper().Equals("W");

                // Cleared on every appearance so that results from an earlier visit do not block
                // edits.
                PendingSections = new List<int>();
                CanContinueSend = true;
                AlertMsgToShowInfoPending = string.Empty;

                // Cash transfer with no payer chosen: since ShowBankDepositArea is false only for
                // cash pickup, this fires only then. For example, if both this check and the
                // payment method check fail, the message becomes the payer text, a space, then the
                // payment method text.
                if((string.IsNullOrEmpty(PayerName) && !ShowBankDepositArea 
                    ))
                {
                    IsBetterRate = false;
                    PendingSections.Add((int)Enums.SummarySectionEnum.PayerInfo);
                    CanContinueSend = false;
                    BranchName = string.Empty;
                    Destination = string.Empty;
                    CardCashPHomeInfoBgColor = (Color)Application.Current.Resources["Alert40"];
                    if (!string.IsNullOrEmpty(AlertMsgToShowInfoPending))
                    {
                        concat = " ";
                    }
                    AlertMsgToShowInfoPending = AlertMsgToShowInfoPending + concat + AppResources.Summary_Select_Payer;
                }
                else
                {
                    CardCashPHomeInfoBgColor = Color.White;
                }

                // IsCashDelivery is true only for type 1. So this applies only to bank
                // transfers with no recipient bank, and both checks can add section 5.
                if (string.IsNullOrEmpty(SqlData.RecipientSelectedBank ) && !IsCashDelivery)
                {
                    // A missing section also turns off the better-rate indicator. The payment
                    // method check below does not do this.
                    IsBetterRate = false;
                    PendingSections.Add((int)Enums.SummarySectionEnum.PayerInfo);
                    CanContinueSend = false;
                    CardBankDepositInfoBgColor = (Color)Application.Current.Resources["Alert40"];
                    if (!string.IsNullOrEmpty(AlertMsgToShowInfoPending))
                    {
                        concat = " ";
                    }
                    AlertMsgToShowInfoPending = AlertMsgToShowInfoPending + concat + AppResources.Summary_Select_RecipientBank;
                }
                else
                {
                    CardBankDepositInfoBgColor = Color.White;
                }

                // Treats the literal text "null" the same as an empty value. This check turns off
                // CanContinueSend and highlights the payment card but leaves IsBetterRate as it
                // is.
                if (string.IsNullOrEmpty(SqlData.SenderSelectedBank) || SqlData.SenderSelectedBank.Equals("null"))
                {
                    PendingSections.Add((int)Enums.SummarySectionEnum.PaymentMethodInfo);
                    CanContinueSend = false;
                    CardPaymentInfoBgColor = (Color)Application.Current.Resources["Alert40"];
                    if (!string.IsNullOrEmpty(AlertMsgToShowInfoPending))
                    {
                        concat = " ";
                    }
                    AlertMsgToShowInfoPending = AlertMsgToShowInfoPending + concat + AppResources.Summary_Select_PaymentMethod;
                }
                else
                {
                    CardPaymentInfoBgColor = Color.White;
                }

                

                // Reads the summary for the same preparation id that was used to load the row.
                SummaryOutput result = await RestApiClient.WireApiService.GetSummary("YOUR_SUBSCRIPTION_KEY", Preferences.Get("BearerToken", ""), $"{prepId}", 1);

                // When the summary call returns null, the previous SummaryOutput and amounts stay
                // on screen.
                if (result != null)
                {
                    // DestAmount takes the raw value before reformatting, while SummaryOutput
                    // keeps the "F" strings, which have two decimals in the current culture. For
                    // example, 1234.5 becomes "1234.50". TotalToPay is set before SummaryOutput,
                    // so YouPay is built once more in the finally with the new currency.
                    DestAmount = result.DestAmount;
                    FxAmount = result.Fxamount.ToString();
                    TotalToPay = double.Parse(result.TotalAmmount.ToString());
                    FeeAmount = double.Parse(result.FeeAmount.ToString());
                    result.OriAmount = double.Parse(result.OriAmount.ToString()).ToString("F");
                    result.DestAmount = double.Parse(result.DestAmount.ToString()).ToString("F");
                    SummaryOutput = result;
                    // The reloaded amounts carry no discount styling, so a promo still marked as
                    // applied is removed on the server as well.
                    if (HasValidPromoCode)
                    {
                        DismissPromoCommand.Execute(null);
                    }
                }


                // The receiver id comes from SummaryOutput. If SummaryOutput is null, the
                // interpolation gives an empty string, long.Parse throws, and the catch below only
                // logs the error.
                RecipientsDetailOutput resultRecipient = await RestApiClient.RecipientsApiService.GetRecipientDetail("YOUR_SUBSCRIPTION_KEY", Preferences.Get("BearerToken", ""), long.Parse($"{SummaryOutput?.ReceiverId}"), prepId.ToString(), 1);
                RecipientDetail = resultRecipient;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                
                // Hides the loading dialog on every exit from the try block. The refresh branch
                // may have shown it earlier.
                UserDialogs.Instance.HideLoading();
                // YouPay is rebuilt here because this is the first point where SummaryOutput, and
                // so OriCurrency, is settled.
                YouPay = string.Format($"{AppResources.TransferSummary_ValueToPayLabel} ${TotalToPay}", SummaryOutput?.OriCurrency);
            }


        }


        public void OnDisappearing()
        {

        }

        void CallUsCommandExecute()
        {
            PhoneDialer.Open("18005550100");
        }

        /// <summary>
        /// Routes to the page named by GoToPage. fromEdit is true only when EditCommandExecute
        /// calls this. It selects the reduced field sets built below for the additional-info pages
        /// instead of AppShell.fieldsToShow. Like the other handlers it is async void, so callers
        /// cannot wait for it to finish.
        /// </summary>
        async void NavigationCommandExecute(bool fromEdit = false)
        {
            // After an accumulator limit, the user picks cancel, change payer or change amount,
            // compared without regard to case. Change amount opens the amount popup and stops, and
            // cancel stops. Change payer, or any other answer, continues to the GoToPage routing,
            // which the accumulator branch set to the cash pickup page.
            if (IsChoice)
            {
                string option = await UserDialogs.Instance.ActionSheetAsync(AppResources.TitleChoiceOption,
                    AppResources.Transfer_Notify_Cancel, null, null,
                    AppResources.Change_Payer,
                    AppResources.Change_Amount);

                if (!string.IsNullOrWhiteSpace(option) && option.ToLower() == AppResources.Change_Amount.ToLower())
                {

                    ChangeAmount();
                    return;
                }
                else if (!string.IsNullOrWhiteSpace(option) && option.ToLower() == AppResources.Transfer_Notify_Cancel.ToLower())
                {
                    return;
                }
            }

            // An empty GoToPage hides the dialog and returns at once. The page branches below do
            // not hide it themselves, except for the early error return.
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);
            if (string.IsNullOrEmpty(GoToPage))
            {
                UserDialogs.Instance.HideLoading();
                return;
            }

            if (!string.IsNullOrEmpty(GoToPage))
            {
                // Reloads the row so the branches work with what is stored now. The stack snapshot
                // is taken before any push, and only the SendMoneyPage branch uses it.
                Guid prepId = Guid.Parse(Preferences.Get("PreparationId", ""));
                TransactionFlow sqlData = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
                SqlData = sqlData;
                var existingPages = Navigation.NavigationStack.ToList();

                FieldsToShow fields = null;
                ValidateAdditionalRecipientInfoOutput validateAdditionalInfo = null;

                switch (GoToPage)
                {
                    // Error outcomes route here. BackCommandExecute deletes the stored row, clears
                    // the stack and returns to the AboutPage route.
                    case "AboutPage":
                        BackCommand.Execute(null);
                        break;

                    // True only when the row is cash pickup and DeliveryType is exactly "W". A
                    // null SqlData gives false, because the null-conditional result is compared
                    // with true.
                    case "CashPickupHomeDeliveryPage":
                        var tranTypeIsCash = SqlData?.TranTypeId == (int)PaymentWayEnum.CashPickup && SqlData?.DeliveryType.Equals("W") == true;

                        // Each edit branch drops SqlData and hides the validation screen before
                        // pushing. The next OnAppearing reloads the row.
                        SqlData = null;
                        ShowValidateScreen = false;

                        await Navigation.PushAsync(new CashPickupHomeDeliveryPage(tranTypeIsCash, true, AppShell.ShortCut));
                        break;

                    case "RecipientBankPage":
                        SqlData = null;
                        ShowValidateScreen = false;
                        await Navigation.PushAsync(new RecipientBankPage(true));
                        break;

                    case "RecipientsPage":
                        SqlData = null;
                        ShowValidateScreen = false;
                        await Navigation.PushAsync(new RecipientsPage(true, true));
                        break;

                    case "EditRecipientNamePage":
                        SqlData = null;
                        ShowValidateScreen = false;
                        await Navigation.PushAsync(new EditRecipientNamePage(null, true, true));
                        break;

                    // Asks the server which additional recipient data the payer requires, then
                    // passes that answer to the page. If the row is missing, the block is skipped
                    // and the page opens with a null answer. An API failure is logged and also
                    // leads to a null answer.
                    case "RecipientAdditionalInfoPage":
                        try
                        {
                            if (SqlData != null)
                            {
                                TransactionFlowConverted convertedData = TransactionFlowConverter.ConvertFrom(SqlData);
                                Guid prepId2 = SqlData.PreparationId;

                                // Needs a payer code, converted recipient info and a recipient id.
                                // For example, a blank payer code together with null RecipientInfo
                                // logs "Reason SqlData.AgPayerCode is null or empty;
                                // convertedData.RecipientInfo is null; ", shows the generic error
                                // and skips navigation.
                                if (!string.IsNullOrWhiteSpace(SqlData.AgPayerCode) && convertedData != null && convertedData.RecipientInfo != null && convertedData.RecipientInfo.RecipientId != null)
                                {
                                    validateAdditionalInfo = await RestApiClient.RecipientsApiService.GetValidateAdditionalRecipientInfo("YOUR_SUBSCRIPTION_KEY",
                                                Preferences.Get("BearerToken", ""), SqlData.AgPayerCode.Trim(), SqlData.TranTypeId, Convert.ToInt32(convertedData.RecipientInfo.RecipientId), $"{SqlData.PreparationId}", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                                }
                                else
                                {
                                    string error1 = SqlData == null ? "SqlData is null; " : "";
                                    string error2 = "";
                                    string error3 = SqlData != null && string.IsNullOrWhiteSpace(SqlData.AgPayerCode) ? "SqlData.AgPayerCode is null or empty; " : "";
                                    string error4 = convertedData == null ? "convertedData is null; " : "";
                                    string error5 = convertedData != null && convertedData.RecipientInfo == null ? "convertedData.RecipientInfo is null; " : "";
                                    string error6 = convertedData != null && convertedData.RecipientInfo != null && convertedData.RecipientInfo.RecipientId == null ? "convertedData.RecipientInfo.RecipientId is null; " : "";
                                    Crashes.TrackError(new Exception($"Error SummaryViewModel -> NavigationCommandExecute -> RecipientAdditionalInfoPage. Reason {error1}{error2}{error3}{error4}{error5}{error6}"));
                                    UserDialogs.Instance.HideLoading();
                                    await HandleError.GetErrors(Navigation, AppResources.GenericUnhandledError_Label);
                                    return;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Crashes.TrackError(ex);
                        }

                        SqlData = null;
                        ShowValidateScreen = false;

                        // Edit-mode field set: it shows the contact and address fields, shows CPF
                        // only when it is required, and shows P2 only when beneficiary ID info is
                        // required. Flows that do not come from an edit pass AppShell.fieldsToShow
                        // unchanged.
                        fields = new FieldsToShow()
                        {
                            RequireCPF = AppShell.fieldsToShow.RequireCPF,
                            RequireBeneficiaryIDInfo = AppShell.fieldsToShow.RequireBeneficiaryIDInfo,
                            ShowCPF = AppShell.fieldsToShow.RequireCPF,
                            ShowPhone = true,
                            ShowAddress = true,
                            ShowState = true,
                            ShowCity = true,
                            ShowZip = true,
                            ShowStateCityZip = true,
                            ShowP1 = true,
                            ShowP2 = AppShell.fieldsToShow.RequireBeneficiaryIDInfo
                        };

                        await Navigation.PushAsync(new RecipientAdditionalInfoPage(fromEdit ? fields : AppShell.fieldsToShow, validateAdditionalInfo, true));

                        break;

                    // Same prerequisite check and logging as the additional-info branch. The page
                    // opens with the validation answer or with null.
                    case "RecipientAdditionalInfoMorePage":
                        try
                        {
                            if (SqlData != null)
                            {
                                TransactionFlowConverted convertedData2 = TransactionFlowConverter.ConvertFrom(SqlData);
                                Guid prepId2 = SqlData.PreparationId;
                                if (!string.IsNullOrWhiteSpace(SqlData.AgPayerCode) && convertedData2 != null && convertedData2.RecipientInfo != null && convertedData2.RecipientInfo.RecipientId != null)
                                {
                                    validateAdditionalInfo = await RestApiClient.RecipientsApiService.GetValidateAdditionalRecipientInfo("YOUR_SUBSCRIPTION_KEY",
                                                Preferences.Get("BearerToken", ""), SqlData.AgPayerCode.Trim(), SqlData.TranTypeId, Convert.ToInt32(convertedData2.RecipientInfo.RecipientId), $"{SqlData.PreparationId}", Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                                }
                                else
                                {
                                    string error1 = SqlData == null ? "SqlData is null; " : "";
                                    string error2 = "";
                                    string error3 = SqlData != null && string.IsNullOrWhiteSpace(SqlData.AgPayerCode) ? "SqlData.AgPayerCode is null or empty; " : "";
                                    string error4 = convertedData2 == null ? "convertedData is null; " : "";
                                    string error5 = convertedData2 != null && convertedData2.RecipientInfo == null ? "convertedData.RecipientInfo is null; " : "";
                                    string error6 = convertedData2 != null && convertedData2.RecipientInfo != null && convertedData2.RecipientInfo.RecipientId == null ? "convertedData.RecipientInfo.RecipientId is null; " : "";
                                    Crashes.TrackError(new Exception($"Error SummaryViewModel -> NavigationCommandExecute -> RecipientAdditionalInfoMorePage. Reason {error1}{error2}{error3}{error4}{error5}{error6}"));
                                    UserDialogs.Instance.HideLoading();
                                    await HandleError.GetErrors(Navigation, AppResources.GenericUnhandledError_Label);
                                    return;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Crashes.TrackError(ex);
                        }

                        SqlData = null;
                        ShowValidateScreen = false;

                        // Edit-mode field set for the ID page: it shows type and number plus P2,
                        // and copies P1 from the shell settings.
                        fields = new FieldsToShow()
                        {
                            RequireCPF = AppShell.fieldsToShow.RequireCPF,
                            RequireBeneficiaryIDInfo = AppShell.fieldsToShow.RequireBeneficiaryIDInfo,
                            ShowTypeId = true,
                            ShowTypeNumber = true,
                            ShowP1 = AppShell.fieldsToShow.ShowP1,
                            ShowP2 = true
                        };

                        await Navigation.PushAsync(new RecipientAdditionalInfoMorePage(fromEdit ? fields : AppShell.fieldsToShow, validateAdditionalInfo, true));


                        break;

                    case "SelectPaymentMethod":
                        SqlData = null;
                        ShowValidateScreen = false;
                        await Navigation.PushAsync(new SelectPaymentMethodPage(true));
                        break;

                    // Leaves the send flow and keeps a backup of the row in AppShell.sqlDataBK for
                    // SendMoneyPage. When DeleteCheckpoint is set, every page from the snapshot is
                    // removed first, so SendMoneyPage becomes the only page on the stack.
                    case "SendMoneyPage":


                        AppShell.SendInProcess = false;
                        SqlData = null;
                        AppShell.sqlDataBK = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
                        if (DeleteCheckpoint)
                        {
                            AppShell.SendInProcess = false;

                            if (existingPages != null)
                            {
                                foreach (var page in existingPages)
                                {
                                    if (page != null)
                                    {
                                        Navigation.RemovePage(page);
                                    }
                                }
                            }
                        }
                        // Pushes through Shell.Current rather than the page's own Navigation.
                        await Shell.Current.Navigation.PushAsync(new SendMoneyPage(true, 2));
                        break;


                    default:
                        break;
                }
            }


        }

        /// <summary>
        /// Starts editing one section. While sending is blocked, only the sections listed in
        /// PendingSections may be edited. For example, with PendingSections holding only
        /// PaymentMethodInfo, tapping the beneficiary card shows the pending alert and tapping the
        /// payment card proceeds. While CanContinueSend is true, any section may be edited.
        /// </summary>
        async void EditCommandExecute(EditSummaryModel obj)
        {

            if (!CanContinueSend
                && PendingSections.Count > 0
                && !PendingSections.Any(a => a == obj.SummarySection))
            {

                await UserDialogs.Instance.AlertAsync(AlertMsgToShowInfoPending, AppResources.Warning, AppResources.OutsideUsOk);
                return;
            }

            // Marks that the next page was opened as an edit from the summary. OnAppearing clears
            // it when the summary returns.
            AppShell.SummaryEdit = true;

            GoToPage = obj.GoTo;

            // If SqlData is null, the composite payer key stays in GoToPage.
            // NavigationCommandExecute has no case for that key, so nothing is pushed.
            if(SqlData!=null)
            {
                if(obj.GoTo.Equals("RecipientBankPage_CashPickupHomeDeliveryPage"))
                {
                    GoToPage = SqlData.TranTypeId == (int)PaymentWayEnum.CashPickup ? "CashPickupHomeDeliveryPage" : "RecipientBankPage";
                }
            }


            // Removes an applied promo before leaving, so the edited transfer is repriced without
            // it.
            if (HasValidPromoCode)
            {
                DismissPromoCommand.Execute(null);
            }


            try
            {
                // Backs up the row into AppShell.sqlDataBK. A missing id or a database failure is
                // only logged, and navigation still continues.
                var prepId = Guid.Parse($"{Preferences.Get("PreparationId", "")}");
                AppShell.sqlDataBK = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
            }
            catch
            {
                Crashes.TrackError(new Exception("SqlDataBK can't recovery"));
            }
            // Not awaited, because NavigationCommandExecute is async void. Passing true selects
            // the edit-mode field sets.
            NavigationCommandExecute(true);
        }


        /// <summary>
        /// Clears the promo by applying an empty code on the server. It then restores the amounts
        /// from the unchanged SummaryOutput fields and resets the highlight colours and fonts.
        /// </summary>
        public async void DismissPromoCommandExecute()
        {
            HasValidPromoCode = false;

            PromoCodeInput input = new PromoCodeInput
            {
                PreparationId = Preferences.Get("PreparationId", "").ToString(),
                PromoCode = string.Empty,
            };

            try
            {
                PromoCodeOutput result = await RestApiClient.PricingApiService.ApplyPromoCode("YOUR_SUBSCRIPTION_KEY",
                                Preferences.Get("BearerToken", ""), input, 1);
                // DestAmount goes back to the two-decimal summary string. OriAmount and StateTax
                // take the server's values without a discount. If the service call throws, these
                // three updates are skipped, but the resets below still run.
                DestAmount = SummaryOutput.DestAmount;
                SummaryOutput.OriAmount = result.OriAmount;
                SummaryOutput.StateTax = result.StateTax;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            // Restores the total and fee from the original summary, which also rebuilds YouPay
            // through the TotalToPay setter.
            TotalToPay = double.Parse(SummaryOutput.TotalAmmount.ToString());
            FeeAmount = double.Parse(SummaryOutput.FeeAmount.ToString());
            FxAmount = SummaryOutput.Fxamount;
            IsFeeDiscount = false;
            DestAmountBgColor = (Color)Application.Current?.Resources["CharcoalGray"];
            DestAmountFFamily = "MontserratMedium";
            DestAmountFFamilyFX = "MontserratRegular";
            TotalFeeBgColor = (Color)Application.Current?.Resources["CharcoalGray"];
            TotalFeeFFamily = "MontserratRegular";
            DiscountAmount = 0;
            AppliedCode = "";
        }

        /// <summary>
        /// Asks for a code and applies it. Android uses a Material input dialog. Other platforms
        /// use a user-dialogs prompt, where cancelling leaves the response null. A blank or
        /// whitespace entry does nothing.
        /// </summary>
        public async void ApplyPromoCommandExecute()
        {

            try
            {
                string response = null;

                if (Device.RuntimePlatform == "Android")
                {
                    response = await MaterialDialog.Instance.InputAsync(title: AppResources.PromoCodeTitle,
                                                                                   message: AppResources.PromoCodeMessage,
                                                                                   placeholder: AppResources.PromoCodePlaceholder,
                                                                                   confirmingText: AppResources.PromoCodeOk,
                                                                                   dismissiveText: AppResources.PromoCodeCancel,
                                                                                   configuration: new MaterialInputDialogConfiguration
                                                                                   {
                                                                                       TitleFontFamily = "MontserratSemiBold",
                                                                                       MessageFontFamily = "MontserratRegular",
                                                                                       InputPlaceholderFontFamily = "MontserratRegular",
                                                                                       InputTextFontFamily = "MontserratRegular",
                                                                                       ButtonFontFamily = "MontserratSemiBold",
                                                                                       Margin = new Thickness(40, 0)
                                                                                   });

                }
                else
                {

                    var prompt = new PromptConfig();
                    prompt.InputType = Acr.UserDialogs.InputType.Name;
                    prompt.Placeholder = AppResources.PromoCodePlaceholder;
                    prompt.IsCancellable = true;
                    prompt.Title = AppResources.PromoCodeTitle;
                    prompt.Message = AppResources.PromoCodeMessage;

                    var result = await UserDialogs.Instance.PromptAsync(prompt);

                    if (result.Ok)
                    {
                        response = result.Text;
                    }
                }


                // The inner try is for the service call. Its catch offers a retry, and the outer
                // catch only logs failures from the dialogs themselves.
                if (!string.IsNullOrWhiteSpace(response))
                {
                    try
                    {
                        var input = new PromoCodeInput
                        {
                            PreparationId = Preferences.Get("PreparationId", "").ToString(),
                            PromoCode = response
                        };

                        var access_token = Preferences.Get("BearerToken", "");

                        var result = await RestApiClient.PricingApiService.ApplyPromoCode("YOUR_SUBSCRIPTION_KEY",
                            Preferences.Get("BearerToken", ""), input, 1);

                        // When the response is null, the displayed amounts stay as they are, and
                        // the lines after this block still record the code as applied.
                        if (result != null)
                        {
                            SummaryOutput.OriAmount = result.OriAmount;
                            SummaryOutput.StateTax = result.StateTax;


                            // Discount is on the fee?
                            if (double.Parse(result.Fxdif.ToString()) <= 0)
                            {
                                // A non-positive Fxdif means the rate is unchanged, so the
                                // discount is taken off the total. For example, a TotalAmmount of
                                // 105.00 and a DiscountAmount of 4.999 give 100.001, which rounds
                                // away from zero to two places as 100.00. The fee line is
                                // highlighted.
                                DestAmount = SummaryOutput.DestAmount;
                                FxAmount = SummaryOutput.Fxamount;
                                FeeAmount = double.Parse(result.FeeAmount.ToString());

                                DestAmountBgColor = (Color)Application.Current?.Resources["CharcoalGray"];
                                DestAmountFFamily = "MontserratMedium";
                                DestAmountFFamilyFX = "MontserratRegular";

                                TotalToPay = Math.Round(double.Parse(SummaryOutput.TotalAmmount.ToString()) - double.Parse(result.DiscountAmount.ToString()), 2, MidpointRounding.AwayFromZero);
                                TotalFeeBgColor = (Color)Application.Current?.Resources["FunGreen"];
                                TotalFeeFFamily = "MontserratSemiBold";

                                DiscountLabel = AppResources.Summary_Fee_Discount;

                                IsFeeDiscount = true;
                            }
                            else
                            {
                                // A positive Fxdif means the discount went into the rate. The
                                // destination amount and FX come from the response, the fee stays
                                // at the summary value, TotalToPay is left as it was, and the
                                // destination amount is highlighted.
                                DestAmount = double.Parse(result.DestAmount.ToString());
                                FxAmount = result.Fxamount;
                                FeeAmount = double.Parse(SummaryOutput.FeeAmount.ToString());

                                TotalFeeBgColor = (Color)Application.Current?.Resources["CharcoalGray"];
                                TotalFeeFFamily = "MontserratRegular";

                                DestAmountBgColor = (Color)Application.Current?.Resources["FunGreen"];
                                DestAmountFFamily = "MontserratSemiBold";
                                DestAmountFFamilyFX = "MontserratMedium";

                                DiscountLabel = AppResources.Summary_Discount;

                                IsFeeDiscount = true;
                            }

                            // Shown next to the discount label. It does not feed back into any
                            // calculation here.
                            DiscountAmount = double.Parse(result.DiscountAmount.ToString());
                        }
                        // Both values are set only when the call did not throw. The catch below
                        // clears them.
                        AppliedCode = input.PromoCode;
                        HasValidPromoCode = true;
                    }
                    catch (Exception ex)
                    {
                        // Any failure, whether from the service call or from parsing its fields,
                        // clears the applied state and asks whether to retry. Retry runs
                        // ApplyPromoCommand again, which reopens the input dialog from the start.
                        Crashes.TrackError(ex);
                        HasValidPromoCode = false;
                        AppliedCode = "";

                        bool? action = default;

                        if (Device.RuntimePlatform == "Android")
                        {
                            action = await MaterialDialog.Instance.ConfirmAsync(message: AppResources.Summary_Error_PromoCode_Message,
                                                                                      title: AppResources.Summary_Error_PromoCode_Title,
                                                                                      confirmingText: AppResources.Common_ErrorAlert_RetryButton,
                                                                                      dismissiveText: AppResources.Summary_Error_PromoCode_Cancel,
                                                                                      configuration: new MaterialAlertDialogConfiguration
                                                                                      {
                                                                                          TitleFontFamily = "MontserratSemiBold",
                                                                                          MessageFontFamily = "MontserratRegular",
                                                                                          ButtonFontFamily = "MontserratSemiBold",
                                                                                          Margin = new Thickness(40, 0)
                                                                                      });
                        }
                        else
                        {
                            action = await App.Current.MainPage.DisplayAlert(AppResources.Summary_Error_PromoCode_Message, AppResources.Summary_Error_PromoCode_Title,
                                                                    AppResources.Common_ErrorAlert_RetryButton, AppResources.Summary_Error_PromoCode_Cancel);

                        }

                        if (action.Value)
                        {
                            ApplyPromoCommand.Execute(null);
                        }

                    }
                }
            }
            catch(Exception ex)
            {
                // Catches failures outside the service call, such as dialog errors, and only logs
                // them.
                Crashes.TrackError(ex);

            }
        }

        public async void NextCommandExecute()
        {

        }

        /// <summary>
        /// Abandons the transfer. It clears the shortcut and send-in-progress flags, resets the
        /// send flow, deletes the stored row, clears the navigation stack and the global PIN, and
        /// goes to the AboutPage route.
        /// </summary>
        public async void BackCommandExecute()
        {
            if (AppShell.ShortCut)
            {
                AppShell.ShortCutValidate = false;
                AppShell.SendInProcess = false;
                AppShell.ShortCut = false;
                
            }

            AppShell.SendInProcess = false;
            await AppShell.resetFlowToSendMoney();

            // Deletes only when a row with a non-empty id is loaded. Branches that set SqlData to
            // null before this point leave the row in the database.
            if (SqlData != null && SqlData.PreparationId != Guid.Empty)
            {
                await App.TransactionFlowDatabase.Delete(SqlData);
            }

            // Removes pages from a copied list, because RemovePage changes NavigationStack and
            // enumerating the live stack while removing would fail.
            var existingPages = Navigation.NavigationStack.ToList();

            foreach (var page in existingPages)
            {
                if (page != null)
                {
                    Navigation.RemovePage(page);
                }
            }

            // Cleared so the next transfer does not start with the PIN of this one.
            GlobalValues.PinNumber = string.Empty;
            await Shell.Current.GoToAsync("//AboutPage");
        }

        /// <summary>
        /// Shows the help popup on the current navigation. Failures are only logged.
        /// </summary>
        public void HelpCommandExecute()
        {
            try
            {
                Navigation.ShowPopup(new HelpPopUp());
            }
            catch(Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }


        /// <summary>
        /// Leaves for the AboutPage route without deleting the row or resetting the shell flags. It
        /// shows the loading dialog but does not hide it here.
        /// </summary>
        private async void CloseCommandExecute()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

            var existingPages = Navigation.NavigationStack.ToList();

            foreach (var page in existingPages)
            {
                if (page != null)
                {
                    Navigation.RemovePage(page);
                }
            }

            await Shell.Current.GoToAsync("//AboutPage");
        }


        /// <summary>
        /// Entry point for sending. It fills GlobalValues.OptionalInfo, may validate first, then
        /// runs the duplicate check and either opens the duplicate popup or calls
        /// ExecuteWireTransaction. A retry after a timeout re-enters here, so validation and the
        /// duplicate check run again.
        /// </summary>
        public async void PostWire(string cvvResult)
        {
            bool result = true;

            UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

            // Reuses earlier optional info, such as sender data gathered by the additional-info
            // pages, and creates it only when missing. The ids and the device id are overwritten
            // on every call.
            if (GlobalValues.OptionalInfo == null)
            {
                GlobalValues.OptionalInfo = new WireInput();
            }

            GlobalValues.OptionalInfo.PreparationId = Preferences.Get("PreparationId", "");
            GlobalValues.OptionalInfo.TransactionId = Preferences.Get("TransactionId", "");

            string deviceID = string.Empty;
            deviceID = CrossDeviceInfo.Current.Id;

            GlobalValues.OptionalInfo.DeviceId = deviceID;

            try
            {

                // Because && binds tighter than ||, validation runs when the shortcut is active
                // but not yet validated, or whenever ValidateByEditigInfo is set. For example,
                // with ShortCut and ShortCutValidate both true and ValidateByEditigInfo false,
                // nothing is validated. The edit flag is cleared only when validation returns
                // without throwing.
                if (AppShell.ShortCut && !AppShell.ShortCutValidate || AppShell.ValidateByEditigInfo)
                {
                    result = await ValidateWireTransferForShortCut();
                    AppShell.ValidateByEditigInfo = false;
                }
            }
            catch(Exception ex)
            {
                // A thrown validation error blocks the send and clears the validation flags, so
                // the summary does not stay in validation mode.
                AppShell.FromValidate = false;
                AppShell.Level = null;
                result = false;
                Crashes.TrackError(ex);
                UserDialogs.Instance.HideLoading();
            }

            // When validation returns false, it has already set the screen and GoToPage, so
            // nothing is sent.
            if (result)
            {
                try
                {
                    jsonRequest = JsonConvert.SerializeObject(new AppCenterAttachment
                    {
                        PreparationId = Preferences.Get("PreparationId", ""),
                        WebAgentUserId = Preferences.Get("WebAgentUserId", "N/A")
                    });
                }
                catch (Exception exce)
                {
                    Crashes.TrackError(new Exception("JsonRequest", exce));
                }

                string access_token = Preferences.Get("BearerToken", "");
                string PreparationId = Preferences.Get("PreparationId", "");

                try
                {
                // Calls the validate endpoint again, this time for its PotentialDuplicate flag.
                // When the flag is set, the recipient's first name is read from the JSON stored in
                // the row and shown in a popup that calls InvokeExecuteWireTransaction if the user
                // goes ahead.
                WireValidateOutput validateDup = await RestApiClient.WireApiService.PostWireValidate("YOUR_SUBSCRIPTION_KEY",
                    access_token, new WireValidateInput { PreparationId = PreparationId }, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish, "2");


                if (validateDup.PotentialDuplicate)
                {
                    UserDialogs.Instance.HideLoading();
                    TransactionFlow sqlDataDup;
                    Guid prepId = Guid.Parse(PreparationId);
                    sqlDataDup = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
                    RecipientsDetails recipientInfo = JsonConvert.DeserializeObject<RecipientsDetails>(sqlDataDup.RecipientInfo);
                    await PopupNavigation.Instance.PushAsync(new DuplicateWirePopup(recipientInfo.FirstName, InvokeExecuteWireTransaction), false);
                }
                else
                {
                    // Not awaited. ExecuteWireTransaction is async void, so its own failures do
                    // not reach the catch below.
                    ExecuteWireTransaction(cvvResult);
                }
                }
                catch (Exception ex)
                {
                    // Hides the loading dialog before any error page, so the two do not overlap.
                    Crashes.TrackError(ex);
                    UserDialogs.Instance.HideLoading();
                    // A 401/403 already sends the shell to sign-in, so no popup is shown for it.
                    if (!ex.Message.Equals("403 - Unauthorized"))
                        await HandleError.GetErrors(Navigation, ex is ApiException apiEx && !string.IsNullOrEmpty(apiEx.Content) ? apiEx.Content : ex.Message);
                }
            }
        }


        /// <summary>
        /// Posts the wire with a 120-second cancellation and then handles the result. A success
        /// with a PIN records the result, posts payment and shows the outcome page. Validation
        /// bodies go to ValidateWireTransfer. A timeout offers a retry through PostWire, and other
        /// errors show an error page.
        /// </summary>
        public async void ExecuteWireTransaction(string cvvResult)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Label);

                // The timeout cancels the request after 120 seconds. The cancellation then arrives
                // as an exception whose message the general catch recognises as a retryable
                // timeout.
                var cts = new CancellationTokenSource();
                cts.CancelAfter(TimeSpan.FromSeconds(120));
              CancellationToken ctsToken = cts.Token;
                WireOutput result = await RestApiClient.WireApiService.PostWire("YOUR_SUBSCRIPTION_KEY",
                    Preferences.Get("BearerToken", ""), GlobalValues.OptionalInfo, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish,ctsToken);
                result1 = result;
            }

            catch (ApiException ex)
            {
                Crashes.TrackError(ex);
                // Refit places the error body in Content, and a validatedWireResponse body is read
                // as a WireOutput.
                if (ex.Content.Contains("validatedWireResponse"))
                {
                    try
                    {
                        WireOutput wireOutput = JsonConvert.DeserializeObject<WireOutput>(ex.Content);
                        // A PIN in the body means the wire was created, so it is not treated as a
                        // validation failure. Control falls through to the success handling below
                        // with this body as result1.
                        if (wireOutput != null && wireOutput.PinNumber == null)
                        {
                            ValidateWireTransfer(wireOutput);
                            return;
                        }
                        // Lets the success handling below use this body, PIN included.
                        result1 = wireOutput;
                    }
                    catch (Exception e)
                    {
                        // If the body cannot be read, an error page is shown, and result1 keeps
                        // whatever it held before this call.
                        Crashes.TrackError(e);
                        UserDialogs.Instance.HideLoading();
                        await HandleError.GetErrors(Navigation, e.Message);
                    }

                }
                else if (ex.Content.Contains("TransactionId already exists") || ex.Content.Contains("Ya existe el TransactionId"))
                {
                    // An empty PIN with the true flag asks for the sender's transfer details. A
                    // synthetic result is built that is neither cancelled nor on hold, so the
                    // success path pushes the confirmation page with this PIN, message and
                    // delivery date.
                    var result = await RestApiClient.SendersApiService.GetTransferDetails("YOUR_SUBSCRIPTION_KEY",
                        Preferences.Get("BearerToken", ""), "", true, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                    result1 = new WireOutput()
                    {
                        PinNumber = result.PinNumber,
                        MsgToShow = result.MessageToShow,
                        DeliveryDate = Convert.ToDateTime(result.WireAvailableDate),
                        IsCancel = false,
                        IsHold = false
                    };
                    GlobalValues.PinNumber = result.PinNumber;
                    // Makes a later PostPayment ApiException non-fatal, since the transaction is
                    // already on the server.
                    isTransactionExist = true;
                    HandleError.AppCenterAttachments(ex, jsonRequest, "TransactionId already exist_SummaryViewModel_PostWire_Request");
                }
                else
                {
                    // Any other API error shows its body as the error page. result1 is not changed
                    // here.
                    await HandleError.GetErrors(Navigation, ex.Content);

                }


            }
           
            catch (Exception ex)
            {

                // Every non-API failure returns early, so none of them reaches the success
                // handling. A 403 message is skipped silently, because that response is handled
                // elsewhere.
                UserDialogs.Instance.HideLoading();
                if (!ex.Message.Equals("403 - Unauthorized"))
                {
                    HandleError.AppCenterAttachments(ex, jsonRequest, "SummaryViewModel_PostWire_Request");
                    result1 = null;
                    // Only the two cancellation messages are treated as retryable. Any other
                    // message shows an error page.
                    if (!ex.Message.Contains(SomethingWentWrongAlertHelper.TaskWasCanceledError) && !ex.Message.Contains(SomethingWentWrongAlertHelper.TaskWasCanceledError2))
                    {
                        await HandleError.GetErrors(Navigation, ex.Message);
                    }
                    else
                    {
                        // Retries are offered only while the counter is at most 3, and only if the
                        // user accepts the alert. The counter rises after PostWire starts, which
                        // is safe because PostWire is async void and returns at its first await.
                        if (retryLimitsCount <= 3)
                        {
                            if (await SomethingWentWrongAlertHelper.SomethigWentWrongAlert(ex))
                            {
                                PostWire(cvvResult);
                                retryLimitsCount++;
                            }
                        }
                    }
                  
                }
                return;

            }

            // Success needs a non-null result with a non-empty PIN. A null result only hides the
            // loading dialog.
            if (result1 != null)
            {
                if(result1.PinNumber != null && !string.IsNullOrEmpty(result1.PinNumber.ToString()))
                {

                    // Sends the wire event to the analytics service with the total, FX and fee as
                    // floats. The event id is "wire_" followed by the local time, formatted from
                    // year to ten-thousandths of a second.
                    var amount = TotalToPay;
                    var fx = float.Parse(FxAmount.ToString());
                    var fee = FeeAmount;
                    BranchService.TrackEventExtraData("Wire_send", "wire_" + DateTime.Now.ToString("yyyyMMddHHmmssffff"), null, null, (float)amount, fx, (float)fee, null);


                        // Keeps the PIN for later screens. Clearing OptionalInfo and
                        // AdditionalInfoInput makes the next send start without this transfer's
                        // extra data.
                        GlobalValues.PinNumber = result1.PinNumber.ToString();
                    GlobalValues.AdditionalInfoInput = null;
                    GlobalValues.OptionalInfo = null;
                    // The local DestAmount shadows the property, which is why the property is read
                    // through this. A value that does not parse is stored as 0.
                    double OriAmount = 0;
                    double DestAmount = 0;
                    double.TryParse($"{SummaryOutput.OriAmount}", out OriAmount);
                    SqlData.OriAmount = OriAmount;
                    double.TryParse($"{this.DestAmount}", out DestAmount);
                    SqlData.DestAmount = DestAmount;
                    try
                    {
                        // Saves the final amounts, including any promo effect, to the row. A
                        // failed update shows an error page but does not stop the payment post.
                        await App.TransactionFlowDatabase.Update(SqlData);
                    }
                    catch (Exception e)
                    {

                        Crashes.TrackError(e);
                        await HandleError.GetErrors(Navigation, e.Message);
                    }


                    // Records payment for the same preparation and transaction ids that the wire
                    // used.
                    var postPayment = new PostPaymentInput()
                    {
                        PreparationId = Preferences.Get("PreparationId", ""),
                        TransactionId = Preferences.Get("TransactionId", "")
                    };

                    try
                    {
                        await RestApiClient.WireApiService.PostPayment("YOUR_SUBSCRIPTION_KEY",
                        Preferences.Get("BearerToken", ""), postPayment, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                    }
                    catch (ApiException ex)
                    {
                        // For a new transaction, a payment failure shows the error page and
                        // abandons the transfer through BackCommandExecute. For an already
                        // existing transaction, the failure is ignored and the flow continues.
                        if (!isTransactionExist)
                        {
                            Crashes.TrackError(ex);
                            await HandleError.GetErrors(Navigation, ex.Content);
                            BackCommand.Execute(null);
                            return;
                        }
                    }

                    // Clears the shortcut validation flag, so the next shortcut send is validated
                    // again.
                    AppShell.ShortCutValidate = false;


                    // Both flags must be present. If either is null, the loading dialog is hidden
                    // and no result page is pushed.
                    if (result1.IsHold != null && result1.IsCancel != null)
                    {
                        // On hold and not cancelled shows the hold page. Every other combination
                        // shows the confirmation page with the cancel flag, message, PIN, and the
                        // delivery date as a full month name, two-digit day and year.
                        if (!result1.IsCancel.Value && result1.IsHold.Value)
                        {
                            await Navigation.PushAsync(new TransferOnHoldPage(result1.MsgToShow.ToString()));
                        }
                        else
                        {
                            await Navigation.PushAsync(new TransferConfirmationPage(result1.IsCancel.Value,
                                result1.MsgToShow.ToString(), result1.PinNumber.ToString(),
                                result1.DeliveryDate == null ? null : result1.DeliveryDate?.ToString("MMMM dd, yyyy")));
                        }
                    }
                    else
                    {
                        UserDialogs.Instance.HideLoading();
                    }

                }
            }else
            {
                UserDialogs.Instance.HideLoading();
            }
            
        }

        /// <summary>
        /// Polls the transfer status by PIN. countTry passes the check for values 0 through 10,
        /// giving 11 attempts. API and other failures call this method again immediately, without
        /// any delay. When the attempts run out, the counter resets, an alert is shown and the hold
        /// page opens.
        /// </summary>
        public async void verifyWireStatus(WireOutput resultPostWire, string MsgToShow)
        {

            if (countTry <= 10)
            {
                countTry++;

                try
                {
                    TransactionDetailOutput result = await RestApiClient.SendersApiService.GetTransferDetails("YOUR_SUBSCRIPTION_KEY",
                        Preferences.Get("BearerToken", ""), resultPostWire.PinNumber.ToString().Trim(), null, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                    // Maps the server status to the shell's status styles through WebAgentStatus.
                    // An unknown status abandons the transfer through BackCommandExecute.
                    var statusConfiguration = AppShell.StatusStyles.Estatus.Where(x => x.WebAgentStatus == result.WebAgentWireStatus).FirstOrDefault();

                    if (statusConfiguration != null)
                    {
                        // A cancellable status shows the message and abandons the transfer. Any
                        // other known status posts payment before showing a result page.
                        if (statusConfiguration.IsCancellable)
                        {
                            await UserDialogs.Instance.AlertAsync(MsgToShow, AppResources.Summary_Status_Cancellable_Title, AppResources.OutsideUsOk);
                            BackCommand.Execute(null);
                        }
                        else
                        {

                            var postPayment = new PostPaymentInput()
                            {
                                PreparationId = Preferences.Get("PreparationId", ""),
                                TransactionId = Preferences.Get("TransactionId", "")
                            };
                            await RestApiClient.WireApiService.PostPayment("YOUR_SUBSCRIPTION_KEY",
                                Preferences.Get("BearerToken", ""), postPayment, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);


                            // In this branch IsCancellable is already false, so the choice depends
                            // only on IsOnHold.
                            if (!statusConfiguration.IsCancellable && statusConfiguration.IsOnHold)
                            {
                                await Navigation.PushAsync(new TransferOnHoldPage(MsgToShow));
                            }
                            else
                            {
                                await Navigation.PushAsync(new TransferConfirmationPage(resultPostWire.IsCancel.Value,
                                    MsgToShow, resultPostWire.PinNumber.ToString(), resultPostWire.DeliveryDate == null ? null : resultPostWire.DeliveryDate?.ToString("MMMM dd, yyyy")));
                            }
                        }
                    }
                    else
                    {
                        BackCommand.Execute(null);

                    }
                }
                catch (ApiException ex)
                {
                    Crashes.TrackError(ex);
                    verifyWireStatus(resultPostWire, MsgToShow);

                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    verifyWireStatus(resultPostWire, MsgToShow);

                }
            }
            else
            {
                // Resetting here lets a later call poll again from zero.
                countTry = 0;
                await UserDialogs.Instance.AlertAsync(AppResources.Summary_Try_Again, "Error", AppResources.OutsideUsOk);
                await Navigation.PushAsync(new TransferOnHoldPage(MsgToShow));

            }

        }

        /// <summary>
        /// Reads the validation block from a PostWire error body. Only the first failing category
        /// is handled, in this order: integrity, accumulators, compliance 500, compliance 1. Each
        /// handled category logs an analytics event with its type, result and any error code. The
        /// routing is the same as in ValidateWireTransferForShortCut, but this method never pushes
        /// pages, and compliance 1 only clears the message here.
        /// </summary>
        public void ValidateWireTransfer(WireOutput result)
        {
            try
            {
                if (result != null)
                {
                    AppShell.FromValidate = false;
                    AppShell.Level = null;
                    IsChoice = false;
                    DeleteCheckpoint = false;

                    // Analytics parameters. Each handled branch adds Type and ValidResult, and
                    // adds ErrorCode when one is given.
                    var param = new Dictionary<string, string>();

                    // Each category reports 0 when it passed. Integrity and accumulator failures
                    // also set the shell validation flags, which OnAppearing clears later.
                    if (result.ValidatedWireResponse.IntegrityAndConsistency.ValidResult != 0)
                    {

                        AppShell.FromValidate = true;
                        AppShell.Level = 2;
                        CodeErrorMsj = "Integrity And Consistency: " + result.ValidatedWireResponse.IntegrityAndConsistency.ErrorCode;
                        ShowValidateScreen = true;
                        MessageBrokeRule = result.ValidatedWireResponse.IntegrityAndConsistency.UserErrorMessage;

                        param.Add("Type", "IntegrityAndConsistency");
                        param.Add("ValidResult", "" + result.ValidatedWireResponse.IntegrityAndConsistency.ValidResult);
                        param.Add("ErrorCode", result.ValidatedWireResponse.IntegrityAndConsistency.ErrorCode);
                        Analytics.TrackEvent(TAG + "-ValidateWireTransferDetails", param);


                        // Routing by result. Result 6 leaves GoToPage as it was. For result 2 with
                        // an unlisted code, a cash pickup row goes to the cash page and any other
                        // type to the bank page. Results 8 and 500 show the error screen and route
                        // to AboutPage.
                        switch (result.ValidatedWireResponse.IntegrityAndConsistency.ValidResult)
                        {
                            case 6:
                                break;

                            case 1:
                                IsErrorPage = false;
                                if (result.ValidatedWireResponse.IntegrityAndConsistency.ErrorCode == "10794")
                                {
                                    GoToPage = "CashPickupHomeDeliveryPage";
                                }
                                else
                                {
                                    DeleteCheckpoint = false;
                                    GoToPage = "SendMoneyPage";
                                }
                                break;

                            case 2:
                                IsErrorPage = false;
                                if (result.ValidatedWireResponse.IntegrityAndConsistency.ErrorCode == "10824"
                                    || result.ValidatedWireResponse.IntegrityAndConsistency.ErrorCode == "10825"
                                    || SqlData.TranTypeId != (int)PaymentWayEnum.CashPickup)
                                {
                                    GoToPage = "RecipientBankPage";
                                }
                                else
                                {
                                    GoToPage = "CashPickupHomeDeliveryPage";
                                }
                                break;

                            case 3:
                                IsErrorPage = false;
                                GoToPage = "CashPickupHomeDeliveryPage";
                                break;

                            case 4:
                                IsErrorPage = false;
                                if (result.ValidatedWireResponse.IntegrityAndConsistency.ErrorCode == "10813"
                                    || result.ValidatedWireResponse.IntegrityAndConsistency.ErrorCode == "10814"
                                    || result.ValidatedWireResponse.IntegrityAndConsistency.ErrorCode == "10815")
                                {
                                    GoToPage = "EditRecipientNamePage";
                                }
                                else
                                {
                                    GoToPage = "RecipientAdditionalInfoPage";
                                }
                                break;


                            case 5:
                                IsErrorPage = false;
                                GoToPage = "SelectPaymentMethod";
                                break;

                            // Result 7 restarts from SendMoneyPage and clears the navigation stack
                            // on the way.
                            case 7:
                                IsErrorPage = false;
                                DeleteCheckpoint = true;
                                GoToPage = "SendMoneyPage";
                                break;

                            case 8:
                            case 500:
                                IsErrorPage = true;
                                GoToPage = "AboutPage";
                                break;
                        }
                    }
                    else if (result.ValidatedWireResponse.Accumulators.ValidResult != 0)
                    {

                        // Accumulator limits go to the cash page. Result 2 also stores the
                        // available amount and turns on the payer-or-amount choice.
                        AppShell.FromValidate = true;
                        AppShell.Level = 2;
                        CodeErrorMsj = "Accumulators: " + result.ValidatedWireResponse.Accumulators.ValidResult;
                        ShowValidateScreen = true;
                        MessageBrokeRule = result.ValidatedWireResponse.Accumulators.MessageToShow;

                        param.Add("Type", "Accumulators");
                        param.Add("ValidResult", "" + result.ValidatedWireResponse.Accumulators.ValidResult);
                        Analytics.TrackEvent(TAG + "-ValidateWireTransferDetails", param);

                        switch (result.ValidatedWireResponse.Accumulators.ValidResult)
                        {
                            case 1:
                                IsErrorPage = false;
                                GoToPage = "CashPickupHomeDeliveryPage";
                                break;

                            case 2:
                                IsChoice = true;
                                IsErrorPage = false;
                                AvailableAmount = result.ValidatedWireResponse.Accumulators.AvailableAmount;
                                GoToPage = "CashPickupHomeDeliveryPage";
                                break;
                        }
                    }
                    else if (result.ValidatedWireResponse.Compliance.ValidResult == 500)
                    {
                        // Compliance 500 is terminal. The error screen routes to AboutPage, and
                        // the shell validation flags are not set.
                        param.Add("Type", "Compliance");
                        param.Add("ValidResult", "" + result.ValidatedWireResponse.Compliance.ValidResult);
                        if (result.ValidatedWireResponse.Compliance.ErrorCode != null)
                        {
                            CodeErrorMsj = "Compliance: " + result.ValidatedWireResponse.Compliance.ErrorCode;
                            param.Add("ErrorCode", result.ValidatedWireResponse.Compliance.ErrorCode.ToString());
                        }
                        else
                        {
                            CodeErrorMsj = "Compliance: " + result.ValidatedWireResponse.Compliance.ValidResult;
                        }
                        Analytics.TrackEvent(TAG + "-ValidateWireTransferDetails", param);
                        ShowValidateScreen = true;
                        MessageBrokeRule = result.ValidatedWireResponse.Compliance.UserErrorMessage;
                        IsErrorPage = true;
                        GoToPage = "AboutPage";

                    }
                    else if (result.ValidatedWireResponse.Compliance.ValidResult == 1)
                    {

                        // Compliance 1 sets the validation flags but hides the screen and clears
                        // the message, so only CodeErrorMsj records it.
                        param.Add("Type", "Compliance");
                        param.Add("ValidResult", "" + result.ValidatedWireResponse.Compliance.ValidResult);
                        AppShell.FromValidate = true;
                        AppShell.Level = 2;

                        if (result.ValidatedWireResponse.Compliance.ErrorCode != null)
                        {
                            CodeErrorMsj = "Compliance: " + result.ValidatedWireResponse.Compliance.ErrorCode;
                            param.Add("ErrorCode", result.ValidatedWireResponse.Compliance.ErrorCode.ToString());
                        }
                        else
                        {
                            CodeErrorMsj = "Compliance: " + result.ValidatedWireResponse.Compliance.ValidResult;
                        }
                        Analytics.TrackEvent(TAG + "-ValidateWireTransferDetails", param);
                        ShowValidateScreen = false;

                        MessageBrokeRule = string.Empty;
                    }
                }
            }
            catch (ApiException ex)
            {
                // Only ApiException is caught here. Any other exception leaves the method, and the
                // finally still hides the loading dialog.
                Crashes.TrackError(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Validates before a shortcut send and returns whether sending may continue. The
        /// validation output is stored in GlobalValues.WireValidateOutput, and the checks run
        /// integrity, then accumulators, then compliance, returning early at the first failure.
        /// Compliance 1 can push a sender-info page and return false. Exceptions other than
        /// ApiException reach the catch in PostWire.
        /// </summary>
        public async Task<bool> ValidateWireTransferForShortCut()
        {
            bool returnCanContinue = true;

            try
            {
                // Starts with the screen hidden, so a passing validation leaves nothing on
                // display.
                ShowValidateScreen = false;

                // Reloads the row, because the result 2 routing below reads TranTypeId.
                Guid prepId = Guid.Parse($"{Preferences.Get("PreparationId", "")}");
                TransactionFlow sqlData = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
                SqlData = sqlData;

                string access_token = Preferences.Get("BearerToken", "");
                string PreparationId = Preferences.Get("PreparationId", "");
                var lang = Preferences.Get("Language", "en-MX") == "en-US";

                WireValidateOutput result = await RestApiClient.WireApiService.PostWireValidate("YOUR_SUBSCRIPTION_KEY",
                    access_token, new WireValidateInput { PreparationId = PreparationId }, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish, "2");


                // A null response is treated as a blocking error with the null-response message.
                if (result != null)
                {
                    AppShell.FromValidate = false;
                    AppShell.Level = null;
                    ShowValidateScreen = false;
                    returnCanContinue = true;
                    IsChoice = false;
                    DeleteCheckpoint = false;
                    // Kept for the sender-info pages. It is cleared again when compliance needs
                    // nothing.
                    GlobalValues.WireValidateOutput = result;
                    switch (result.IntegrityAndConsistency.ValidResult)
                    {
                        case 0:
                            break;

                        default:
                            // Any non-zero integrity result blocks the send. It uses the same
                            // routing as ValidateWireTransfer, then hides the loading dialog and
                            // returns false.
                            AppShell.FromValidate = true;
                            AppShell.Level = 2;
                            CodeErrorMsj = "Integrity And Consistency: " + result.IntegrityAndConsistency.ErrorCode;
                            ShowValidateScreen = true;
                            returnCanContinue = false;
                            MessageBrokeRule = result.IntegrityAndConsistency.UserErrorMessage;


                            switch (result.IntegrityAndConsistency.ValidResult)
                            {

                                case 6:
                                    break;

                                case 1:
                                    IsErrorPage = false;
                                    if (result.IntegrityAndConsistency.ErrorCode == "10794")
                                    {
                                        GoToPage = "CashPickupHomeDeliveryPage";
                                    }
                                    else
                                    {
                                        DeleteCheckpoint = false;
                                        GoToPage = "SendMoneyPage";
                                    }
                                    break;

                                case 2:
                                    IsErrorPage = false;
                                    if (result.IntegrityAndConsistency.ErrorCode == "10824"
                                        || result.IntegrityAndConsistency.ErrorCode == "10825"
                                        || SqlData.TranTypeId != (int)PaymentWayEnum.CashPickup)
                                    {
                                        GoToPage = "RecipientBankPage";
                                    }
                                    else
                                    {
                                        GoToPage = "CashPickupHomeDeliveryPage";
                                    }
                                    break;

                                case 3:
                                    IsErrorPage = false;
                                    GoToPage = "CashPickupHomeDeliveryPage";
                                    break;

                                case 4:
                                    IsErrorPage = false;
                                    if (result.IntegrityAndConsistency.ErrorCode == "10813"
                                        || result.IntegrityAndConsistency.ErrorCode == "10814"
                                        || result.IntegrityAndConsistency.ErrorCode == "10815")
                                    {
                                        GoToPage = "EditRecipientNamePage";
                                    }
                                    else
                                    {
                                        GoToPage = "RecipientAdditionalInfoPage";
                                    }
                                    break;


                                case 5:
                                    IsErrorPage = false;
                                    GoToPage = "SelectPaymentMethod";
                                    break;

                                case 7:
                                    IsErrorPage = false;
                                    DeleteCheckpoint = true;
                                    GoToPage = "SendMoneyPage";
                                    break;

                                case 8:
                                case 500:
                                    IsErrorPage = true;
                                    GoToPage = "AboutPage";
                                    break;
                            }

                            UserDialogs.Instance.HideLoading();

                            return returnCanContinue;
                    }

                    // Any non-zero accumulator result blocks the send. Result 2 adds the available
                    // amount and the payer-or-amount choice.
                    switch (result.Accumulators.ValidResult)
                    {
                        case 0:
                            break;

                        default:

                            AppShell.FromValidate = true;
                            AppShell.Level = 2;
                            CodeErrorMsj = "Accumulators: " + result.Accumulators.ValidResult;
                            ShowValidateScreen = true;
                            returnCanContinue = false;
                            MessageBrokeRule = result.Accumulators.MessageToShow;

                            switch (result.Accumulators.ValidResult)
                            {
                                case 1:
                                    IsErrorPage = false;
                                    GoToPage = "CashPickupHomeDeliveryPage";
                                    break;

                                case 2:
                                    IsChoice = true;
                                    IsErrorPage = false;
                                    AvailableAmount = result.Accumulators.AvailableAmount;
                                    GoToPage = "CashPickupHomeDeliveryPage";
                                    break;
                            }
                            UserDialogs.Instance.HideLoading();

                            return returnCanContinue;
                    }
                    // A compliance value other than 0, 1 or 500 matches no case, so the method
                    // returns true.
                    switch (result.Compliance.ValidResult)
                    {
                        // Nothing is pending, so the stored output is cleared and the send
                        // continues.
                        case 0:
                            GlobalValues.WireValidateOutput = null;
                            ShowValidateScreen = false;
                            returnCanContinue = true;
                            break;


                        case 1:

                            // Compliance 1 always sets the validation flags. The send stops only
                            // if the sender still owes one of the items checked below.
                            AppShell.FromValidate = true;
                            AppShell.Level = 2;

                            if (result.Compliance.ErrorCode != null)
                            {
                                CodeErrorMsj = "Compliance: " + result.Compliance.ErrorCode;
                            }
                            else
                            {
                                CodeErrorMsj = "Compliance: " + result.Compliance.ValidResult;
                            }
                            // Compliance 1 shows no rule message. Only CodeErrorMsj records it.
                            MessageBrokeRule = string.Empty;

                            // ValidResult = 1
                            if ((result.Compliance.RequiereIncomeVerif != null && result.Compliance.RequiereIncomeVerif.Value) ||
                                ((result.Compliance.RequierePhotoId != null && result.Compliance.RequierePhotoId.Value && string.IsNullOrEmpty(result.Compliance.PhotoIdInfo))
                                    && (result.Compliance.PhotoIdRecordId == null || result.Compliance.PhotoIdRecordId <= 0)) ||
                                (result.Compliance.RequiereSs != null && result.Compliance.RequiereSs.Value) ||
                                (result.Compliance.RequireDob != null && result.Compliance.RequireDob.Value) ||
                                (result.Compliance.RequireNationality != null && result.Compliance.RequireNationality.Value) ||
                                (result.Compliance.RequireWireAddInfo != null && result.Compliance.RequireWireAddInfo.Value)
                                )
                            {
                                // Page order. First, a photo image is required, ID details exist
                                // and there is no positive record id. Next, a photo ID is required
                                // with no details and no record. Then additional wire info, then
                                // income verification. This first branch needs the outer check to
                                // pass on another flag: for example, RequiereSs true together with
                                // RequirePhotoIdImage, PhotoIdInfo set and a null record id opens
                                // page one.
                                if (result.Compliance.RequirePhotoIdImage != null && result.Compliance.RequirePhotoIdImage.Value
                                    && !string.IsNullOrEmpty(result.Compliance.PhotoIdInfo)
                                    && (result.Compliance.PhotoIdRecordId == null || result.Compliance.PhotoIdRecordId <= 0))
                                {
                                    returnCanContinue = false;
                                    AppShell.RequireSendIdInfo = true;
                                    await Navigation.PushAsync(new SenderAdditionalInfoOnePage());
                                }
                                else if (result.Compliance.RequierePhotoId != null && result.Compliance.RequierePhotoId.Value
                                        && string.IsNullOrEmpty(result.Compliance.PhotoIdInfo)
                                    && (result.Compliance.PhotoIdRecordId == null || result.Compliance.PhotoIdRecordId <= 0))
                                {
                                    // The photo ID is required but neither its details nor a
                                    // stored record exist, so the ID page opens with
                                    // RequireSendIdInfo set.
                                    returnCanContinue = false;
                                    AppShell.RequireSendIdInfo = true;
                                    await Navigation.PushAsync(new SenderAdditionalInfoOnePage());
                                }
                                else if (result.Compliance.RequireWireAddInfo != null && result.Compliance.RequireWireAddInfo.Value)
                                {
                                    // A fresh AdditionalInfoInput starts collecting the extra wire
                                    // data.
                                    GlobalValues.AdditionalInfoInput = new AdditionalInfoInput();
                                    AppShell.RequireSendIdInfo = false;
                                    returnCanContinue = false;
                                    await Navigation.PushAsync(new SenderAdditionalInfoTwoPage(false));
                                }
                                else if (result.Compliance.RequiereIncomeVerif != null && result.Compliance.RequiereIncomeVerif.Value)
                                {
                                    // Income verification opens its own page, and the ID flag is
                                    // turned off.
                                    AppShell.RequireSendIdInfo = false;
                                    returnCanContinue = false;
                                    await Navigation.PushAsync(new SenderAdditionalInfoFivePage());
                                }
                                else
                                {
                                    // Social security, birth date or nationality alone: the ID page asks for
                                    // the birth date and goes on to the social security page.
                                    returnCanContinue = false;
                                    AppShell.RequireSendIdInfo = true;
                                    await Navigation.PushAsync(new SenderAdditionalInfoOnePage());
                                }
                            }
                            else
                            {
                                // Compliance 1 with nothing missing from the sender lets the send
                                // continue.
                                GlobalValues.WireValidateOutput = null;
                                ShowValidateScreen = false;
                                returnCanContinue = true;
                            }
                            break;

                        // Compliance 500 is terminal. It shows the error screen, returns false and
                        // routes to AboutPage.
                        case 500:
                            if (result.Compliance.ErrorCode != null)
                            {
                                CodeErrorMsj = "Compliance: " + result.Compliance.ErrorCode;
                            }
                            else
                            {
                                CodeErrorMsj = "Compliance: " + result.Compliance.ValidResult;
                            }
                            ShowValidateScreen = true;
                            returnCanContinue = false;
                            MessageBrokeRule = result.Compliance.UserErrorMessage;
                            IsErrorPage = true;
                            GoToPage = "AboutPage";
                            UserDialogs.Instance.HideLoading();
                            break;
                    }

                }
                else
                {
                    // This else belongs to the null-response check.
                    IsErrorPage = true;
                    ShowValidateScreen = true;
                    returnCanContinue = false;
                    UserDialogs.Instance.HideLoading();
                    MessageBrokeRule = AppResources.Response_null;
                }

            }
            catch (ApiException ex)
            {
                // An API failure blocks the send and shows the response body as the rule message.
                Crashes.TrackError(ex);
                IsErrorPage = true;
                ShowValidateScreen = true;
                MessageBrokeRule = ex.Content;
                UserDialogs.Instance.HideLoading();
                return false;
            }

            // Also reached after compliance 0, 1 or 500, or any other compliance value, since the
            // compliance switch does not return.
            return returnCanContinue;

        }

        /// <summary>
        /// Opens the amount popup with the current amounts, the destination flag, the currency and
        /// the accumulator limit, then waits for the popup to close.
        /// </summary>
        public async void ChangeAmount()
        {
            await Navigation.ShowPopupAsync(popup: new AmountPopup(SqlData.OriAmount,
                SqlData.DestAmount,
                GlobalValues.DestinyFlag,
                SqlData.DestCurrency,
                AvailableAmount));

            // Reloads the row after the popup closes, so amounts stored while it was open are
            // picked up.
            Guid prepId = Guid.Parse($"{Preferences.Get("PreparationId", "")}");
            TransactionFlow sqlData = await App.TransactionFlowDatabase.Get(x => x.PreparationId == prepId);
            SqlData = sqlData;
        }
    }
}

/*
 * Describes one money transfer as JSON provides it: legal entity, dates, origin and destination,
 * amounts and charges, receiver, payer and branch or deposit account, sender and payment method,
 * disclaimers, status, receipt link and delivery style. Dates stay as text, the amount fields from
 * OriAmount to DestAmount are typed object, and ids, counts and status codes are long. FromJson
 * and the ToJson extension both go through this namespace's Converter.Settings, and the nested
 * Style type is filled from the style object.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Globalization;

namespace BeldaRo.Data.Senders.TransactionDetailOutput
{
    public partial class TransactionDetailOutput
    {
        /// <summary>
        /// Like every long in this model, non-nullable: a missing key reads 0, while a JSON null
        /// makes FromJson throw.
        /// </summary>
        [JsonProperty("webAgentyUserLanguageId")]
        public long WebAgentyUserLanguageId { get; set; }

        [JsonProperty("messageToShow")]
        public string MessageToShow { get; set; }

        [JsonProperty("legalEntityName")]
        public string LegalEntityName { get; set; }

        [JsonProperty("legalEntityAddress")]
        public string LegalEntityAddress { get; set; }

        [JsonProperty("leCity")]
        public string LeCity { get; set; }

        [JsonProperty("leState")]
        public string LeState { get; set; }

        [JsonProperty("leZip")]
        public string LeZip { get; set; }

        [JsonProperty("leCustomerPhoneNumber")]
        public string LeCustomerPhoneNumber { get; set; }

        [JsonProperty("pinNumber")]
        public string PinNumber { get; set; }

        /// <summary>
        /// Kept as raw text. DateParseHandling.None stops the reader from turning date-like strings
        /// into DateTime first, so the exact format sent survives, and WireAvailableDate and
        /// ReviewDate behave the same.
        /// </summary>
        [JsonProperty("wireDatetime")]
        public string WireDatetime { get; set; }

        [JsonProperty("wireAvailableDate")]
        public string WireAvailableDate { get; set; }

        [JsonProperty("stateFrom")]
        public string StateFrom { get; set; }

        [JsonProperty("countryFrom")]
        public string CountryFrom { get; set; }

        [JsonProperty("destCountry")]
        public string DestCountry { get; set; }

        [JsonProperty("destCountryAbbreviation")]
        public string DestCountryAbbreviation { get; set; }

        /// <summary>
        /// Typed object, so the value keeps its JSON type: 25 becomes a boxed long, 25.5 a boxed
        /// double, "25.50" a string, and null stays null. The other amounts through DestAmount work
        /// the same, so check the runtime type before arithmetic.
        /// </summary>
        [JsonProperty("oriAmount")]
        public object OriAmount { get; set; }

        [JsonProperty("oriCurrency")]
        public string OriCurrency { get; set; }

        [JsonProperty("totalCharges")]
        public object TotalCharges { get; set; }

        [JsonProperty("discountAmount")]
        public object DiscountAmount { get; set; }

        [JsonProperty("promoCode")]
        public string PromoCode { get; set; }

        [JsonProperty("wireStateFee")]
        public object WireStateFee { get; set; }

        [JsonProperty("wireTotalAmount")]
        public object WireTotalAmount { get; set; }

        [JsonProperty("destAmount")]
        public object DestAmount { get; set; }

        [JsonProperty("destCurrency")]
        public string DestCurrency { get; set; }

        [JsonProperty("exRateLine")]
        public string ExRateLine { get; set; }

        [JsonProperty("rcvFullName")]
        public string RcvFullName { get; set; }

        [JsonProperty("rcvPhone")]
        public string RcvPhone { get; set; }

        [JsonProperty("rcvAddress")]
        public string RcvAddress { get; set; }

        [JsonProperty("rcvCity")]
        public string RcvCity { get; set; }

        [JsonProperty("rcvState")]
        public string RcvState { get; set; }

        [JsonProperty("rcvCountry")]
        public string RcvCountry { get; set; }

        [JsonProperty("rcvZip")]
        public string RcvZip { get; set; }

        [JsonProperty("payerCode")]
        public string PayerCode { get; set; }

        [JsonProperty("payerName")]
        public string PayerName { get; set; }

        [JsonProperty("transactionTypeDesc")]
        public string TransactionTypeDesc { get; set; }

        [JsonProperty("deliveryMethod")]
        public string DeliveryMethod { get; set; }

        [JsonProperty("branchName")]
        public string BranchName { get; set; }

        [JsonProperty("brAddress")]
        public string BrAddress { get; set; }

        [JsonProperty("branchHours")]
        public string BranchHours { get; set; }

        [JsonProperty("deptBankName")]
        public string DeptBankName { get; set; }

        /// <summary>
        /// A string, so an account number sent as text keeps any leading zeros.
        /// </summary>
        [JsonProperty("deptAccountNumber")]
        public string DeptAccountNumber { get; set; }

        [JsonProperty("deptAdditionalInfo")]
        public string DeptAdditionalInfo { get; set; }

        [JsonProperty("sndFullName")]
        public string SndFullName { get; set; }

        [JsonProperty("sndPhone")]
        public string SndPhone { get; set; }

        [JsonProperty("sndAddress")]
        public string SndAddress { get; set; }

        [JsonProperty("sndCity")]
        public string SndCity { get; set; }

        [JsonProperty("sndState")]
        public string SndState { get; set; }

        [JsonProperty("sndZip")]
        public string SndZip { get; set; }

        [JsonProperty("sndCountry")]
        public string SndCountry { get; set; }

        /// <summary>
        /// Kept as two separate longs; nothing here combines the points value with its sign field.
        /// </summary>
        [JsonProperty("wirePoints")]
        public long WirePoints { get; set; }

        [JsonProperty("wirePointsSign")]
        public long WirePointsSign { get; set; }

        [JsonProperty("senderPaymentMethodName")]
        public string SenderPaymentMethodName { get; set; }

        [JsonProperty("sndPaymentAccountType")]
        public string SndPaymentAccountType { get; set; }

        [JsonProperty("sndPaymentAccountNumber")]
        public string SndPaymentAccountNumber { get; set; }

        /// <summary>
        /// The attribute keeps the upper-case HTM key exactly, while the property is named with
        /// Htm.
        /// </summary>
        [JsonProperty("wireRcptDisclaimerHTM")]
        public string WireRcptDisclaimerHtm { get; set; }

        [JsonProperty("wireReceiptCommonDisclaimer")]
        public string WireReceiptCommonDisclaimer { get; set; }

        [JsonProperty("instructionsToReceiver")]
        public string InstructionsToReceiver { get; set; }

        [JsonProperty("tranTypeId")]
        public long TranTypeId { get; set; }

        [JsonProperty("deliveryMethodCode")]
        public string DeliveryMethodCode { get; set; }

        [JsonProperty("bankAccountTypeName")]
        public string BankAccountTypeName { get; set; }

        [JsonProperty("bankDeptBranchCode")]
        public string BankDeptBranchCode { get; set; }

        [JsonProperty("cpf")]
        public string Cpf { get; set; }

        [JsonProperty("agPayerRcvIdTypeRecordName")]
        public string AgPayerRcvIdTypeRecordName { get; set; }

        [JsonProperty("rcvIdNumber")]
        public string RcvIdNumber { get; set; }

        /// <summary>
        /// A numeric status code. WebAgentWireStatusDesc carries its text as sent, and nothing here
        /// links the two.
        /// </summary>
        [JsonProperty("webAgentWireStatus")]
        public long WebAgentWireStatus { get; set; }

        [JsonProperty("webAgentWireStatusDesc")]
        public string WebAgentWireStatusDesc { get; set; }

        [JsonProperty("receiptUrl")]
        public string ReceiptUrl { get; set; }

        /// <summary>
        /// Nullable Int32, unlike Style.StyleId below, which is a non-nullable long, so a null here
        /// is kept and a missing key reads null.
        /// </summary>
        [JsonProperty("styleId")]
        public Int32? StyleId { get; set; }

        /// <summary>
        /// Resolves to this namespace's Style, not BeldaRo.Data.Senders.Style, because the nearer
        /// namespace wins.
        /// </summary>
        [JsonProperty("style")]
        public Style Style { get; set; }

        /// <summary>
        /// Unlike the object-typed amounts, a plain long that reads 0 when absent; Taxes is the
        /// same.
        /// </summary>
        [JsonProperty("fees")]
        public long Fees { get; set; }

        [JsonProperty("taxes")]
        public long Taxes { get; set; }

        [JsonProperty("reviewDate")]
        public string ReviewDate { get; set; }

        [JsonProperty("payerLogoUrl")]
        public string PayerLogoUrl { get; set; }
    }

    public partial class Style
    {
        /// <summary>
        /// Non-nullable long, so a style object without this key reads 0.
        /// </summary>
        [JsonProperty("styleId")]
        public long StyleId { get; set; }

        [JsonProperty("styleName")]
        public string StyleName { get; set; }

        [JsonProperty("paymentMethodTxt")]
        public string PaymentMethodTxt { get; set; }

        [JsonProperty("deliveryTxt")]
        public string DeliveryTxt { get; set; }

        /// <summary>
        /// A long, not a bool, so values other than 0 and 1 are kept as sent.
        /// </summary>
        [JsonProperty("styleAvailable")]
        public long StyleAvailable { get; set; }

        [JsonProperty("isDefault")]
        public bool IsDefault { get; set; }
    }
}
namespace BeldaRo.Data.Senders.TransactionDetailOutput
{
    using System;
    using Newtonsoft.Json;

    public partial class TransactionDetailOutput
    {
        /// <summary>
        /// A JSON null literal yields null, while malformed JSON or a token that cannot fit a
        /// property, such as text in a long field, throws a Newtonsoft exception.
        /// </summary>
        public static TransactionDetailOutput FromJson(string json) => JsonConvert.DeserializeObject<TransactionDetailOutput>(json, BeldaRo.Data.Senders.TransactionDetailOutput.Converter.Settings);
    }
    /// <summary>
    /// The class name repeats in each payload namespace; ToJson binds by the argument type, so this
    /// namespace must be in scope.
    /// </summary>
    public static class Serialize
    {
        /// <summary>
        /// Writes nulls too, as NullValueHandling stays at its default; object amounts are written
        /// back in whatever type they were read as.
        /// </summary>
        public static string ToJson(this TransactionDetailOutput self) => JsonConvert.SerializeObject(self, BeldaRo.Data.Senders.TransactionDetailOutput.Converter.Settings);
    }
    internal static class Converter
    {
        /// <summary>
        /// DateParseHandling.None is what keeps the string date fields verbatim; the ISO converter
        /// only matters for DateTime properties, and this model declares none.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters =
            {
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            },
        };
    }
}

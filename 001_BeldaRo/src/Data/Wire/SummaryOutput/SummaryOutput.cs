/*
 * Models a transaction summary read from JSON. Most amounts and IDs are typed as object, so
 * whatever number, string or null the reply holds is kept as read. TotalAmmount adds OriAmount,
 * FeeAmount and StateTax by turning each into text and parsing it back. On failure it reports the
 * exception to App Center Crashes and returns DestAmount instead. FromJson and ToJson go through
 * Converter.Settings.
 */
using System;
using System.Globalization;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BeldaRo.Data.Wire.SummaryOutput
{
   public partial class SummaryOutput
{
    [JsonProperty("preparationId")]
    public string PreparationId { get; set; }

    /// <summary>
    /// Object-typed members take whatever JSON token arrives: integers become long, fractions
    /// double, text string, null null, and nested values JObject or JArray. Callers must check the
    /// runtime type.
    /// </summary>
    [JsonProperty("webAgentUserId")]
    public object WebAgentUserId { get; set; }

    [JsonProperty("channelId")]
    public object ChannelId { get; set; }

    [JsonProperty("senderId")]
    public object SenderId { get; set; }

    [JsonProperty("sameSenderId")]
    public object SameSenderId { get; set; }

    [JsonProperty("acumLoyaltyPoints")]
    public bool AcumLoyaltyPoints { get; set; }

    [JsonProperty("agSenderCode")]
    public string AgSenderCode { get; set; }

    [JsonProperty("agSenderId")]
    public object AgSenderId { get; set; }

    /// <summary>
    /// TotalAmmount reads this with ToString(), and a null here as 0.
    /// </summary>
    [JsonProperty("oriAmount")]
    public object OriAmount { get; set; }

    [JsonProperty("destCountry")]
    public string DestCountry { get; set; }

    [JsonProperty("destCountryAbbr")]
    public string DestCountryAbbr { get; set; }

    [JsonProperty("destCurrency")]
    public string DestCurrency { get; set; }

    /// <summary>
    /// Unlike the other amounts, this is a double, so a missing key reads as 0 and a JSON null
    /// throws.
    /// </summary>
    [JsonProperty("fxamount")]
    public double Fxamount { get; set; }

    /// <summary>
    /// TotalAmmount returns this value as-is when summing fails, so it can be a long, double,
    /// string or null.
    /// </summary>
    [JsonProperty("destAmount")]
    public object DestAmount { get; set; }

    /// <summary>
    /// Second addend of TotalAmmount; a null here counts as 0.
    /// </summary>
    [JsonProperty("feeAmount")]
    public object FeeAmount { get; set; }

    /// <summary>
    /// Third addend of TotalAmmount, with the same null-as-0 rule.
    /// </summary>
    [JsonProperty("stateTax")]
    public object StateTax { get; set; }

    [JsonProperty("sndCommissionAmount")]
    public object SndCommissionAmount { get; set; }

    [JsonProperty("feePlanId")]
    public object FeePlanId { get; set; }

    [JsonProperty("commPlanId")]
    public object CommPlanId { get; set; }

    [JsonProperty("ratePlanId")]
    public object RatePlanId { get; set; }

    [JsonProperty("fxdif")]
    public object Fxdif { get; set; }

    [JsonProperty("fxshareId")]
    public object FxshareId { get; set; }

    [JsonProperty("fxpointsAdded")]
    public object FxpointsAdded { get; set; }

    [JsonProperty("fxchangeCost")]
    public object FxchangeCost { get; set; }

    [JsonProperty("fxcostApplyTo")]
    public string FxcostApplyTo { get; set; }

    [JsonProperty("crmpromotionId")]
    public object CrmpromotionId { get; set; }

    [JsonProperty("discountAmount")]
    public object DiscountAmount { get; set; }

    [JsonProperty("promoCostToCompany")]
    public object PromoCostToCompany { get; set; }

    [JsonProperty("promoCostToAgent")]
    public object PromoCostToAgent { get; set; }

    [JsonProperty("promoCostToPayer")]
    public object PromoCostToPayer { get; set; }

    [JsonProperty("wiresAlreadyCountGuid")]
    public object WiresAlreadyCountGuid { get; set; }

    [JsonProperty("senderPromoUniqueKey")]
    public string SenderPromoUniqueKey { get; set; }

    [JsonProperty("wirePoints")]
    public object WirePoints { get; set; }

    [JsonProperty("wirePointsSign")]
    public object WirePointsSign { get; set; }

    [JsonProperty("complianceHitsFound")]
    public bool ComplianceHitsFound { get; set; }

    /// <summary>
    /// The IsoDateTimeConverter parses this, so an ISO string without an offset gets offset zero. A
    /// missing key leaves default(DateTimeOffset), and a null throws.
    /// </summary>
    [JsonProperty("created")]
    public DateTimeOffset Created { get; set; }

    [JsonProperty("agPayerIdRequirementId")]
    public object AgPayerIdRequirementId { get; set; }

    [JsonProperty("wireReplacementType")]
    public object WireReplacementType { get; set; }

    [JsonProperty("replacedControl")]
    public object ReplacedControl { get; set; }

    [JsonProperty("electronic1025")]
    public bool Electronic1025 { get; set; }

    [JsonProperty("fxpayerCode")]
    public object FxpayerCode { get; set; }

    [JsonProperty("legalEntityCode")]
    public string LegalEntityCode { get; set; }

    [JsonProperty("otherChg")]
    public object OtherChg { get; set; }

    [JsonProperty("creditLimitCheckResult")]
    public object CreditLimitCheckResult { get; set; }

    [JsonProperty("deviceFingerprint")]
    public object DeviceFingerprint { get; set; }

    [JsonProperty("ipdetectedState")]
    public string IpdetectedState { get; set; }

    [JsonProperty("wireIpaddress")]
    public string WireIpaddress { get; set; }

    [JsonProperty("complianceGuidId")]
    public string ComplianceGuidId { get; set; }

    [JsonProperty("senderPaymentMethodId")]
    public object SenderPaymentMethodId { get; set; }

    [JsonProperty("partnerId")]
    public object PartnerId { get; set; }

    [JsonProperty("tranTypeId")]
    public object TranTypeId { get; set; }

    [JsonProperty("deliveryType")]
    public string DeliveryType { get; set; }

    [JsonProperty("styleId")]
    public object StyleId { get; set; }

    [JsonProperty("oriCountryAbbr")]
    public string OriCountryAbbr { get; set; }

    [JsonProperty("oriCurrency")]
    public string OriCurrency { get; set; }

    [JsonProperty("oriStateAbbr")]
    public string OriStateAbbr { get; set; }

    [JsonProperty("receiverBankAccountId")]
    public object ReceiverBankAccountId { get; set; }

    [JsonProperty("agPayerId")]
    public object AgPayerId { get; set; }

    [JsonProperty("agPayerCode")]
    public string AgPayerCode { get; set; }

    [JsonProperty("receiverId")]
    public object ReceiverId { get; set; }

    [JsonProperty("destState")]
    public string DestState { get; set; }

    [JsonProperty("destCity")]
    public string DestCity { get; set; }

    [JsonProperty("promoCode")]
    public object PromoCode { get; set; }

    [JsonProperty("branchId")]
    public object BranchId { get; set; }

    [JsonProperty("userPaymentMethodId")]
    public object UserPaymentMethodId { get; set; }

    /// <summary>
    /// JsonIgnore leaves the total out of ToJson output and ignores any such key when reading.
    /// </summary>
    [JsonIgnore]
    public object TotalAmmount
    {
        // Example: OriAmount 100 as a long, FeeAmount 4.99 and StateTax null read as 100, 4.99 and
        // 0, giving a double 104.99 boxed as object. A bool or nested object part also fails to
        // parse and goes to the catch.
        get
        {
            // A null part counts as 0; text that is not a number gives FormatException.
            // Double.Parse reads with the current culture.
            try
            {
                return Double.Parse((OriAmount ?? 0).ToString())+ Double.Parse((FeeAmount ?? 0).ToString()) + Double.Parse((StateTax ?? 0).ToString());
            }
            catch (Exception e)
            {
                // Any exception from the three parses is reported, and then DestAmount is returned
                // unchanged instead of a double.
                Crashes.TrackError(e);
                return DestAmount;
            }
        }
        // Assignments are discarded; the total is recomputed on every read.
        set { }
    }
}

public partial class SummaryOutput
{
    /// <summary>
    /// Malformed JSON throws, and the literal null returns null.
    /// </summary>
    public static SummaryOutput FromJson(string json) => JsonConvert.DeserializeObject<SummaryOutput>(json, BeldaRo.Data.Wire.SummaryOutput.Converter.Settings);
}

public static class Serialize
{
    /// <summary>
    /// Writes every member except TotalAmmount, with null object members written as explicit nulls.
    /// </summary>
    public static string ToJson(this SummaryOutput self) => JsonConvert.SerializeObject(self, BeldaRo.Data.Wire.SummaryOutput.Converter.Settings);
}

internal static class Converter
{
    /// <summary>
    /// DateParseHandling.None matters here because many members are object: a date-looking string
    /// stays a string instead of becoming a DateTime.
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

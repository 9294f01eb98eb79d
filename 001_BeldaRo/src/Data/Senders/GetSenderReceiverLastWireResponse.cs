/*
 * Holds a sender's previous wire as plain settable properties with no serialization attributes:
 * amounts, currencies and rates, fee, commission, rate and promotion plan figures, compliance and
 * device details, and origin and destination places. Nothing here computes or checks a value; each
 * property keeps exactly what was assigned.
 */
using System;

namespace BeldaRo.Data.Senders
{
    /// <summary>
    /// Value-type properties left unset read as 0, false or DateTime.MinValue, so a zero id or
    /// amount cannot be told apart from one that was never filled in.
    /// </summary>
    public class GetSenderReceiverLastWireResponse
    {
        public string preparationId { get; set; }
        public int webAgentUserId { get; set; }
        public int channelId { get; set; }
        public int senderId { get; set; }
        public int sameSenderId { get; set; }
        public bool acumLoyaltyPoints { get; set; }
        public string agSenderCode { get; set; }
        public int agSenderId { get; set; }
        /// <summary>
        /// Amounts are double values set and read as is; no rounding or currency scale is applied
        /// in this class.
        /// </summary>
        public double oriAmount { get; set; }
        public string destCountry { get; set; }
        public string destCurrency { get; set; }
        public double fxamount { get; set; }
        public double destAmount { get; set; }
        public double feeAmount { get; set; }
        public double stateTax { get; set; }
        public double sndCommissionAmount { get; set; }
        public int feePlanId { get; set; }
        public int commPlanId { get; set; }
        public int ratePlanId { get; set; }
        public double fxdif { get; set; }
        public int fxshareId { get; set; }
        public double fxpointsAdded { get; set; }
        public double fxchangeCost { get; set; }
        public string fxcostApplyTo { get; set; }
        public int crmpromotionId { get; set; }
        public double discountAmount { get; set; }
        public double promoCostToCompany { get; set; }
        public double promoCostToAgent { get; set; }
        public double promoCostToPayer { get; set; }
        /// <summary>
        /// Nullable, so a missing GUID stays null and is not confused with Guid.Empty;
        /// complianceGuidId works the same way.
        /// </summary>
        public Guid? wiresAlreadyCountGuid { get; set; }
        public string senderPromoUniqueKey { get; set; }
        public int wirePoints { get; set; }
        public int wirePointsSign { get; set; }
        public bool complianceHitsFound { get; set; }
        public DateTime created { get; set; }
        public int agPayerIdRequirementId { get; set; }
        public int wireReplacementType { get; set; }
        public int replacedControl { get; set; }
        public bool electronic1025 { get; set; }
        public string fxpayerCode { get; set; }
        public string legalEntityCode { get; set; }
        public double otherChg { get; set; }
        /// <summary>
        /// The only nullable int in this class, so an absent check result is null while every other
        /// int reads 0.
        /// </summary>
        public int? creditLimitCheckResult { get; set; }
        public string deviceFingerprint { get; set; }
        public string ipdetectedState { get; set; }
        public string wireIpaddress { get; set; }
        public Guid? complianceGuidId { get; set; }
        public int senderPaymentMethodId { get; set; }
        public int partnerId { get; set; }
        public int tranTypeId { get; set; }
        public string deliveryType { get; set; }
        public int styleId { get; set; }
        public string oriCountryAbbr { get; set; }
        public string oriCurrency { get; set; }
        public string oriStateAbbr { get; set; }
        public string destState { get; set; }
        public string destCity { get; set; }
        public string destCountryAbbr { get; set; }
    }
}

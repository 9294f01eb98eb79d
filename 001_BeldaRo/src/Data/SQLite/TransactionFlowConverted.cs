/*
 * Carries the same transaction-flow values as TransactionFlow, with sender, recipient and bank
 * selections as typed objects and no storage attributes. DeliveryMethod is not stored; it derives
 * a label from TranTypeId and DeliveryType each time it is read.
 */
using System;
using BeldaRo.Data.Recipients.RecipientsDetails;
using BeldaRo.Data.Recipients.SavedBankAccountsOutput;
using BeldaRo.Data.Senders.PaymentOption;
using BeldaRo.Data.Senders.SaveProfileOutput;

namespace BeldaRo.Data.SQLite
{
   public class TransactionFlowConverted
    {
        public Guid PreparationId { get; set; }
        public string DestCountryAbbr { get; set; }
        public string DestCountry { get; set; }
        public int TranTypeId { get; set; }
        public long StyleId { get; set; }
        public string DeliveryType { get; set; }
        public double OriAmount { get; set; }
        public string BranchId { get; set; }
        public string OriCurrency { get; set; }
        public double DestAmount { get; set; }
        public string DestCurrency { get; set; }
        public string DestState { get; set; }
        public string DestCity { get; set; }
        public bool IsBetterRate { get; set; }
        public string AgPayerCode { get; set; }
        public string AgPayerId { get; set; }
        public SaveProfileOutput SenderInfo { get; set; }
        public RecipientsDetails RecipientInfo { get; set; }
        public SavedBankAccountsOutput RecipientSelectedBank { get; set; }
        public PaymentOption SenderSelectedBank { get; set; }
        public double TotalAmount { get; set; }
        /// <summary>
        /// The checks run in order, so TranTypeId 3 gives Bank Deposit even when DeliveryType is W.
        /// Cash PickUp needs both the CashPickup value and an exact, case-sensitive W. A lower-case
        /// w, a null DeliveryType or any other type id falls through to Home Delivery.
        /// </summary>
        public string DeliveryMethod
        {
            get
            {
                if (TranTypeId == 3)
                {
                    return "Bank Deposit";
                }
                if (TranTypeId == (int)PaymentWayEnum.CashPickup && DeliveryType == "W")
                {
                    return "Cash PickUp";
                }

                return "Home Delivery";
            }
            // Assignments are discarded, so the value always follows the current TranTypeId and
            // DeliveryType.
            set { }
        }

        public string OriStateAbbr { get; set; }
        public int SenderPaymentMethodId { get; set; }
    }
}

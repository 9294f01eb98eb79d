/*
 * Defines one SQLite table row per PreparationId for a transaction flow. Sender and recipient info
 * and both selected banks are stored as plain strings, while TransactionFlowConverted gives the
 * same names object types. DOB, DefaultBranchId and the two recipient additional-ID fields exist
 * only in this row type.
 */
using System;
using SQLite;

namespace BeldaRo.Data.SQLite
{
   public class TransactionFlow
    {
        /// <summary>
        /// As primary key, a second plain insert with the same Guid violates the key; an
        /// insert-or-replace overwrites the existing row instead.
        /// </summary>
        [PrimaryKey] public Guid PreparationId { get; set; }
        public string DestCountryAbbr { get; set; }
        public int TranTypeId { get; set; }
        public long StyleId { get; set; }
        public string BranchId { get; set; }
        public int DefaultBranchId { get; set; }
        public string DeliveryType { get; set; }
        public double OriAmount { get; set; }
        public string OriCurrency { get; set; }
        public double DestAmount { get; set; }
        public string DestCurrency { get; set; }
        public string DestCountry { get; set; }
        public string DestState { get; set; }
        public string DestCity { get; set; }
        public string AgPayerCode { get; set; }
        public bool IsBetterRate { get; set; }
        public string AgPayerId { get; set; }
        public string SenderInfo { get; set; }
        public string RecipientInfo { get; set; }
        public double TotalAmount { get; set; }
        /// <summary>
        /// Nullable, so a row can be saved with no date of birth and the column holds NULL.
        /// </summary>
        public DateTime? DOB { get; set; }
        public string RecipientAdditionalIdType { get; set; }
        public string RecipientAdditionalIdNumber { get; set; }
        public string RecipientSelectedBank { get; set; }
        public string SenderSelectedBank { get; set; }
        public string OriStateAbbr { get; set; }
        public int SenderPaymentMethodId { get; set; }
    }
}

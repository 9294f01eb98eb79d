// The chosen recipient as the app keeps it in TransactionFlow.RecipientInfo (local JSON only).
namespace BeldaRo.Data.Recipients.RecipientsDetails
{
    public class RecipientsDetails
    {
        public long? RecipientId { get; set; }
        public string FirstName { get; set; }
        public string Last1 { get; set; }
        public string Last2 { get; set; }
        public string FullName { get; set; }
        public string Nickname { get; set; }
        public string NoSecLastName { get; set; }
        public string Country { get; set; }
        public string CountryAbbr { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        public string Zip { get; set; }
        public string Phone { get; set; }
        public string Address { get; set; }
        public string CPF { get; set; }
        public string ImageUrl { get; set; }

        /// <summary>
        /// The wire's destination city and state for cash pickup or home delivery, kept apart
        /// from the recipient's own address.
        /// </summary>
        public string CashHomeCity { get; set; }
        public string CashHomeState { get; set; }

        public bool AddressNotAvailable { get; set; }
    }
}

// Response of POST /recipient/api/recipients/bankAccount.
using Newtonsoft.Json;

namespace BeldaRo.Data.Recipients.NewBankAccountOutput
{
    public class NewBankAccountOutput
    {
        /// <summary>
        /// Sent on to PATCH /wire/api/recipientbankaccount as bankAccountId (a long there).
        /// </summary>
        [JsonProperty("receiverBankAccountId")]
        public long ReceiverBankAccountId { get; set; }
    }
}

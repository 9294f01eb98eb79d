// Response of GET /recipient/api/recipients/requiredfields.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BeldaRo.Data.Recipients.ValidateAdditionalRecipientInfoOutput
{
    /// <summary>
    /// CpfRequired and RecipientIdentificationRequired are plain bools that read false when their
    /// key is missing, and the two lists are then null rather than empty.
    /// </summary>
    public class ValidateAdditionalRecipientInfoOutput
    {
        [JsonProperty("cpfRequired")]
        public bool CpfRequired { get; set; }

        [JsonProperty("recipientIdentificationRequired")]
        public bool RecipientIdentificationRequired { get; set; }

        [JsonProperty("mandatoryFields")]
        public List<MandatoryField> MandatoryFields { get; set; }

        /// <summary>
        /// IdType here is an int, the same type as RecipientDetails.IdType and
        /// RecipientIdTypeNumberInput.DocumentTypeId.
        /// </summary>
        [JsonProperty("identificationTypes")]
        public List<IdentificationType> IdentificationTypes { get; set; }

        /// <summary>
        /// Null when the key is absent, so it must be checked before its fields are read.
        /// </summary>
        [JsonProperty("recipientDetails")]
        public RecipientDetails RecipientDetails { get; set; }

        /// <summary>
        /// Set by the app (payer id or saved account id), not by the server.
        /// </summary>
        [JsonProperty("accountId")]
        public long AccountId { get; set; }
    }

    public class MandatoryField
    {
        /// <summary>
        /// RCVPHONE, RCVADDRESS, RCVSTATE, RCVCITY or RCVZIP.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public class IdentificationType
    {
        [JsonProperty("idType")]
        public int IdType { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }

    /// <summary>
    /// Every field is a string except IdType. The zip maps from the zipCode key, whereas
    /// RecipientUpdateInput sends it as Zip.
    /// </summary>
    public class RecipientDetails
    {
        [JsonProperty("cpf")]
        public string Cpf { get; set; }

        [JsonProperty("idType")]
        public int IdType { get; set; }

        [JsonProperty("idNumber")]
        public string IdNumber { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("zipCode")]
        public string ZipCode { get; set; }
    }
}

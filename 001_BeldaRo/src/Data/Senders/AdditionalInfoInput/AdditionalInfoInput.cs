// Body of POST /senders/api/additionalinfo: the sender's ID and income documents.
using System;
using System.Collections.Generic;
using BeldaRo.Data.ConfigurationStatesOutput;
using BeldaRo.Data.Configuration.CountriesOutput;
using BeldaRo.Data.Senders.IdTypesOutput;
using BeldaRo.Data.Senders.IncomeTypesOutput;
using Newtonsoft.Json;

namespace BeldaRo.Data.Senders.AdditionalInfoInput
{
    public class AdditionalInfoInput
    {
        [JsonProperty("IdIsAvailable")]
        public bool IdIsAvailable { get; set; }

        /// <summary>
        /// A string here, while SelectedIdType keeps the chosen item on the phone; nothing in this
        /// class copies one into the other.
        /// </summary>
        [JsonProperty("IdType")]
        public string IdType { get; set; }

        [JsonProperty("IdTypeDescription")]
        public string IdTypeDescription { get; set; }

        [JsonProperty("IdNumber")]
        public string IdNumber { get; set; }

        [JsonProperty("IdCountry")]
        public string IdCountry { get; set; }

        [JsonProperty("IdState")]
        public string IdState { get; set; }

        /// <summary>
        /// Nullable, so with no expiry it is written as JSON null and otherwise as a Newtonsoft
        /// date string.
        /// </summary>
        [JsonProperty("IdExpirationDate")]
        public DateTime? IdExpirationDate { get; set; }

        [JsonProperty("Ssn")]
        public string Ssn { get; set; }

        [JsonProperty("IsPhotoIdAvailable")]
        public bool IsPhotoIdAvailable { get; set; }

        [JsonProperty("IdentificationImages")]
        public List<IficationImage> IdentificationImages { get; set; }

        [JsonProperty("IsIncomeVerificationAvailable")]
        public bool IsIncomeVerificationAvailable { get; set; }

        /// <summary>
        /// An int, the same type as IncomeTypesOutput.Id, and 0 when unset because it is not
        /// nullable.
        /// </summary>
        [JsonProperty("IncomeTypeId")]
        public int IncomeTypeId { get; set; }

        [JsonProperty("IncomeVerificationImages")]
        public List<IficationImage> IncomeVerificationImages { get; set; }

        /// <summary>
        /// FieldId may be null, whereas RecordId is always sent and is 0 if never set.
        /// </summary>
        [JsonProperty("FieldId")]
        public int? FieldId { get; set; }

        [JsonProperty("RecordId")]
        public int RecordId { get; set; }

        /// <summary>
        /// Screen state kept between the document pages; never sent.
        /// </summary>
        [JsonIgnore]
        public bool NotHave_IDPictures { get; set; }

        [JsonIgnore]
        public bool NotHave_IDInfo { get; set; }

        /// <summary>
        /// Raw photo bytes stay in memory; the body refers to images only through IficationImage
        /// entries.
        /// </summary>
        [JsonIgnore]
        public byte[] FrontImage { get; set; }

        [JsonIgnore]
        public byte[] BackImage { get; set; }

        [JsonIgnore]
        public CountriesOutput SelectedCountry { get; set; }

        [JsonIgnore]
        public StatesOutput SelectedState { get; set; }

        [JsonIgnore]
        public IdTypex SelectedIdType { get; set; }

        /// <summary>
        /// Fully qualified because, inside BeldaRo.Data.Senders, the bare name IncomeTypesOutput
        /// resolves to the namespace rather than the class.
        /// </summary>
        [JsonIgnore]
        public IncomeTypesOutput.IncomeTypesOutput SelectIncome { get; set; }
    }

    /// <summary>
    /// An uploaded image: the id returned by POST /senders/api/uploadsecureimage.
    /// </summary>
    public class IficationImage
    {
        /// <summary>
        /// A Guid, which Newtonsoft writes in its hyphenated string form.
        /// </summary>
        [JsonProperty("FileName")]
        public Guid FileName { get; set; }

        /// <summary>
        /// "Front" or "Back".
        /// </summary>
        [JsonProperty("Orientation")]
        public string Orientation { get; set; }
    }
}

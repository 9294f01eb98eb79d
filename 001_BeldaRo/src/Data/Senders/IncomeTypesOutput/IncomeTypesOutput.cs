// Item of GET /senders/api/additionalinfo/incometypes.
using Newtonsoft.Json;

namespace BeldaRo.Data.Senders.IncomeTypesOutput
{
    /// <summary>
    /// AdditionalInfoInput.SelectIncome keeps one of these, and its IncomeTypeId has the same int
    /// type as Id.
    /// </summary>
    public class IncomeTypesOutput
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }
}

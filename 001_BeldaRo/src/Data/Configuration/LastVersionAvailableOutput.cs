// Response of GET /configuration/api/appVersion, with its release notes.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BeldaRo.Data.Configuration
{
    public class LastVersionAvailableOutput
    {
        [JsonProperty("lastVersion")]
        public string LastVersion { get; set; }

        [JsonProperty("isRequired")]
        public bool IsRequired { get; set; }

        /// <summary>
        /// Must not be null: OpenStore copies it into a new list.
        /// </summary>
        [JsonProperty("releaseNotes")]
        public List<AppRelease> ReleaseNotes { get; set; }
    }

    public class AppRelease
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("notes")]
        public List<ReleaseNotes> Notes { get; set; }

        /// <summary>
        /// Built on the phone from Notes for the update popup.
        /// </summary>
        [JsonIgnore]
        public string FormatedNotes { get; set; }
    }

    public class ReleaseNotes
    {
        [JsonProperty("text")]
        public string Text { get; set; }
    }
}

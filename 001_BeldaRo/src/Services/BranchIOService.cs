using System;
using System.Collections.Generic;
using System.Linq;

namespace BeldaRo.Services
{
    /// <summary>
    /// Sends the app's marketing events to Branch.
    /// </summary>
    public class BranchIOService
    {
        public void TrackEvent(string eventName, params (string key, string value)[] data)
        {
            Write(eventName, data.Select(d => d.key + "=" + d.value));
        }

        /// <summary>
        /// An event with an alias and optional description, values and extra names; unset values are left out.
        /// </summary>
        public void TrackEventExtraData(string eventName, string alias, string description = null, string affiliation = null,
            float? revenue = null, float? exchangeRate = null, float? fee = null, List<string> customData = null)
        {
            var values = new List<string> { "alias=" + alias };
            if (description != null) values.Add("description=" + description);
            if (affiliation != null) values.Add("affiliation=" + affiliation);
            if (revenue != null) values.Add("revenue=" + revenue);
            if (exchangeRate != null) values.Add("rate=" + exchangeRate);
            if (fee != null) values.Add("fee=" + fee);
            if (customData != null) values.Add("data=" + string.Join("|", customData));
            Write(eventName, values);
        }

        public void TrackCommerceEvent()
        {
            Write("PURCHASE", Enumerable.Empty<string>());
        }

        public void TrackContentEvent()
        {
            Write("VIEW_ITEM", Enumerable.Empty<string>());
        }

        public void TrackLifeEvent()
        {
            Write("COMPLETE_REGISTRATION", Enumerable.Empty<string>());
        }

        public void TrackCustomEvent(string eventName, string key, string value)
        {
            Write(eventName, new[] { key + "=" + value });
        }

        static void Write(string eventName, IEnumerable<string> values)
        {
            Console.WriteLine(("[branch] " + eventName + " " + string.Join(", ", values)).TrimEnd().ReplaceLineEndings(" "));
        }
    }
}

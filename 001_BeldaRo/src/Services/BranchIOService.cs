/*
 * Builds Branch events from a name plus optional values and passes each to Send, which uses the
 * SDK's shared Branch instance. TrackEvent takes any number of key-value pairs, and the three
 * parameterless methods send fixed event names.
 */
using System.Collections.Generic;
using BranchXamarinSDK;

namespace BeldaRo.Services
{
    /// <summary>
    /// Sends the app's marketing events to Branch.
    /// </summary>
    public class BranchIOService
    {
        public void TrackEvent(string eventName, params (string key, string value)[] data)
        {
            var branchEvent = new BranchEvent(eventName);
            // With no pairs given, the event is sent without custom data.
            foreach (var (key, value) in data)
            {
                branchEvent.AddCustomData(key, value);
            }
            Send(branchEvent);
        }

        /// <summary>
        /// An event with an alias and optional description, values and extra names; unset values are left out.
        /// </summary>
        public void TrackEventExtraData(string eventName, string alias, string description = null, string affiliation = null,
            float? revenue = null, float? exchangeRate = null, float? fee = null, List<string> customData = null)
        {
            var branchEvent = new BranchEvent(eventName);
            // The alias is set even when null; only the values after it are checked.
            branchEvent.SetAlias(alias);
            if (description != null)
            {
                branchEvent.SetDescription(description);
            }
            if (affiliation != null)
            {
                branchEvent.SetAffiliation(affiliation);
            }
            if (revenue != null)
            {
                // Revenue goes through the SDK setter, while the exchange rate and fee go as
                // custom text data.
                branchEvent.SetRevenue(revenue.Value);
            }
            if (exchangeRate != null)
            {
                // float.ToString uses the current culture, so 1.5 can be sent as 1,5 on some
                // devices.
                branchEvent.AddCustomData("exchange_rate", exchangeRate.ToString());
            }
            if (fee != null)
            {
                branchEvent.AddCustomData("fee", fee.ToString());
            }
            if (customData != null)
            {
                // Joined with a pipe: [a, b] becomes a|b, and an empty list becomes an empty
                // string.
                branchEvent.AddCustomData("data", string.Join("|", customData));
            }
            Send(branchEvent);
        }

        public void TrackCommerceEvent()
        {
            Send(new BranchEvent("PURCHASE"));
        }

        public void TrackContentEvent()
        {
            Send(new BranchEvent("VIEW_ITEM"));
        }

        public void TrackLifeEvent()
        {
            Send(new BranchEvent("COMPLETE_REGISTRATION"));
        }

        public void TrackCustomEvent(string eventName, string key, string value)
        {
            var branchEvent = new BranchEvent(eventName);
            branchEvent.AddCustomData(key, value);
            Send(branchEvent);
        }

        static void Send(BranchEvent branchEvent)
        {
            // The namespace Branch hides the type's simple name here.
            BranchXamarinSDK.Branch.GetInstance().SendEvent(branchEvent);
        }
    }
}

/*
 * Analytics logging contract with three LogEvent overloads: a bare event id, a single name/value
 * pair, or a dictionary of parameters. It also has a user-id setter.
 */
using System.Collections.Generic;

namespace BeldaRo.Abstractions
{
    public interface IFirebaseAnalyticsService
    {
        void LogEvent(string eventId);

        void LogEvent(string eventId, string paramName, string value);

        void LogEvent(string eventId, IDictionary<string, string> parameters);

        void SetUserId(string userId);
    }
}

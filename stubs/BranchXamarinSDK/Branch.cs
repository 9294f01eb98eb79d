// Stand-in for BranchXamarinSDK: the session callbacks App implements, the events the app sends (one console line each), and the namespaces the code imports.
using System;
using System.Collections.Generic;

namespace BranchXamarinSDK
{
    /// <summary>
    /// Callbacks of a Branch session.
    /// </summary>
    public interface IBranchSessionInterface
    {
        void InitSessionComplete(Dictionary<string, object> data);

        void SessionRequestError(BranchError error);
    }

    public class BranchError
    {
        public string ErrorMessage { get; set; }

        public int ErrorCode { get; set; }
    }

    public class Branch
    {
        static readonly Branch Instance = new Branch();

        public static Branch GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Writes the event as one line on the console.
        /// </summary>
        public void SendEvent(BranchEvent branchEvent)
        {
            Console.WriteLine(("[branch] " + branchEvent).ReplaceLineEndings(" "));
        }
    }

    /// <summary>
    /// A named event and the values set on it, in order.
    /// </summary>
    public class BranchEvent
    {
        readonly string _name;
        readonly List<string> _values = new List<string>();

        public BranchEvent(string customEventName)
        {
            _name = customEventName;
        }

        public void SetAlias(string alias)
        {
            _values.Add("alias=" + alias);
        }

        public void SetDescription(string description)
        {
            _values.Add("description=" + description);
        }

        public void SetAffiliation(string affiliation)
        {
            _values.Add("affiliation=" + affiliation);
        }

        public void SetRevenue(float revenue)
        {
            _values.Add("revenue=" + revenue);
        }

        public void AddCustomData(string key, string value)
        {
            _values.Add(key + "=" + value);
        }

        public override string ToString()
        {
            return (_name + " " + string.Join(", ", _values)).TrimEnd();
        }
    }
}

namespace Branch
{
    internal static class NamespaceMarker
    {
    }
}

namespace Branch.Enum
{
    internal static class NamespaceMarker
    {
    }
}

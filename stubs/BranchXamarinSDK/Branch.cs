// Stand-in for BranchXamarinSDK: the session callback interface App implements, and the namespaces the code imports.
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

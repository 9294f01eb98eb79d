// Stand-in for Microsoft.AppCenter (AppCenter, Analytics, Crashes, Distribute): events and errors are written to the console.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    /// <summary>
    /// Starting the services does nothing here.
    /// </summary>
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        /// <summary>
        /// Writes one line with the event name and its properties.
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            string props = properties == null ? string.Empty : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
            Console.WriteLine(("[analytics] " + name + props).ReplaceLineEndings(" "));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        /// <summary>
        /// Writes one line with the exception's type and message.
        /// </summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            Console.WriteLine(("[error] " + exception?.GetType().Name + ": " + exception?.Message).ReplaceLineEndings(" "));
        }
    }

    public class ErrorAttachmentLog
    {
        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName)
        {
            return new ErrorAttachmentLog();
        }
    }
}

namespace Microsoft.AppCenter.Distribute
{
    public class Distribute
    {
    }
}

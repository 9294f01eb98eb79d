/*
 * Holds one static message key string whose value matches its name.
 */
namespace BeldaRo.Helpers
{
    public static class MessagingCenterKeys
    {
        public static string APP_RESUMED = "APP_RESUMED";
    }
}

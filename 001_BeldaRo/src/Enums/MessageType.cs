// Stand-in for the missing MessagingCenter message-name enum; in the root namespace, which its caller sees.
namespace BeldaRo
{
    /// <summary>
    /// Member names are used as message keys.
    /// </summary>
    public enum MessageType
    {
        ChangeLanguage,
    }
}

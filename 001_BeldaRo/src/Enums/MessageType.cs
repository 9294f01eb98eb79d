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

namespace BeldaRo.Enums
{
    /// <summary>
    /// Bottom buttons of an onboarding slide: Skip shows skip and next, Close only close, None only skip.
    /// </summary>
    public enum ButtonType
    {
        Skip,
        Close,
        None,
    }
}

/*
 * Chooses when a skip-to action applies; Never is zero, so an unset option means Never.
 */
namespace BeldaRo.Effects
{
    public enum SkipToWhenOptions
    {
        Never,
        OnLongPressAction,
        OnRegularAction,
    }
}

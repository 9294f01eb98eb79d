/*
 * Background styles a button can take; Green is zero, the default.
 */
namespace BeldaRo.Controls
{
    public enum ButtonBackgroundSetting
    {
        Green,
        White,
        Alert,
    }
}

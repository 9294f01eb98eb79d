/*
 * Colour names with the implicit values 0 to 2; inserting a member shifts the numbers of those
 * after it.
 */
namespace BeldaRo.Resources.Themes
{
    public enum ColorPallet
    {
        CharcoalGray,
        CharcoalGray80,
        Monza,
    }
}

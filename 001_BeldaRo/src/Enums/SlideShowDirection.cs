/*
 * Two slide directions with the implicit values LEFT 0 and RIGHT 1.
 */
namespace BeldaRo.Enums
{
    public enum SlideShowDirection
    {
        LEFT,
        RIGHT,
    }
}

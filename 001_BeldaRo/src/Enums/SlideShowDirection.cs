// Stand-in for the missing slide direction enum of the recipient details animation.
namespace BeldaRo.Enums
{
    public enum SlideShowDirection
    {
        LEFT,
        RIGHT,
    }
}

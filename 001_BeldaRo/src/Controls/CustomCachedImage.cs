// Stand-in for the missing cached image of InputControl.
namespace BeldaRo.Controls
{
    public class CustomCachedImage : FFImageLoading.Forms.CachedImage
    {
    }
}

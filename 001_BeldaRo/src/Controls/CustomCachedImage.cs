/*
 * CachedImage subclass with no members, so all behaviour comes from FFImageLoading.
 */
namespace BeldaRo.Controls
{
    public class CustomCachedImage : FFImageLoading.Forms.CachedImage
    {
    }
}

/*
 * Holds a single setting: how many minutes images stay cached.
 */
namespace BeldaRo.Features.Media
{
    public interface IMediaService
    {
        int ImageCacheDurationInMinutes { get; set; }

    }
}

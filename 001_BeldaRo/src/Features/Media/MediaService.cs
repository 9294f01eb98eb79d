/*
 * Stores the image cache duration in minutes in Xamarin.Essentials Preferences. When nothing is
 * saved it returns 43200 minutes, which is 30 days × 1440.
 */
namespace BeldaRo.Features.Media
{
    using Xamarin.Essentials;

    public class MediaService : IMediaService
    {
        private const string ImageCacheDurationKey = "Image_Cache_Duration";

        // Default to 30 days
        private const int DefaultDurationInMinutes = 43200;

        public int ImageCacheDurationInMinutes
        {
            get => Preferences.Get(ImageCacheDurationKey, DefaultDurationInMinutes);
            set => Preferences.Set(ImageCacheDurationKey, value);
        }
    }
}

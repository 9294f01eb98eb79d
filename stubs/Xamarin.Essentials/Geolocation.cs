// Stand-in for Xamarin.Essentials Geolocation: the device position comes from the BELDARO_LOCATION setting ("lat,lon").
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Geolocation
    {
        /// <summary>
        /// The position in BELDARO_LOCATION, or null (no fix) when it is unset or unreadable.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            // The request's accuracy and timeout and the token are ignored, and nothing is thrown,
            // while Essentials uses them and can throw FeatureNotEnabledException.
            string[] parts = (Environment.GetEnvironmentVariable("BELDARO_LOCATION") ?? string.Empty).Split(',');
            if (parts.Length == 2
                && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double latitude)
                && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double longitude))
            {
                return Task.FromResult(new Location(latitude, longitude));
            }
            return Task.FromResult<Location>(null);
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public bool IsFromMockProvider => false;
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
        }
    }

    public enum GeolocationAccuracy
    {
        Medium,
        High
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
    }
}

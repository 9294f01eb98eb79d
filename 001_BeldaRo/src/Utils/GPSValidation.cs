/*
 * Decides whether the app may continue based on the device's location. CheckProcessForGPS inspects
 * permission state and may route to the GPS page. StartPreparation gets a real, non-mocked
 * position, validates it with the pricing API, then requests territory validation using the hash
 * that validation returned. Outcomes are stored in Preferences (PreparationId, TransactionId,
 * tempActualState, IsInUS, UseMockService) for other code to read. The shared cts field tracks the
 * most recent location request and is cancelled when StartPreparation finishes.
 * StartPreparationDevelopment uses a separate endpoint with a fixed argument and derives IsInUS
 * from the returned country abbreviation.
 */
using BeldaRo.Abstractions;
using BeldaRo.Data;
using BeldaRo.Data.Pricing;
using BeldaRo.Localization;
using BeldaRo.Models;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Refit;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Exception = System.Exception;

namespace BeldaRo.Utils
{
    public static class GPSValidation
    {
        /// <summary>
        /// Replaced before each location request, so only the latest token source is cancelled at
        /// the end of StartPreparation.
        /// </summary>
        private static CancellationTokenSource cts;
        /// <summary>
        /// Always returns true when the "ShowGpsScreen" preference is false. Otherwise it returns
        /// false on a blocking permission state, and navigates only when showAsPopup is false.
        /// </summary>
        public static async Task<bool> CheckProcessForGPS(INavigation Navigation, bool showAsPopup = false)
        {
            var statusLocationWhenInUse = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

            // On Android this is always Unknown, so only the third clause of the check below can
            // match there.
            var statusLocationAlways = Device.RuntimePlatform == Device.iOS
                ? await Permissions.CheckStatusAsync<Permissions.LocationAlways>()
                : PermissionStatus.Unknown;

            if (Preferences.Get("ShowGpsScreen", true))
            {
                // There are three blocking cases. The first is iOS with both permissions never
                // decided (Unknown). The second is both Disabled, which can only occur on iOS. The
                // third is Android with WhenInUse Disabled or Denied. For example, iOS with
                // WhenInUse Denied and Always Unknown matches none of these and returns true.
                if (Device.RuntimePlatform == Device.iOS && statusLocationWhenInUse == PermissionStatus.Unknown && statusLocationAlways == PermissionStatus.Unknown
                || (statusLocationWhenInUse == PermissionStatus.Disabled && statusLocationAlways == PermissionStatus.Disabled)
                || (Device.RuntimePlatform == Device.Android && (statusLocationWhenInUse == PermissionStatus.Disabled || statusLocationWhenInUse == PermissionStatus.Denied))
                    )
                {
                    if (!showAsPopup)
                    {
                        // The "//" prefix makes this an absolute Shell route rather than a push
                        // onto the current stack.
                        await Shell.Current.GoToAsync($"//GPSPage");
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Coordinates are sent only when whitCoordinates is true and location is non-null;
        /// otherwise latitude and longitude go as null. Any exception yields null, and callers
        /// treat null as failure.
        /// </summary>
        public static async Task<LocationOutput> LocationService(Location location, bool whitCoordinates)
        {
            LocationOutput locationResult = null;
            try
            {
                if (whitCoordinates && location != null)
                {
                    locationResult = await RestApiClient.PricingApiService.ValidateLocation(
                    "YOUR_API_KEY", null, location.Latitude, location.Longitude, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                }
                else
                {
                    locationResult = await RestApiClient.PricingApiService.ValidateLocation(
                    "YOUR_API_KEY", null, null, null, Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                }
            }
            catch (System.Exception ex)
            {
                Crashes.TrackError(ex);
                // The "Outside USA" event is recorded only when a position was available, with the
                // coordinates as strings.
                if (location != null)
                {
                    Analytics.TrackEvent("Outside USA", new Dictionary<string, string> { { "Latitud", location.Latitude.ToString() }, { "Longitud", location.Longitude.ToString() } });
                }
                locationResult = null;
            }

            return locationResult;
        }

        /// <summary>
        /// Returns true only when territory validation returns a preparationId, transactionId and
        /// origStateAbbr. The outside-US alert is shown whenever IsInUS ends up false.
        /// </summary>
        public static async Task<bool> StartPreparation(INavigation Navigation)
        {
            bool canContinue = false;
            LocationOutput locationResult = null;
            Location location = null;
            try
            {
                var statusLocationWhenInUse = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

                var statusLocationAlways = Device.RuntimePlatform == Device.iOS
                    ? await Permissions.CheckStatusAsync<Permissions.LocationAlways>()
                    : PermissionStatus.Unknown;

                // Either permission is enough. LocationAlways is only queried on iOS.
                if (statusLocationWhenInUse == PermissionStatus.Granted || statusLocationAlways == PermissionStatus.Granted)
                {
                    // The first attempt asks for high accuracy with a 20-second timeout.
                    GeolocationRequest request = new GeolocationRequest(GeolocationAccuracy.High, TimeSpan.FromSeconds(20));
                    cts = new CancellationTokenSource();
                    location = await Geolocation.GetLocationAsync(request, cts.Token);

                    // A mocked position is never validated with coordinates. It goes to the else
                    // branch, skips the retry because location is non-null, and is validated
                    // without coordinates.
                    if (location != null && location.IsFromMockProvider == false)
                    {
                        locationResult = await LocationService(location, true);
                        canContinue = locationResult != null ? true : false;
                    }
                    else
                    {
                        if (location == null)
                        {
                            // Retries with medium accuracy and a 30-second timeout only when the
                            // first attempt returned no position.
                            GeolocationRequest request2 = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(30));
                            cts = new CancellationTokenSource();
                            location = await Geolocation.GetLocationAsync(request2, cts.Token);
                        }
                        if (location != null && location.IsFromMockProvider == false)
                        {
                            locationResult = await LocationService(location, true);
                            canContinue = locationResult != null ? true : false;
                        }
                        else
                        {
                            locationResult = await LocationService(location, false);
                            canContinue = locationResult != null ? true : false;
                        }
                    }
                }
                else
                {
                    // Without permission the location stays null, so validation runs without
                    // coordinates.
                    locationResult = await LocationService(location, false);
                    canContinue = locationResult != null ? true : false;
                }
            }
            catch (FeatureNotSupportedException)
            {
                // These two handlers fall back to validation without coordinates. Other exceptions
                // from the geolocation calls are not caught here and propagate to the caller.
                locationResult = await LocationService(location, false);
                canContinue = locationResult != null ? true : false;
            }
            catch (FeatureNotEnabledException)
            {
                locationResult = await LocationService(location, false);
                canContinue = locationResult != null ? true : false;
            }

            try
            {
                if (canContinue)
                {
                    // Passes the hash from location validation, or null when it is blank.
                    var result = await RestApiClient.PricingApiService.GetTerritoryValidation(
                    "YOUR_API_KEY",
                    locationResult != null && !string.IsNullOrWhiteSpace(locationResult.hash) ? locationResult.hash : null,
                    Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                    // A result missing any of the three fields is treated as failure, not as
                    // partial success.
                    if (result != null && !string.IsNullOrWhiteSpace(result.preparationId) && !string.IsNullOrWhiteSpace(result.transactionId) && !string.IsNullOrWhiteSpace(result.origStateAbbr))
                    {

                        Preferences.Set("UseMockService", false);
                        Preferences.Set("PreparationId", result.preparationId);
                        Preferences.Set("TransactionId", result.transactionId);
                        Preferences.Set("tempActualState", result.origStateAbbr);
                        Preferences.Set("IsInUS", true);
                        canContinue = true;
                    }
                    else
                    {
                        canContinue = false;
                        if (result != null)
                        {
                            try
                            {
                                // The failing result is attached as JSON. If serialization throws,
                                // the error is logged without the payload.
                                string data = JsonConvert.SerializeObject(result);
                                Crashes.TrackError(new Exception("GetTerritoryValidation: inconsistent information"), new Dictionary<string, string> { { "result", data } });
                            }
                            catch (Exception)
                            {
                                Crashes.TrackError(new Exception("GetTerritoryValidation: inconsistent information"));
                            }
                        }

                        Preferences.Set("IsInUS", false);
                    }
                }
                else
                {
                    canContinue = false;
                    Preferences.Set("IsInUS", false);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                canContinue = false;
                // The "Outside USA" event is recorded only for Refit ApiExceptions that have both
                // a body and a message.
                ApiException exRest = ex as ApiException;
                if (exRest != null && !string.IsNullOrWhiteSpace(exRest.Content) && !string.IsNullOrWhiteSpace(ex.Message))
                {
                    Analytics.TrackEvent("Outside USA", new Dictionary<string, string> { { "Message", ex.Message }, { "Content", exRest.Content } });
                }
                Preferences.Set("IsInUS", false);
            }

            // Cancels the last token source if it is still active. It is not disposed here.
            if (null != cts && !cts.IsCancellationRequested)
            {
                cts.Cancel();
            }

            // Every path above writes IsInUS, so this alert reflects the current run.
            if (!Preferences.Get("IsInUS", false))
            {
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(
                    AppResources.OutsideUsInternationalMessage,
                    AppResources.OutsideUsTitle,
                    AppResources.OutsideUsOk);
            }

            return canContinue;
        }

        /// <summary>
        /// Sets UseMockService to true before the call, and leaves it true even if the call fails.
        /// </summary>
        private static async Task<bool> StartPreparationDevelopment(INavigation Navigation)
        {
            bool canContinue = false;

            try
            {
                Preferences.Set("UseMockService", true);
                var result = await RestApiClient.PricingApiService.GetTerritoryValidationTmp(
                    "YOUR_API_KEY",
                    "203.0.113.10",
                    Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);

                if (result != null && !string.IsNullOrWhiteSpace(result.preparationId) && !string.IsNullOrWhiteSpace(result.transactionId) && !string.IsNullOrWhiteSpace(result.origStateAbbr))
                {
                    // The state abbreviation is trimmed before it is stored.
                    result.origStateAbbr = !string.IsNullOrEmpty(result.origStateAbbr) ? result.origStateAbbr.Trim() : "TX";
                    Preferences.Set("PreparationId", result.preparationId);
                    Preferences.Set("TransactionId", result.transactionId);
                    Preferences.Set("tempActualState", result.origStateAbbr);
                    // Upper-casing makes the comparison case-insensitive, so "usa" becomes "USA"
                    // and gives true. A missing country abbreviation gives false.
                    Preferences.Set("IsInUS",
                        !string.IsNullOrEmpty(result.origCountryAbbr) ? result.origCountryAbbr.ToUpper().Equals("USA") : false);
                    canContinue = true;
                }
                else
                {
                    Preferences.Set("IsInUS", false);
                }

            }
            catch (ApiException apiEx)
            {
                // On API errors it clears IsInUS, hides the loading indicator, and lets
                // HandleError present the response body. It returns false.
                Preferences.Set("IsInUS", false);
                Crashes.TrackError(apiEx);
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                await HandleError.GetErrors(Navigation, apiEx.Content, false);
            }
            catch (Exception)
            {
                // Any other exception only clears IsInUS, and the method returns false.
                Preferences.Set("IsInUS", false);
            }

            return canContinue;
        }
    }
}

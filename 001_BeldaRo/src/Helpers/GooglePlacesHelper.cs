/*
 * Calls the Google Places web service over REST and turns its JSON replies into model objects. The
 * base address is read once, when the class is first used, from the BELDARO_PLACES_URL environment
 * variable, with the public maps host as the fallback. Both methods build a new RestClient for
 * each call and run it synchronously, so they block the calling thread until the reply arrives.
 */
using System;
using System.Net;
using BeldaRo.Models;
using BeldaRo.Models.GooglePlacesOutput;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using RestSharp;

namespace BeldaRo.Helpers
{
    public static class GooglePlacesHelper
    {
        private static readonly string Host = Environment.GetEnvironmentVariable("BELDARO_PLACES_URL") ?? "https://maps.googleapis.com";

        /// <summary>
        /// Gets the places.
        /// </summary>
        /// <returns>The places.</returns>
        public static GooglePlacesOutput GetPlaces(string address = "")
        {
            // This object is returned as is when the body is blank, so callers get an empty object
            // rather than null. There is no catch here, so a failing request or deserialization
            // throws to the caller.
            GooglePlacesOutput googlePlacesOutput = new GooglePlacesOutput();

            var client = new RestClient(string.Format(Host + "/maps/api/place/autocomplete/json?key={0}&input={1}&inputtype=textquery", "YOUR_GOOGLE_API_KEY", address));

            var request = new RestRequest(Method.GET);

            IRestResponse response = client.Execute(request);

            if (!string.IsNullOrWhiteSpace(response.Content))
            {
                googlePlacesOutput = JsonConvert.DeserializeObject<GooglePlacesOutput>(response.Content);
            }

            return googlePlacesOutput;
        }

        public static GoogleSearchPlaceIdOutput GetDetailsByPlaceId(string placeId)
        {
            // Stays null on a non-OK status, on a blank body, or on any exception; the exception
            // is logged to crash reporting instead of being thrown.
            GoogleSearchPlaceIdOutput googlePlaceIdOutput = null;

            try
            {
                var client = new RestClient(string.Format(Host + "/maps/api/place/details/json?place_id={0}&key={1}", placeId, "YOUR_GOOGLE_API_KEY"));

                var request = new RestRequest(Method.GET);

                IRestResponse response = client.Execute(request);

                if (response.StatusCode == HttpStatusCode.OK && !string.IsNullOrWhiteSpace(response.Content))
                {
                    googlePlaceIdOutput = JsonConvert.DeserializeObject<GoogleSearchPlaceIdOutput>(response.Content);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return googlePlaceIdOutput;
        }
    }
}

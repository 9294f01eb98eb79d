/*
 * Builds the parts used to sign a request body: a timestamp, a SHA-256 digest of the JSON body,
 * and a signature fetched from the payments API. The constructor rejects null or empty inputs and
 * fixes the date once, so every GetDate read on one instance returns the same value.
 * GetSignatureParam sends a digest string, such as GetDigest's result, together with the stored
 * bearer token to get the signature.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using static BeldaRo.Data.RestApiClient;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;

namespace BeldaRo.Helpers
{
    public class HttpTokenGenerator
    {
        private string RequestJsonData;
        private string date;
        private string Resource;

        public HttpTokenGenerator(string RequestJsonData, string Resource)
        {
            if (string.IsNullOrEmpty(RequestJsonData))
            {
                throw new Exception("RequestJsonData is null o empty");
            }

            if (string.IsNullOrEmpty(Resource))
            {
                throw new Exception("Resource is null o empty");
            }

            this.RequestJsonData = RequestJsonData;
            
            var current = DateTime.Now;
            var universal = current.ToUniversalTime();
            
            // The "r" format gives an RFC 1123 date string in GMT, taken from the UTC conversion
            // on the line above.
            date = universal.ToString("r");

            this.Resource = Resource;
        }

        public string GetDate
        {
            get
            {
                return date;
            }
        }

        public string GetDigest()
        {
            return Digest(RequestJsonData);
        }

        public async Task<string> GetSignatureParam(string digest, string url = "")
        {
            string resultDigest = string.Empty;

            try
            {
                // The bearer token is read from stored preferences and is empty when absent; a
                // blank url is passed on as null.
                var signature = await PaymentsApiService.PaymentMethod(digest, "YOUR_SUBSCRIPTION_KEY", Preferences.Get("BearerToken", String.Empty), "POST", !string.IsNullOrWhiteSpace(url) ? url : null);

                if (!string.IsNullOrEmpty(signature?.Signature))
                {
                    return signature.Signature;
                }
            }

            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            // Reached when the call throws or returns no signature, so callers get an empty
            // string, never null.
            return resultDigest;
        }

        private string Digest(string RequestJsonData)
        {
            string hex = "";
            using (SHA256 sha256 = SHA256.Create())
            {
                // The Base64 of the hash is prefixed with the algorithm label, giving a value of
                // the form SHA-256=<base64>.
                hex = "SHA-256=" + Convert.ToBase64String(sha256.ComputeHash(Encoding.UTF8.GetBytes(RequestJsonData)));
            }
            return hex;
        }
    }
}

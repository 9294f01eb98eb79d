/*
 * Sends card payments and reversals as signed HTTP POSTs. Each public method passes a path and a
 * body to Post. Post serializes the body once and has HttpTokenGenerator compute a digest and a
 * signature over that string and the path. It then adds the signing headers and sends the request
 * through one shared HttpClient. On success the body is deserialized into the response type with
 * the same settings.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using BeldaRo.Helpers;
using BeldaRo.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Refit;

namespace BeldaRo.Services
{
    /// <summary>
    /// Posts signed JSON to the card processor at BELDARO_PAYMENTS_URL, else its public host; a
    /// non-success answer throws ApiException.
    /// </summary>
    public class ApiCyberSource
    {
        static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// The camelCase names and omitted nulls shape the JSON that gets signed, so changing these
        /// settings changes the bytes the digest covers.
        /// </summary>
        static readonly JsonSerializerSettings json = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Ignore,
        };

        public Task<PaymentsOutput> Payments(PaymentsInput input)
        {
            return Post<PaymentsOutput>(Constants.Cybersource_Payments, input);
        }

        public Task<ReversalOutput> Reverse(string processPaymentId, ReversalInput input)
        {
            // processPaymentId is put into the reverse path through string.Format, before that
            // path is signed.
            return Post<ReversalOutput>(string.Format(Constants.Cybersource_Reverse, processPaymentId), input);
        }

        async Task<T> Post<T>(string resource, object body)
        {
            // Serialized once and reused as the sent content, so the digest and the body come from
            // the same string.
            var content = JsonConvert.SerializeObject(body, json);
            var signer = new HttpTokenGenerator(content, resource);
            var digest = signer.GetDigest();
            // When set, the environment variable overrides the host from Constants; the signer
            // only ever receives the path.
            var baseUrl = Environment.GetEnvironmentVariable("BELDARO_PAYMENTS_URL") ?? "https://" + Constants.Cybersource_Host;

            // TrimEnd stops a base that ends in a slash from doubling it when the path is
            // appended.
            var request = new HttpRequestMessage(HttpMethod.Post, baseUrl.TrimEnd('/') + resource)
            {
                Content = new StringContent(content, Encoding.UTF8, Constants.Cybersource_ContenType),
            };
            request.Headers.TryAddWithoutValidation("v-c-merchant-id", Constants.Cybersource_MerchantId);
            // Date comes from the same signer that builds the signature. TryAddWithoutValidation
            // keeps each value exactly as given, without the header parsing that Add would apply.
            request.Headers.TryAddWithoutValidation("Date", signer.GetDate);
            request.Headers.TryAddWithoutValidation("Digest", digest);
            request.Headers.TryAddWithoutValidation("Signature", $"keyid=\"{Constants.Cybersource_KeyId}\", algorithm=\"{Constants.Cybersource_Algorithm}\", "
                + $"headers=\"host date (request-target) digest v-c-merchant-id\", signature=\"{await signer.GetSignatureParam(digest)}\"");
            request.Headers.TryAddWithoutValidation("User-Agent", Constants.Cybersource_UserAgent);

            var response = await client.SendAsync(request);
            if (!response.IsSuccessStatusCode)
            {
                throw await ApiException.Create(request, HttpMethod.Post, response, new RefitSettings());
            }
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync(), json);
        }
    }

    /// <summary>
    /// Answer to a card authorization; Status "AUTHORIZED" means approved.
    /// </summary>
    public class PaymentsOutput
    {
        public string Id { get; set; }
        public string Status { get; set; }
        public ProcessorInformation ProcessorInformation { get; set; }
        public TokenInformation TokenInformation { get; set; }
    }

    public class ProcessorInformation
    {
        public string ApprovalCode { get; set; }
    }

    public class TokenInformation
    {
        public TokenCustomer Customer { get; set; }
    }

    public class TokenCustomer
    {
        public string Id { get; set; }
    }

    public class ReversalOutput
    {
        public string status { get; set; }
        public AuthorizationInformation authorizationInformation { get; set; }
    }

    public class AuthorizationInformation
    {
        public string approvalCode { get; set; }
    }
}

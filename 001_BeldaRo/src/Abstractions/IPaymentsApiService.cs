/*
 * Refit client for the payments service: a POST that sends an AuthorizationInput, and a GET that
 * returns a SignatureOutput for a digest.
 */
using System.Threading.Tasks;
using BeldaRo.Data.Payment;
using Refit;

namespace BeldaRo.Abstractions
{
    public interface IPaymentsApiService
    {
        [Post("/payments/api/authorization")]
        Task<AuthorizationOutput> PaymentReverseAuthorization([Header("Ocp-Apim-Subscription-Key")] string apiKey,  [Header("Authorization")] string bearerToken, AuthorizationInput input, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// RequestType and Url default to POST and /pts/v2/payments and are sent as query values,
        /// so callers normally pass only a digest; unlike the POST above, no LanguageId header is
        /// sent.
        /// </summary>
        [Get("/payments/api/signature")]
        Task<SignatureOutput> PaymentMethod(string Digest, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, string RequestType = "POST", string Url = "/pts/v2/payments");
    }
}

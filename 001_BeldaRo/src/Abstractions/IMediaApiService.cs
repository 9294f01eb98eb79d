/*
 * Refit client for media endpoints. GET and POST share the country and Recipient routes. Every
 * argument besides the headers is a simple value or an array, so it goes into the query string
 * rather than a body. The subscription key header is required on each call, and LanguageId
 * defaults to 1.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeldaRo.Data.Configuration;
using BeldaRo.Data.Media.PromotionBannerOutput;
using Refit;

namespace BeldaRo.Abstractions
{
    public interface IMediaApiService
    {
        [Get("/media/api/country")]
        Task<string> GetCountry(int RecipientId, string CountryAbbr, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        [Post("/media/api/country")]
        Task<string> PostCountry(string CountryAbbr, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        [Get("/media/api/promotionBanner")]
        Task<List<PromotionBannerOutput>> GetPromotionBanner(int DeviceTypeId, string DeviceTime, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// The string array of ids is written into the query string using Refit's collection
        /// formatting, so several recipients can be fetched in one call.
        /// </summary>
        [Get("/media/api/Recipient")]
        Task<BeldaRo.Data.Configuration.GetRecipientOutput.GetRecipientOutput> GetRecipient(string[] RecipientIds, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        [Post("/media/api/Recipient")]
        Task<string> PostRecipient(int RecipientId, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);
    }
}

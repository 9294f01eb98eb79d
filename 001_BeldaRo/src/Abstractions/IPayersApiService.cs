/*
 * Refit client for payer lookups: cities, payers, branches and banks. Each is a GET that sends the
 * subscription key and a caller-supplied Authorization value as headers, and the Authorization
 * value is passed through exactly as given. Almost every filter is optional and nullable, so a
 * call can narrow by preparation id, destination, transaction type, delivery type and amounts only
 * as far as needed. The paged calls default to page size 5 and page index 1. GetPayerCities and
 * GetPayerBranches also default to a fixed sort column, while GetPayerByStateCity returns an
 * unpaged list.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BeldaRo.Data.Payer.BranchesOutput;
using BeldaRo.Data.Payer.GetBanksOutput;
using BeldaRo.Data.Payer.PayerCitiesOutput;
using BeldaRo.Data.Payer.PayerOutput;
using Refit;

namespace BeldaRo.Abstractions
{
    public interface IPayersApiService
    {

        [Get("/payers/api/cities")]
        Task<PayerCitiesOutput> GetPayerCities([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, string PreparationId = null, string DestCountryAbbr = null, string DestCity = null, int? TranTypeId = null, string DeliveryType = null, double? OriAmount = null, string OriCurrency = null, double? DestAmount = null, string DestCurrency = null, int? PageSize = 5, int? PageIndex = 1, string OrderBy = "City", [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// The CancellationToken is not sent to the server; Refit uses it to abort the HTTP request
        /// when the caller cancels.
        /// </summary>
        [Get("/payers/api/payers")]
        Task<List<PayerOutput>> GetPayerByStateCity([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, CancellationToken cancellationToken, string PreparationId = null, string DestCountryAbbr = null, string DestCity = null, int? TranTypeId = null, string DeliveryType = null, double? OriAmount = null, string OriCurrency = null, double? DestAmount = null, string DestCurrency = null, string DestState = null, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// Defaults to ordering by BranchId, 5 results per page starting at page 1; AgPayerCode is
        /// one more optional filter alongside state and city.
        /// </summary>
        [Get("/payers/api/payers/branches")]
        Task<BranchesOutput> GetPayerBranches([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, CancellationToken cancellationToken, string PreparationId = null, string DestCountryAbbr = null, int? TranTypeId = null, string DeliveryType = null, double? OriAmount = null, string OriCurrency = null, double? DestAmount = null, string DestCurrency = null, string DestState = null, string DestCity = null, string AgPayerCode = null, int? PageSize = 5, int? PageIndex = 1, string OrderBy = "BranchId", [Header("LanguageId")] int languageid = 1);

        [Get("/payers/api/banks")]
        Task<GetBanksOutput> GetBanks([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, string PreparationId = null, string DestCountryAbbr = null, double? OriAmount = null, string OriCurrency = null, double? DestAmount = null, string DestCurrency = null, int? PageSize = 5, int? PageIndex = 1, [Header("LanguageId")] int languageid = 1);

    }
}

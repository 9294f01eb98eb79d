/*
 * Refit client for pricing: best rates, location checks, preparation lookups, delivery options,
 * fee rates, countries, states and promo codes. Every call sends the subscription key header and a
 * LanguageId header that defaults to 1. ApplyPromoCode is the only call that also needs an
 * Authorization value. GetFeeRates takes a PreparationId as its first argument.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeldaRo.Data.Configuration;
using BeldaRo.Data.Pricing.BestRatesOutput;
using BeldaRo.Data.Pricing.DeliveryMethodsOutput;
using BeldaRo.Data.Pricing.FeeRatesOutput;
using BeldaRo.Data.Pricing.PromoCodeInput;
using BeldaRo.Data.Pricing.PromoCodeOutput;
using BeldaRo.Data.Pricing.TerritoryTmpOutput;
using Refit;
using BeldaRo.Data.Pricing;

namespace BeldaRo.Abstractions
{
    public interface IPricingApiService
    {
        /// <summary>
        /// command defaults to an empty string rather than null, so it is still written to the
        /// query even when the caller omits it.
        /// </summary>
        [Get("/pricing/api/bestrates")]
        Task<List<BestRatesOutput>> GetBestRates([Header("Ocp-Apim-Subscription-Key")] string apiKey, string command = "", [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// All three lookup values are optional and nullable, so the location can be checked by IP,
        /// by coordinates, or by both.
        /// </summary>
        [Get("/pricing/api/location")]
        Task<LocationOutput> ValidateLocation([Header("Ocp-Apim-Subscription-Key")] string apiKey, string IpAddress = null, double? Latitude = null, double? Longitude = null, [Header("LanguageId")] int languageid = 1);

        [Get("/pricing/api/startpreparation")]
        Task<TerritoryTmpOutput> GetTerritoryValidation([Header("Ocp-Apim-Subscription-Key")] string apiKey, string hash = null, [Header("LanguageId")] int languageid = 1);

        [Get("/pricing/api/deliverymethodstyleoptions")]
        Task<DeliveryMethodsOutput> GetDeliveryMethodOptions(string OriCountryAbbr, string OriCurrency, string DestCountryAbbr, string DestCurrency, string OriStateAbbr, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// Every required value is typed as a string, even ids, so callers format them themselves.
        /// OriAmount, DestAmount, SenderPaymentMethodId and AgPayerCode are optional and default to
        /// null.
        /// </summary>
        [Get("/pricing/api/feesrates")]
        Task<FeeRatesOutput> GetFeeRates(string PreparationId, string DestCountryAbbr, string DestCurrency, string OriCountryAbbr, string OriStateAbbr, string StyleId, string TranTypeId, string DeliveryType, string OriCurrency, string ChannelId, [Header("Ocp-Apim-Subscription-Key")] string apiKey, string OriAmount = null, string DestAmount = null, int? SenderPaymentMethodId = null, string AgPayerCode = null, [Header("LanguageId")] int languageid = 1);

        [Get("/pricing/api/countries")]
        Task<List<BeldaRo.Data.Configuration.CountriesOutput.CountriesOutput>> GetCountries(string CountryAbbr, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        [Get("/pricing/api/states")]
        Task<List<PricingStateOutput>> GetPricingStates(string CountryAbbr, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// Unlike GetTerritoryValidation, which takes an optional hash, this call requires an IP
        /// address and uses a sub-path of the startpreparation route.
        /// </summary>
        [Get("/pricing/api/startpreparation/getpreparationidwithip")]
        Task<TerritoryTmpOutput> GetTerritoryValidationTmp([Header("Ocp-Apim-Subscription-Key")] string apiKey, string ipAddress, [Header("LanguageId")] int languageid = 1);

        [Post("/pricing/api/promocode")]
        Task<PromoCodeOutput> ApplyPromoCode([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, PromoCodeInput promoCodeInput, [Header("LanguageId")] int languageid = 1);
    }
}

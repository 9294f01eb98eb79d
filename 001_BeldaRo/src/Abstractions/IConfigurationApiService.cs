/*
 * Defines a Refit client for the configuration endpoints. Every method is a GET: its plain
 * arguments become query-string values, and the subscription key and language id are sent as
 * request headers. The key must be supplied on each call, and languageid falls back to 1 when
 * omitted. States and cities are both narrowed by a country abbreviation, and cities also by a
 * state.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeldaRo.Data.Configuration;
using BeldaRo.Data.ConfigurationStatesOutput;
using Refit;

namespace BeldaRo.Abstractions
{
    public interface IConfigurationApiService
    {
        [Get("/configuration/api/config/cities")]
        Task<List<CitiesOutput>> GetCities(string CountryAbbr, string State, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        [Get("/configuration/api/configValue")]
        Task<BeldaRo.Data.Configuration.ConfigValueOutput.ConfigValueOutput> GetConfigValue(string Key, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        [Get("/configuration/api/config/states")]
        Task<List<StatesOutput>> GetStates(string CountryAbbr, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        [Get("/configuration/api/config/countries")]
        Task<BeldaRo.Data.Configuration.CountriesOutput.CountriesConfig> GetCountriesConfig([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// OsId and Version both go out as query values, so the answer depends on the platform id
        /// and version string the caller passes.
        /// </summary>
        [Get("/configuration/api/appVersion")]
        Task<LastVersionAvailableOutput> GetLastMobileVersionAvailable(int OsId, string Version, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

    }
}

/*
 * Refit client for the sender side: transfer history and details, profile read and write, payment
 * methods, document upload and several lookup lists. The subscription key header goes on every
 * call. Income types, id types, transfer purposes, source lists and occupations skip the
 * Authorization header, but GetRelations requires it. LanguageId defaults to 1 except on
 * PostSecureImage's siblings, where it is likewise optional.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeldaRo.Data.Senders;
using BeldaRo.Data.Senders.AdditionalInfoInput;
using BeldaRo.Data.Senders.AdditionalInfoOutput;
using BeldaRo.Data.Senders.IdTypesOutput;
using BeldaRo.Data.Senders.IncomeTypesOutput;
using BeldaRo.Data.Senders.NewPaymentMethodsOutput;
using BeldaRo.Data.Senders.PaymentOption;
using BeldaRo.Data.Senders.ProfileOutput;
using BeldaRo.Data.Senders.SaveProfileInput;
using BeldaRo.Data.Senders.SaveProfileOutput;
using BeldaRo.Data.Senders.TransactionDetailOutput;
using BeldaRo.Data.Senders.TransactionsOutput;
using BeldaRo.Models;
using Refit;

namespace BeldaRo.Abstractions
{
    public interface ISendersApiService
    {
        /// <summary>
        /// All filters and paging values are optional; From and To are plain strings, so the caller
        /// controls their format.
        /// </summary>
        [Get("/senders/api/transaction")]
        Task<TransactionsOutput> GetTransfers([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, string From = null, string To = null, int? RecipientId = null, int? PageSize = null, int? PageIndex = null, string OrderBy = null, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// PinNumber defaults to an empty string, which is still sent, and LastTransaction is
        /// nullable, so either one can be supplied to pick the transfer.
        /// </summary>
        [Get("/senders/api/transaction/detail")]
        Task<TransactionDetailOutput> GetTransferDetails([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, string PinNumber = "", bool? LastTransaction = null, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// DeviceId is a required query value for reading the profile, unlike the other sender
        /// calls.
        /// </summary>
        [Get("/senders/api/profile")]
        Task<ProfileOutput> GetProfile([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, string DeviceId, [Header("LanguageId")] int languageid = 1);

        [Patch("/senders/api/profile")]
        Task<SaveProfileOutput> SetProfile([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, SaveProfileInput request, [Header("LanguageId")] int languageid = 1);

        [Get("/senders/api/profile/paymentmethods")]
        Task<List<PaymentOption>> GetPaymentMethods([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// DELETE with UserPaymentMethodInfoId as a query value, returning a plain bool rather than
        /// an output object.
        /// </summary>
        [Delete("/senders/api/paymentmethod")]
        Task<bool> DeletePaymentMethod([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, int UserPaymentMethodInfoId, [Header("LanguageId")] int languageid = 1);

        [Get("/senders/api/additionalinfo/incometypes")]
        Task<List<IncomeTypesOutput>> GetIncomeTypes([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        [Get("/senders/api/additionalinfo/idtypes")]
        Task<IdTypesOutput> GetIdTypes([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// The Multipart attribute posts the StreamPart as multipart form data using the fixed
        /// boundary given here, and the reply is read as a raw string.
        /// </summary>
        [Multipart("----MyGreatBoundary")]
        [Post("/senders/api/uploadsecureimage")]
        Task<string> PostSecureImage(StreamPart stream, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, [Header("LanguageId")] int languageid = 1);

        [Post("/senders/api/additionalinfo")]
        Task<AdditionalInfoOutput> PostSumbitDocuments(AdditionalInfoInput additionalInfoInput, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// The query text written into the route is kept and sent as part of the URL; the only
        /// other data this call sends is the headers.
        /// </summary>
        [Get("/senders/api/additionalinfo/transferpurpose?request")]
        Task<List<TransferPurpose>> GetTransfersPurpose([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        [Get("/senders/api/additionalinfo/sourceoffounds?request")]
        Task<List<SourceFound>> GetSourceFounds([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        [Get("/senders/api/additionalinfo/receiverrelationship?request")]
        Task<List<Relation>> GetRelations([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, [Header("LanguageId")] int languageid = 1);

        [Get("/senders/api/additionalinfo/occupation")]
        Task<List<Occupation>> GetOccupations([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// GET and POST share the paymentmethod route: GET lists methods for a PreparationId, POST
        /// sends a SaveMethodInput, and DELETE removes one by UserPaymentMethodInfoId.
        /// </summary>
        [Get("/senders/api/paymentmethod")]
        Task<NewPaymentMethodsOutput> GetNewPaymentMethods([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, string PreparationId, [Header("LanguageId")] int languageid = 1);

        [Post("/senders/api/paymentmethod")]
        Task<SaveMethodOutput> SavePaymentMethod(SaveMethodInput input, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// The input is typed as object, so nothing in this signature fixes its shape; callers must
        /// build whatever the duplicate route expects.
        /// </summary>
        [Post("/senders/api/transaction/duplicate")]
        Task<GetSenderReceiverLastWireResponse> GetSenderReceiverLastWire(object input,[Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, [Header("LanguageId")] int languageid = 1);
    }
}

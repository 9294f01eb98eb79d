/*
 * Refit client for recipient management: listing, details, add, rename, delete, notify, saved bank
 * accounts and required-field checks. Every call needs both the subscription key and an
 * Authorization header value, plus a LanguageId header that defaults to 1. Updates use PATCH on
 * the same base route that POST uses for adding, and both return RecipientUpdateOutput.
 */
using System.Threading.Tasks;
using BeldaRo.Data.Notification;
using BeldaRo.Data.Recipients.NotifyOutput;
using BeldaRo.Data.Recipients.RecipientAddInput;
using BeldaRo.Data.Recipients.RecipientDeleteInput;
using BeldaRo.Data.Recipients.RecipientDeleteOutput;
using BeldaRo.Data.Recipients.RecipientIdTypeNumberInput;
using BeldaRo.Data.Recipients.RecipientIdTypeNumberOutput;
using BeldaRo.Data.Recipients.RecipientsOutput;
using BeldaRo.Data.Recipients.RecipientUpdateInput;
using BeldaRo.Data.Recipients.RecipientUpdateOutput;
using BeldaRo.Data.Recipients.SavedBankAccountsOutput;
using BeldaRo.Data.Recipients.ValidateAdditionalRecipientInfoOutput;
using BeldaRo.Data.User.RecipientsDetailOutput;
using System.Collections.Generic;
using BeldaRo.Data.Recipients.NewBankAccountOutput;
using Refit;
using BeldaRo.Data.Recipients.NewBankAccountInput;

namespace BeldaRo.Abstractions
{
    public interface IRecipientsApiService
    {
        /// <summary>
        /// PageSize and PageNumber are nullable and default to null, so a plain call supplies no
        /// paging values. This service names the page argument PageNumber, where the payer and
        /// sender services use PageIndex.
        /// </summary>
        [Get("/recipient/api/recipients")]
        Task<RecipientsOutput> GetRecipients([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, int? PageSize = null, int? PageNumber = null, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// RecipientId is a long here, while the bank-account and required-field calls take it as
        /// an int.
        /// </summary>
        [Get("/recipient/api/recipients/details")]
        Task<RecipientsDetailOutput> GetRecipientDetail([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, long RecipientId, string PreparationId, [Header("LanguageId")] int languageid = 1);

        [Patch("/recipient/api/recipients")]
        Task<RecipientUpdateOutput> UpdateRecipientNickName([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, RecipientUpdateInput request, [Header("LanguageId")] int languageid = 1);

        [Post("/recipient/api/recipients")]
        Task<RecipientUpdateOutput> AddRecipient([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, RecipientAddInput request, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// The id argument fills the {id} route segment instead of becoming a query value, and it
        /// is sent together with the same RecipientUpdateInput type used for nickname updates.
        /// </summary>
        [Patch("/recipient/api/recipients/{id}/name")]
        Task<RecipientUpdateOutput> UpdateRecipientName([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, long id, RecipientUpdateInput request, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// The explicit Body attribute makes Refit serialize RecipientDeleteInput into the request
        /// content even though the verb is DELETE.
        /// </summary>
        [Delete("/recipient/api/recipients/delete")]
        Task<RecipientDeleteOutput> DeleteRecipient([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, [Body(BodySerializationMethod.Serialized)] RecipientDeleteInput request, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// Both lookup values are optional; RecipientLanguageId is separate from the LanguageId
        /// header sent on every call.
        /// </summary>
        [Get("/recipient/api/recipients/notify")]
        Task<NotifyOutput> GetNotify([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, string PinNumber = null, int? RecipientLanguageId = null, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// GET and POST share the bankAccount route, and PatchRecipientIdTypeNumber below uses
        /// PATCH on the same route.
        /// </summary>
        [Get("/recipient/api/recipients/bankAccount")]
        Task<List<SavedBankAccountsOutput>> GetSavedBankAccounts([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, int RecipientId, [Header("LanguageId")] int languageid = 1);

        [Post("/recipient/api/recipients/bankAccount")]
        Task<NewBankAccountOutput> PostNewBankAccount([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, NewBankAccountInput request, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// All four lookup values are required (two plain strings and two non-nullable ints), so
        /// the check always names a payer code, transaction type, recipient and preparation.
        /// </summary>
        [Get("/recipient/api/recipients/requiredfields")]
        Task<ValidateAdditionalRecipientInfoOutput> GetValidateAdditionalRecipientInfo([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, string PayerCode, int TransactionTypeId, int RecipientId, string PreparationId, [Header("LanguageId")] int languageid = 1);

        [Patch("/recipient/api/recipients/bankAccount")]
        Task<RecipientIdTypeNumberOutput> PatchRecipientIdTypeNumber([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken,RecipientIdTypeNumberInput recipientIdTypeNumber, [Header("LanguageId")] int languageid = 1);

    }
}

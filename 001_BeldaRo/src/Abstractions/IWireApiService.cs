/*
 * Declares the wire-transfer HTTP API as a Refit interface. It covers receipts, updates to
 * recipient, bank account, payer, payment method and branch data, wire validation and submission,
 * preparation summaries, and payments. Each call sends the Ocp-Apim-Subscription-Key and
 * Authorization headers, plus a LanguageId header defaulting to 1. PostPayment targets a /payments
 * route rather than /wire, so the client's single base address must serve both.
 */
using BeldaRo.Data.User.ValidateResetPasswordInput;
using BeldaRo.Data.User.ValidateResetPasswordOutput;
using BeldaRo.Data.Wire.BranchInput;
using BeldaRo.Data.Wire.BranchOutput;
using BeldaRo.Data.Wire.PayerPatchInput;
using BeldaRo.Data.Wire.PayerPatchOutput;
using BeldaRo.Data.Wire.PaymentMethodInput;
using BeldaRo.Data.Wire.PaymentMethodOutput;
using BeldaRo.Data.Wire.RecipientBankAccountPatchInput;
using BeldaRo.Data.Wire.RecipientBankAccountPatchOutput;
using BeldaRo.Data.Wire.RecipientPatchInput;
using BeldaRo.Data.Wire.RecipientPatchOutput;
using BeldaRo.Data.Wire.SummaryOutput;
using BeldaRo.Data.Wire.WireInput;
using BeldaRo.Data.Wire.WireOutput;
using BeldaRo.Data.Wire.WireValidateInput;
using BeldaRo.Data.Wire.WireValidateOutput;
using BeldaRo.Models;
using Refit;
using System;
using System.Threading;
using System.Threading.Tasks;
using BeldaRo.Data.Wire.PostPaymentInput;
using BeldaRo.Data.Wire.PostPaymentOutput;

namespace BeldaRo.Abstractions
{
    public interface IWireApiService
    {
        /// <summary>
        /// Returning Task&lt;string&gt; makes Refit hand back the raw response body instead of a
        /// deserialized object; Pin travels as a query-string parameter.
        /// </summary>
        [Get("/wire/api/wire/receipt")]
        Task<string> GetReceipt([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, string Pin, [Header("LanguageId")] int languageid = 1);

        // Data.Patch

        [Patch("/wire/api/recipient")]
        Task<RecipientPatchOutput> UpdateRecipient([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, RecipientPatchInput request, [Header("LanguageId")] int languageid = 1);

        [Patch("/wire/api/recipientbankaccount")]
        Task<RecipientBankAccountPatchOutput> UpdateRecipientBankAccount([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, RecipientBankAccountPatchInput request, [Header("LanguageId")] int languageid = 1);

        [Patch("/wire/api/payer")]
        Task<PayerPatchOutput> PatchPayer([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, PayerPatchInput request, [Header("LanguageId")] int languageid = 1);

        [Patch("/wire/api/paymentmethod")]
        Task<PaymentMethodOutput> PatchPaymentMethod([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, PaymentMethodInput request, [Header("LanguageId")] int languageid = 1);

        [Patch("/wire/api/branch")]
        Task<BranchOutput> PatchBranch([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, BranchInput request, [Header("LanguageId")] int languageid = 1);

        //Data.Post
        [Post("/wire/api/wire/validate")]
        Task<WireValidateOutput> PostWireValidate([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, WireValidateInput request, [Header("LanguageId")] int languageid = 1, [Header("API-Version")] string ApiVersion = "2");

        /// <summary>
        /// Unlike the other calls here, this one accepts a CancellationToken; the default token
        /// never cancels. PostWireValidate above also sends an API-Version header defaulting to
        /// "2", which this call does not send.
        /// </summary>
        [Post("/wire/api/wire")]
        Task<WireOutput> PostWire([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, WireInput request, [Header("LanguageId")] int languageid = 1, CancellationToken cancellationToken = new CancellationToken());

        /// <summary>
        /// PreparationId has no attribute, so this GET sends it as a query-string parameter.
        /// </summary>
        [Get("/wire/api/preparation")]
        Task<SummaryOutput> GetSummary([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, string PreparationId, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// Uses the same header set as the wire calls but posts to the payments route on the same
        /// base address.
        /// </summary>
        [Post("/payments/api/payment")]
        Task<PostPaymentOutput> PostPayment([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, PostPaymentInput request, [Header("LanguageId")] int languageid = 1);
    }

}

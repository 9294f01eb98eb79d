/*
 * Declares the user-account HTTP API as a Refit interface. Refit generates the implementation,
 * turning each method's route, [Body] argument and [Header] arguments into a single request, then
 * deserializing the reply into the return type. Every call sends the caller's key in the Azure API
 * Management Ocp-Apim-Subscription-Key header. Every call except DeleteUser also sends a
 * LanguageId header defaulting to 1, the value of LanguagesEnum.English. Calls for a signed-in
 * user add an Authorization header. A non-success status comes back as a Refit ApiException thrown
 * from the awaited task, not as a result object.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BeldaRo.Data.User.AllowNotificationInput;
using BeldaRo.Data.User.AllowNotificationOutput;
using BeldaRo.Data.User.CompleteResetPasswordInput;
using BeldaRo.Data.User.CompleteResetPasswordOutput;
using BeldaRo.Data.User.DeleteUserResponse;
using BeldaRo.Data.User.InitRegistrationInput;
using BeldaRo.Data.User.InitRegistrationOutput;
using BeldaRo.Data.User.PasswordRequirementsOutput;
using BeldaRo.Data.User.PhoneRequirementsOutput;
using BeldaRo.Data.User.ReVerifyCodeOutput;
using BeldaRo.Data.User.ResendVerifyCodeOutput;
using BeldaRo.Data.User.StartResetPasswordInput;
using BeldaRo.Data.User.StartResetPasswordOutput;
using BeldaRo.Data.User.ValidateEmailOutput;
using BeldaRo.Data.User.ValidateRegistrationInput;
using BeldaRo.Data.User.ValidateRegistrationOutput;
using BeldaRo.Data.User.ValidateResetPasswordInput;
using BeldaRo.Data.User.ValidateResetPasswordOutput;
using BeldaRo.Data.User.VerifyCodeInput;
using BeldaRo.Data.User.VerifyCodeOutput;
using Refit;

namespace BeldaRo.Abstractions
{
    public interface IUserApiService
    {
        [Get("/user/api/password/requirements")]
        Task<PasswordRequirementsOutput> GetPasswordRequirements([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        [Get("/user/api/phone/requirements")]
        Task<List<PhoneRequirementsOutput>> GetPhoneRequirements([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// Email carries no attribute, so on this GET Refit sends it as a query-string parameter
        /// named Email rather than in a body.
        /// </summary>
        [Get("/user/api/auth/validateemail")]
        Task<ValidateEmailOutput> GetValidateEmail(string Email, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        [Post("/user/api/registration/validate")]
        Task<ValidateRegistrationOutput> PostValidateRegistration([Body(BodySerializationMethod.Serialized)] ValidateRegistrationInput validateRegistrationInput, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);


        [Post("/user/api/registration/init")]
        Task<InitRegistrationOutput> PostInitRegistration([Body(BodySerializationMethod.Serialized)] InitRegistrationInput initRegistrationInput, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// Takes the same VerifyCodeInput type as PostValidateTwoFactor but is deserialized into
        /// VerifyCodeOutput instead of ReVerifyCodeOutput.
        /// </summary>
        [Post("/user/api/registration")]
        Task<VerifyCodeOutput> PostCompleteRegistration([Body(BodySerializationMethod.Serialized)] VerifyCodeInput verifyCodeInput, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// This is the only call in the interface that accepts a CancellationToken; the default
        /// token never cancels, so a caller must pass its own to abandon a slow login.
        /// </summary>
        [Post("/user/api/auth/login")]
        Task<Data.User.LoginOutput.LoginOutput> PostLogin([Body(BodySerializationMethod.Serialized)] Data.User.LoginInput.LoginInput loginInput, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1, CancellationToken cancellationToken = new CancellationToken());

        [Post("/user/api/auth/validatetwofactor")]
        Task<ReVerifyCodeOutput> PostValidateTwoFactor([Body(BodySerializationMethod.Serialized)] VerifyCodeInput verifyCodeInput, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        [Post("/user/api/password/forgot")]
        Task<StartResetPasswordOutput> PostStartResetPassword([Body(BodySerializationMethod.Serialized)] StartResetPasswordInput startResetPasswordInput, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        [Post("/user/api/password/validatepasswordcode")]
        Task<ValidateResetPasswordOutput> PostValidateResetPassword([Body(BodySerializationMethod.Serialized)] ValidateResetPasswordInput validateResetPasswordInput, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        [Post("/user/api/password/reset")]
        Task<CompleteResetPasswordOutput> PostCompleteResetPassword([Body(BodySerializationMethod.Serialized)] CompleteResetPasswordInput completeResetPasswordInput, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// The body is typed object, so Refit serializes whatever runtime type the caller passes.
        /// The bearer token string is placed in the Authorization header exactly as given, so it
        /// must already include its scheme prefix.
        /// </summary>
        [Post("/user/api/verificationcode/send")]
        Task<Data.User.ResendVerifyCodeEditPhoneOutput.ResendVerifyCodeEditPhoneOutput> PostSendVerificationCode([Body(BodySerializationMethod.Serialized)] object completeResetPasswordInput, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// Same parameters as PostSendVerificationCode, but on the resend route, and the reply is
        /// deserialized into ResendVerifyCodeOutput.
        /// </summary>
        [Post("/user/api/verificationcode/resend")]
        Task<ResendVerifyCodeOutput> PostReSendVerificationCode([Body(BodySerializationMethod.Serialized)] object completeResetPasswordInput, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// PATCH with a serialized AllowNotificationInput body; it needs both the subscription key
        /// and the Authorization header.
        /// </summary>
        [Patch("/user/api/allownotifications")]
        Task<AllowNotificationOutput> PatchAllowNotification([Body(BodySerializationMethod.Serialized)] AllowNotificationInput validateRegistrationInput, [Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken, [Header("LanguageId")] int languageid = 1);

        /// <summary>
        /// Sends no body and no LanguageId header, so only the subscription key and Authorization
        /// values go with the request.
        /// </summary>
        [Delete("/user/api/user?request")]
        Task<DeleteUserResponse> DeleteUser([Header("Ocp-Apim-Subscription-Key")] string apiKey, [Header("Authorization")] string bearerToken);

    }
}

/*
 * Turns a raw API error body into a localized message for display. GetMessage compares the whole
 * JSON text against a fixed set of known error bodies. On a match it returns the corresponding
 * AppResources string; any other text comes back unchanged. Matching is exact string equality, so
 * the same error with different whitespace, key order, host or extra fields falls through to the
 * raw text.
 */
using BeldaRo.Localization;
using Microsoft.AppCenter.Crashes;
using System;

namespace BeldaRo.Data.Error
{
    public class ErrorsApiTelbedor
    {
        /// <summary>
        /// Each constant is a complete response body, with both the message and the errors object,
        /// used only as a switch label. They must stay compile-time constants for the switch to
        /// accept them.
        /// </summary>
        private const string BankAccountInvalid = "{\"message\":\"Request: https://senders-api-qa.example/api/paymentmethod contains validation Errors\",\"errors\":{\"queryResult\":[\"BankAccountInvalid\"]}}";
        private const string PhoneRequiredENG = "{\"message\":\"Request: https://recipients-api-qa.example/api/recipients contains validation Errors\",\"errors\":{\"phone\":[\"PhoneRequiredENG\"]}}";
        private const string RequiredIdTypeENG = "{\"message\":\"Request: https://senders-api-qa.example/api/additionalinfo contains validation Errors\",\"errors\":{\"idType\":[\"RequiredENG\"],\"idNumber\":[\"RequiredENG\"]}}";
        private const string SSNMinLength9Chars = "{\"message\":\"Request: https://senders-api-qa.example/api/additionalinfo contains validation Errors\",\"errors\":{\"ssn\":[\"MinLength9Chars\"]}}";
        private const string RequiredDateExpiration = "{\"message\":\"Request: https://senders-api-qa.example/api/additionalinfo contains validation Errors\",\"errors\":{\"idExpirationDate\":[\"RequiredENG\"]}}";
        private const string NotRequiredIncomeTypeId = "{\"message\":\"Request: https://senders-api-qa.example/api/additionalinfo contains validation Errors\",\"errors\":{\"incomeTypeId\":[\"NotRequired\"]}}";
        private const string DateIncomeTypeId = "{\"message\":\"Request: https://senders-api-qa.example/api/additionalinfo contains validation Errors\",\"errors\":{\"idExpirationDate\":[\"RequiredENG\"],\"incomeTypeId\":[\"NotRequired\"]}}";
        /// <summary>
        /// FourTypeId carries the idType, idNumber, idExpirationDate and incomeTypeId errors
        /// together, so it needs its own entry. A body with only some of them matches a narrower
        /// constant such as RequiredIdTypeENG or DateIncomeTypeId, or none at all.
        /// </summary>
        private const string FourTypeId = "{\"message\":\"Request: https://senders-api-qa.example/api/additionalinfo contains validation Errors\",\"errors\":{\"idType\":[\"RequiredENG\"],\"idNumber\":[\"RequiredENG\"],\"idExpirationDate\":[\"RequiredENG\"],\"incomeTypeId\":[\"NotRequired\"]}}";
        private const string AddressRequiredSPA = "{\"message\":\"Request: https://recipients-api-qa.example/api/recipients contains validation Errors\",\"errors\":{\"address\":[\"AddressRequiredSPA\"]}}";
        private const string InvalidVerificationCode = "{\"message\":\"Request: https://senders-api-qa.example/api/profile contains validation Errors\",\"errors\":{\"verificationCode\":[\"InvalidVerificationCode\"]}}";
        private const string DuplicatedCard = "{\"message\":\"Request: https://senders-api-qa.example/api/paymentmethod contains validation Errors\",\"errors\":{\"lastFourOfCard\":[\"DuplicatedCardENG\"]}}";

        public static string GetMessage(string json)
        {
            // Starts as null, so the catch block returns null if a resource lookup throws before
            // any assignment happens.
            string message = null;

            try
            {
                // A null json matches no case label and goes to default, so the method then
                // returns null.
                switch (json)
                {
                    case DuplicatedCard:
                        message = AppResources.DuplicatedCard;
                        break;
                    case InvalidVerificationCode:
                        message = AppResources.InvalidVerificationCode;
                        break;
                    case AddressRequiredSPA:
                        message = AppResources.AddressRequiredSPA;
                        break;
                    case FourTypeId:
                        message = AppResources.FourTypeId;
                        break;
                    case DateIncomeTypeId:
                        message = AppResources.DateIncomeTypeId;
                        break;
                    case NotRequiredIncomeTypeId:
                        message = AppResources.NotRequiredIncomeTypeId;
                        break;
                    case RequiredDateExpiration:
                        message = AppResources.RequiredDateExpiration;
                        break;
                    case BankAccountInvalid:
                        message = AppResources.BankAccountInvalid;
                        break;
                    // PhoneRequiredENG maps to the resource named PhoneRequired, not to a resource
                    // with the same name as the constant.
                    case PhoneRequiredENG:
                        message = AppResources.PhoneRequired;
                        break;
                    case RequiredIdTypeENG:
                        message = AppResources.RequiredIdTypeENG;
                        break;
                    case SSNMinLength9Chars:
                        message = AppResources.SSNMinLength9Chars;
                        break;
                    // Unrecognized text is returned as is, so the caller gets the raw JSON rather
                    // than null or an empty string.
                    default:
                        message = json;
                        break;
                }

                return message;
            }
            catch (Exception ex)
            {
                // Reports the exception to App Center without rethrowing it; the caller receives a
                // null message instead of a failure.
                Crashes.TrackError(ex);
                return message;
            }            
        }
    }
}

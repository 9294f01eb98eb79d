/*
 * Reverses an earlier card payment through the ApiCyberSource client and then reports the outcome
 * to the backend payments API. The order's reference code, amount and currency come from the
 * PaymentsInput. The reversal's status and approval code are written into forReversePayment before
 * that object is sent on. The boolean result only signals whether an exception was caught.
 */
using BeldaRo.Data;
using BeldaRo.Data.Payment;
using BeldaRo.Localization;
using BeldaRo.Models;
using BeldaRo.Services;
using Microsoft.AppCenter.Crashes;
using Refit;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BeldaRo.Utils
{
    public static class CyberSourceProcess
    {
        /// <summary>
        /// Returns true only when an exception was caught. Otherwise it returns false, including
        /// when nothing is reversed because doReversal is false or processPaymentId is blank.
        /// </summary>
        public static async Task<bool> DoReversal(bool doReversal, PaymentsInput input, AuthorizationInput forReversePayment, Xamarin.Forms.INavigation Navigation)
        {
            try
            {
                ApiCyberSource apiCyberSource = new ApiCyberSource();
                if (doReversal && !string.IsNullOrWhiteSpace(forReversePayment.processPaymentId))
                {
                    ReversalInput reversalInput = new ReversalInput
                    {
                        clientReferenceInformation = new Models.ClientReferenceInformation() { Code = input.ClientReferenceInformation.Code },
                        reversalInformation = new ReversalInformation()
                        {
                            amountDetails = new Models.AmountDetails()
                            {
                                TotalAmount = input.OrderInformation.AmountDetails.TotalAmount,
                                Currency = input.OrderInformation.AmountDetails.Currency
                            },
                            reason = null
                        }
                    };
                    var reversalResult = await apiCyberSource.Reverse(forReversePayment.processPaymentId, reversalInput);
                    // Copying the reversal outcome into forReversePayment makes the backend call
                    // carry the new status and approval code. A null authorizationInformation
                    // would throw here, and the general handler would turn that into a true
                    // result.
                    forReversePayment.status = reversalResult.status;
                    forReversePayment.approvalCode = reversalResult.authorizationInformation.approvalCode;
                    // The language argument is English only when the "Language" preference is
                    // exactly "en-US". Any other value, including the "en-MX" default, sends
                    // Spanish.
                    await RestApiClient.PaymentsApiService.PaymentReverseAuthorization(
                        "YOUR_API_KEY",
                        Preferences.Get("BearerToken", string.Empty),
                        forReversePayment,
                        Preferences.Get("Language", "en-MX") == "en-US" ? (int)Enums.LanguagesEnum.English : (int)Enums.LanguagesEnum.Spanish);
                }
                return false;
            }
            catch (ApiException apiEx)
            {
                Crashes.TrackError(apiEx);
                // The loading indicator is hidden before HandleError shows the error built from
                // the response body.
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                await HandleError.GetErrors(Navigation, apiEx.Content, false);
                return true;
            }
            catch (Exception ex)
            {
                // Non-API failures are only logged, and no dialog is shown.
                Crashes.TrackError(ex);
                return true;
            }
        }
    }
}

/*
 * Shows a retry alert for timeout, cancellation and unknown-host errors, matched by text in the
 * exception message, and reports whether the user chose to try again.
 */
using System.Threading.Tasks;
using BeldaRo.Localization;
using Xamarin.Forms;

namespace BeldaRo.Helpers
{
    public static class SomethingWentWrongAlertHelper
    {
        public static string TaskWasCanceledError
        {
            get
            {
                return "The operation was canceled.";
            }
        }

        public static string TaskWasCanceledError2
        {
            get
            {
                return "A task was canceled.";
            }
        }

        public static string NoSuchHostIsKnow
        {
            get
            {
                return "No such host is known";
            }
        }

        public static async Task<bool> SomethigWentWrongAlert(System.Exception ex)
        {
            bool blnUpdateAccessBanksFromCatalog = false;

            // Case-sensitive substring match on the message; any other error returns false without
            // showing an alert.
            if (ex.Message.Contains(TaskWasCanceledError)||
                ex.Message.Contains(TaskWasCanceledError2)||
                ex.Message.Contains(NoSuchHostIsKnow))
            {
                // True only when the user taps the Try Again button; the cancel button gives
                // false.
                blnUpdateAccessBanksFromCatalog = await Application.Current.MainPage.DisplayAlert(
                    AppResources.Common_HttpClientErrorAlert_Title,
                    AppResources.Common_HttpClientErrorAlert_Message_Time_Out,
                    AppResources.Try_Again,
                    AppResources.Common_Alert_CancelButton);
            }

            return blnUpdateAccessBanksFromCatalog;
        }
    }
}

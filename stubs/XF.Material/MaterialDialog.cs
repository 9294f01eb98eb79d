// Stand-in for XF.Material's MaterialDialog: dialogs go to the main page's DisplayPromptAsync/DisplayAlert.
using System.Threading.Tasks;
using Xamarin.Forms;
using XF.Material.Forms.UI.Dialogs.Configurations;

namespace XF.Material.Forms.UI.Dialogs
{
    public class MaterialDialog
    {
        public static MaterialDialog Instance { get; } = new MaterialDialog();

        /// <summary>
        /// Asks for a text; returns it, or null when dismissed.
        /// </summary>
        public Task<string> InputAsync(string title = null, string message = null, string placeholder = null,
            string confirmingText = "Ok", string dismissiveText = "Cancel", MaterialInputDialogConfiguration configuration = null)
        {
            return Application.Current.MainPage.DisplayPromptAsync(title, message, confirmingText, dismissiveText, placeholder);
        }

        /// <summary>
        /// Asks a question; true for the confirming button, false for the dismissive one.
        /// </summary>
        public async Task<bool?> ConfirmAsync(string message, string title = null, string confirmingText = "Ok",
            string dismissiveText = "Cancel", MaterialAlertDialogConfiguration configuration = null)
        {
            return await Application.Current.MainPage.DisplayAlert(title, message, confirmingText, dismissiveText);
        }
    }
}

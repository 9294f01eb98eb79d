using System.Threading.Tasks;
using AndroidX.Biometric;
using BeldaRo.Biometrics;
using Plugin.CurrentActivity;
using Xamarin.Forms;

namespace BeldaRo.Droid.DependencyServices
{
    /// <summary>
    /// Whether the device has an enrolled fingerprint, and the prompt for Android before 10.
    /// </summary>
    public class BiometricAuthenticateService : IBiometricAuthenticateService
    {
        public string GetAuthenticationType()
        {
            return fingerprintEnabled() ? "Fingerprint" : "None";
        }

        /// <summary>
        /// Shows the prompt and returns once it is up; the outcome goes out later as the "Auth"
        /// message "Success" or "Fail".
        /// </summary>
        public Task<bool> AuthenticateUserIDWithTouchID()
        {
            BiometricPieAuthenticate.Authenticate(success => MessagingCenter.Send("Auth", success ? "Success" : "Fail"));
            return Task.FromResult(true);
        }

        public bool fingerprintEnabled()
        {
            return BiometricManager.From(CrossCurrentActivity.Current.Activity).CanAuthenticate() == BiometricManager.BiometricSuccess;
        }
    }
}

using System;
using Android.OS;
using AndroidX.Biometric;
using BeldaRo.Biometrics;
using BeldaRo.Localization;
using Plugin.CurrentActivity;
using Xamarin.Forms;

namespace BeldaRo.Droid.DependencyServices
{
    /// <summary>
    /// Fingerprint sign-in through the system's biometric prompt (Android 10 and later).
    /// </summary>
    public class BiometricPieAuthenticate : IBiometricPieAuthenticate
    {
        public bool CheckSDKGreater29()
        {
            return Build.VERSION.SdkInt >= BuildVersionCodes.Q;
        }

        /// <summary>
        /// Shows the prompt; the outcome goes out as the "Success" or "Fail" message that
        /// BiometricUtils waits for.
        /// </summary>
        public void RegisterOrAuthenticate()
        {
            Authenticate(success => MessagingCenter.Send<object>(this, success ? "Success" : "Fail"));
        }

        /// <summary>
        /// Shows the system prompt and tells whether a known finger touched the sensor.
        /// </summary>
        internal static void Authenticate(Action<bool> done)
        {
            var info = new BiometricPrompt.PromptInfo.Builder()
                .SetTitle(AppResources.Bimetric_Type_Fingerprint)
                .SetSubtitle(AppResources.SignIn_SignInTitle)
                .SetNegativeButtonText(AppResources.Common_Alert_CancelButton)
                .Build();
            new BiometricPrompt(CrossCurrentActivity.Current.Activity, new Callback(done)).Authenticate(info);
        }

        sealed class Callback : BiometricPrompt.AuthenticationCallback
        {
            readonly Action<bool> done;

            public Callback(Action<bool> done)
            {
                this.done = done;
            }

            public override void OnAuthenticationSucceeded(BiometricPrompt.AuthenticationResult result)
            {
                done(true);
            }

            public override void OnAuthenticationError(int errorCode, string errString)
            {
                done(false);
            }
        }
    }
}

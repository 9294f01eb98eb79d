// Stand-in for AndroidX.Biometric: the system's fingerprint prompt, shown on the host's screen as an alert; no finger enrolled unless a test sets one.
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidX.Biometric
{
	public class BiometricManager
	{
		public const int BiometricSuccess = 0;
		public const int BiometricErrorNoneEnrolled = 11;

		/// <summary>
		/// Whether a finger is enrolled on the device: false unless a test sets it.
		/// </summary>
		public static bool Enrolled { get; set; }

		public static BiometricManager From(Android.Content.Context context)
		{
			return new BiometricManager();
		}

		public int CanAuthenticate()
		{
			return Enrolled ? BiometricSuccess : BiometricErrorNoneEnrolled;
		}
	}

	public class BiometricPrompt
	{
		public const int ErrorNegativeButton = 13;

		readonly AuthenticationCallback _callback;

		public BiometricPrompt(Activity activity, AuthenticationCallback callback)
		{
			_callback = callback;
		}

		/// <summary>
		/// Shows the prompt as an alert: its accept button is the finger on the sensor.
		/// </summary>
		public async void Authenticate(PromptInfo info)
		{
			if (!BiometricManager.Enrolled)
			{
				_callback.OnAuthenticationError(BiometricManager.BiometricErrorNoneEnrolled, "No fingerprints enrolled.");
				return;
			}
			var alert = new AlertArguments(info.Title, info.Subtitle, "Touch the sensor", info.NegativeButtonText);
			MessagingCenter.Send(Xamarin.Forms.Application.Current.MainPage, Page.AlertSignalName, alert);
			if (await alert.Result.Task)
			{
				_callback.OnAuthenticationSucceeded(new AuthenticationResult());
			}
			else
			{
				_callback.OnAuthenticationError(ErrorNegativeButton, info.NegativeButtonText);
			}
		}

		public abstract class AuthenticationCallback
		{
			public virtual void OnAuthenticationSucceeded(AuthenticationResult result)
			{
			}

			public virtual void OnAuthenticationError(int errorCode, string errString)
			{
			}
		}

		public class AuthenticationResult
		{
		}

		public class PromptInfo
		{
			public string Title { get; private set; }
			public string Subtitle { get; private set; }
			public string NegativeButtonText { get; private set; }

			public class Builder
			{
				readonly PromptInfo _info = new PromptInfo();

				public Builder SetTitle(string title)
				{
					_info.Title = title;
					return this;
				}

				public Builder SetSubtitle(string subtitle)
				{
					_info.Subtitle = subtitle;
					return this;
				}

				public Builder SetNegativeButtonText(string text)
				{
					_info.NegativeButtonText = text;
					return this;
				}

				public PromptInfo Build()
				{
					return _info;
				}
			}
		}
	}
}

// Stand-in for Mono.Android's Android.App: the activity, services, the application context and the date dialog (shown on the host's screen).
using System;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
	/// <summary>
	/// Marks an activity; the host starts the one with MainLauncher set.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public bool MainLauncher { get; set; }

		public Android.Content.PM.LaunchMode LaunchMode { get; set; }
	}

	/// <summary>
	/// Marks a service of the app's manifest.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ServiceAttribute : Attribute
	{
	}

	/// <summary>
	/// The intents a service or activity of the manifest answers.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions)
		{
			Actions = actions;
		}

		public string[] Actions { get; }
	}

	public class Service : Context
	{
	}

	public class Activity : Context
	{
		public Window Window { get; } = new Window();

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnStart()
		{
		}

		public virtual void OnWindowFocusChanged(bool hasFocus)
		{
		}

		/// <summary>
		/// A new intent for this (single top) activity, e.g. from a tapped notification.
		/// </summary>
		protected virtual void OnNewIntent(Intent intent)
		{
		}

		/// <summary>
		/// The hardware back key.
		/// </summary>
		public virtual void OnBackPressed()
		{
			Console.WriteLine("[activity] finished");
		}

		internal void PerformCreate(Bundle bundle)
		{
			OnCreate(bundle);
		}

		internal void PerformStart()
		{
			OnStart();
		}

		internal void PerformNewIntent(Intent intent)
		{
			OnNewIntent(intent);
		}
	}

	/// <summary>
	/// What the system uses to drive an activity through its life cycle.
	/// </summary>
	public class Instrumentation
	{
		public void CallActivityOnCreate(Activity activity, Bundle icicle)
		{
			activity.PerformCreate(icicle);
		}

		public void CallActivityOnStart(Activity activity)
		{
			activity.PerformStart();
		}

		public void CallActivityOnNewIntent(Activity activity, Intent intent)
		{
			activity.PerformNewIntent(intent);
		}
	}

	public class Application : Context
	{
		/// <summary>
		/// The application context.
		/// </summary>
		public static Context Context { get; } = new Application();
	}

	/// <summary>
	/// Shown on the host's screen until one of its buttons is pressed or it is cancelled.
	/// </summary>
	public class DatePickerDialog : IDisposable
	{
		EventHandler<DialogClickEventArgs> _ok;
		EventHandler<DialogClickEventArgs> _cancel;

		public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth)
		{
			DatePicker = new Android.Widget.DatePicker { DateTime = new DateTime(year, monthOfYear + 1, dayOfMonth) };
		}

		public event EventHandler DismissEvent;

		public event EventHandler CancelEvent;

		public Android.Widget.DatePicker DatePicker { get; }

		public string OkText { get; private set; } = "OK";

		public string CancelText { get; private set; } = "Cancel";

		public void SetButton(string text, EventHandler<DialogClickEventArgs> handler)
		{
			OkText = text;
			_ok = handler;
		}

		public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler)
		{
			CancelText = text;
			_cancel = handler;
		}

		public void Show()
		{
			Xamarin.Forms.Platform.Android.Platform.Current.ShowDialog(this);
		}

		public void Hide()
		{
			Xamarin.Forms.Platform.Android.Platform.Current?.RemoveDialog(this);
		}

		/// <summary>
		/// A press on OK or Cancel (the buttons' handlers set by the caller); the dialog then closes.
		/// </summary>
		public void Click(bool ok)
		{
			(ok ? _ok : _cancel)?.Invoke(this, new DialogClickEventArgs());
			Dismiss();
		}

		/// <summary>
		/// The back key: cancelled, then closed.
		/// </summary>
		public void Cancel()
		{
			CancelEvent?.Invoke(this, EventArgs.Empty);
			Dismiss();
		}

		void Dismiss()
		{
			Hide();
			DismissEvent?.Invoke(this, EventArgs.Empty);
		}

		public void Dispose()
		{
		}

		public class DateSetEventArgs : EventArgs
		{
			public DateTime Date { get; set; }
		}
	}
}

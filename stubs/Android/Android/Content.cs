// Stand-in for Mono.Android's Android.Content: context, intents (with extras), launch modes and dialog clicks.
using System;
using Android.Locations;
using Android.Views.InputMethods;

namespace Android.Content
{
	public class Context
	{
		public const string InputMethodService = "input_method";

		public string PackageName => "com.beldaro.app";

		public object GetSystemService(string name)
		{
			switch (name)
			{
				case "location":
					return new LocationManager();
				case InputMethodService:
					return new InputMethodManager();
				default:
					return null;
			}
		}

		/// <summary>
		/// Prints one line saying what the intent would open.
		/// </summary>
		public void StartActivity(Intent intent)
		{
			// Only prints; it never throws ActivityNotFoundException, unlike Android when no
			// activity handles the intent.
			Console.WriteLine("[activity] would open: " + intent);
		}
	}

	[Flags]
	public enum ActivityFlags
	{
		ClearTop = 0x4000000,
		NewTask = 0x10000000
	}

	public class Intent
	{
		public Intent()
		{
		}

		public Intent(string action)
		{
			Action = action;
		}

		/// <summary>
		/// Extras are not copied here; Android copies them.
		/// </summary>
		public Intent(Intent o)
		{
			Action = o.Action;
			Category = o.Category;
			Data = o.Data;
			Flags = o.Flags;
		}

		public string Action { get; private set; }

		public string Category { get; private set; }

		public Android.Net.Uri Data { get; private set; }

		public ActivityFlags Flags { get; private set; }

		readonly System.Collections.Generic.Dictionary<string, string> _extras = new System.Collections.Generic.Dictionary<string, string>();

		public Intent PutExtra(string name, string value)
		{
			_extras[name] = value;
			return this;
		}

		public string GetStringExtra(string name)
		{
			return _extras.TryGetValue(name, out var value) ? value : null;
		}

		public Intent SetAction(string action)
		{
			Action = action;
			return this;
		}

		public Intent AddCategory(string category)
		{
			// Replaces the one category; Android keeps a set.
			Category = category;
			return this;
		}

		public Intent SetData(Android.Net.Uri data)
		{
			Data = data;
			return this;
		}

		public Intent SetFlags(ActivityFlags flags)
		{
			Flags = flags;
			return this;
		}

		public override string ToString()
		{
			return Data == null ? Action : Action + " " + Data;
		}
	}

	public class ActivityNotFoundException : Exception
	{
	}

	public class DialogClickEventArgs : EventArgs
	{
	}
}

namespace Android.Content.PM
{
	public enum LaunchMode
	{
		Multiple = 0,
		SingleTop = 1
	}
}

// Stand-in for Plugin.CurrentActivity, Firebase.Analytics, AndroidX.Core, Google.Android.Material and Branch's Android init as the head calls them.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Plugin.CurrentActivity
{
	public interface ICurrentActivity
	{
		Activity Activity { get; set; }

		Context AppContext { get; }

		void Init(Activity activity, Bundle bundle);
	}

	public static class CrossCurrentActivity
	{
		public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

		sealed class CurrentActivityImplementation : ICurrentActivity
		{
			public Activity Activity { get; set; }

			public Context AppContext => Android.App.Application.Context;

			public void Init(Activity activity, Bundle bundle)
			{
				// Only stores the activity; the plugin also registers lifecycle callbacks so
				// Activity follows whichever activity is current.
				Activity = activity;
			}
		}
	}
}

namespace Firebase.Analytics
{
	/// <summary>
	/// Writes each call as one line on the console.
	/// </summary>
	public class FirebaseAnalytics
	{
		static readonly FirebaseAnalytics Instance = new FirebaseAnalytics();

		public static FirebaseAnalytics GetInstance(Context context)
		{
			return Instance;
		}

		public void SetUserId(string id)
		{
			Console.WriteLine("[analytics] user " + id);
		}

		public void LogEvent(string name, Bundle parameters)
		{
			Console.WriteLine("[analytics] event " + name + (parameters == null ? "" : " " + parameters));
		}
	}
}

namespace BranchXamarinSDK
{
	public static class BranchAndroid
	{
		/// <summary>
		/// Starts the Branch session: no link opened the app here, so the session completes with
		/// no link data.
		/// </summary>
		public static void Init(Context context, string branchKey, IBranchSessionInterface callback)
		{
			Console.WriteLine("[branch] session started");
			callback.InitSessionComplete(new System.Collections.Generic.Dictionary<string, object> { ["+clicked_branch_link"] = false });
		}
	}
}

namespace AndroidX.Core.Content
{
	public static class ContextCompat
	{
		/// <summary>
		/// There are no resources: every colour is opaque black.
		/// </summary>
		public static int GetColor(Context context, int id)
		{
			return unchecked((int)0xFF000000);
		}

		/// <summary>
		/// Every permission the app asks for is granted here.
		/// </summary>
		public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission)
		{
			return Android.Content.PM.Permission.Granted;
		}
	}
}

namespace Google.Android.Material.Badge
{
	public class BadgeDrawable
	{
		public int Number { get; set; }

		public int VerticalOffset { get; set; }

		public int BackgroundColor { get; set; }

		public bool Visible { get; private set; }

		public void SetVisible(bool visible)
		{
			Visible = visible;
		}
	}
}

namespace Google.Android.Material.Navigation
{
	public class NavigationBarView : View
	{
		public NavigationBarView(Context context) : base(context)
		{
		}

		public class ItemSelectedEventArgs : EventArgs
		{
			public IMenuItem Item { get; set; }
		}
	}
}

namespace Google.Android.Material.BottomNavigation
{
	public class BottomNavigationView : Google.Android.Material.Navigation.NavigationBarView
	{
		readonly System.Collections.Generic.Dictionary<int, Google.Android.Material.Badge.BadgeDrawable> _badges = new System.Collections.Generic.Dictionary<int, Google.Android.Material.Badge.BadgeDrawable>();

		public BottomNavigationView(Context context) : base(context)
		{
		}

		public IMenu Menu { get; set; }

		public Google.Android.Material.Badge.BadgeDrawable GetBadge(int menuItemId)
		{
			return _badges.TryGetValue(menuItemId, out var badge) ? badge : null;
		}

		public Google.Android.Material.Badge.BadgeDrawable GetOrCreateBadge(int menuItemId)
		{
			if (!_badges.TryGetValue(menuItemId, out var badge))
			{
				badge = _badges[menuItemId] = new Google.Android.Material.Badge.BadgeDrawable();
			}
			return badge;
		}
	}
}

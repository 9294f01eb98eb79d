// Stand-in for Plugin.CurrentActivity, Firebase.Analytics, AndroidX.Core and Google.Android.Material as the head calls them.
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

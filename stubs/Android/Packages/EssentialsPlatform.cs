// Stand-in for the Android part of Xamarin.Essentials (Platform), which takes Android types; the rest is in stubs/Xamarin.Essentials.
using Android.App;
using Android.Content;
using Android.OS;

namespace Xamarin.Essentials
{
	public static class Platform
	{
		public static Activity CurrentActivity { get; private set; }

		public static Context AppContext => CurrentActivity;

		public static void Init(Activity activity, Bundle bundle)
		{
			CurrentActivity = activity;
		}
	}
}

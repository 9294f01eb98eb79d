/*
 * Switches the Android status bar between dark and light styling. SetColorFontStatusBar changes
 * only the icon colour and layout flags on the Essentials current activity. SetBGStatusBar also
 * paints the bar background on the main thread, after GetCurrentWindow prepares the window so that
 * a bar colour can be drawn.
 */
using Android.OS;
using Android.Views;
using BeldaRo.Droid.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaRo.Droid.Platform
{
	public class DeviceStatusBarService : BeldaRo.Platform.IDeviceStatusBarService
	{
		public void SetColorFontStatusBar(BeldaRo.Platform.StatusBarColor targetStatusBarColor)
		{
			var window = Xamarin.Essentials.Platform.CurrentActivity.Window;
			var decorView = Xamarin.Essentials.Platform.CurrentActivity.Window.DecorView;
			if (targetStatusBarColor == BeldaRo.Platform.StatusBarColor.Black)
			{
				// LightStatusBar gives dark icons that suit a light bar. Values other than Black
				// and White change nothing.
				decorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LightStatusBar | SystemUiFlags.LayoutFullscreen);
			}
			else if (targetStatusBarColor == BeldaRo.Platform.StatusBarColor.White)
			{
				decorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutFullscreen | SystemUiFlags.LayoutStable);
				window.SetWindowFlag(WindowManagerFlags.TranslucentStatus, false);
				window.SetStatusBarColor(Android.Graphics.Color.Transparent);
			}
		}

		public void SetBGStatusBar(bool isBlack)
		{
			// Runs only on API 23 or later, where the LightStatusBar flag exists. Older devices
			// keep their bar unchanged.
			if ((int)Build.VERSION.SdkInt >= 23)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					var window = GetCurrentWindow();

					window.DecorView.SystemUiVisibility = isBlack ? (StatusBarVisibility)(SystemUiFlags.LayoutFullscreen) : (StatusBarVisibility)(SystemUiFlags.LightStatusBar | SystemUiFlags.LayoutFullscreen);
					window.SetStatusBarColor(global::Android.Graphics.Color.ParseColor(isBlack ? "#000000" : ("#ffffff")));

				});
			}
		}

		private Android.Views.Window GetCurrentWindow()
		{
			var window = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.Window;
			// SetStatusBarColor has a visible effect only when the window draws system bar
			// backgrounds and is not translucent.
			window.ClearFlags(WindowManagerFlags.TranslucentStatus);
			window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
			return window;
		}
	}
}

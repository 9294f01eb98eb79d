/*
 * Sets or clears the given window flag bits by editing the window's layout attributes and
 * assigning them back to the window.
 */
using System;
using Android.Runtime;
using Android.Views;

namespace BeldaRo.Droid.Extensions
{
	public static class WindowExtensions
	{
		public static void SetWindowFlag(this Window window, WindowManagerFlags bits, bool on)
		{
			var attrs = window.Attributes;
			if (on)
				attrs.Flags |= bits;
			else
				attrs.Flags &= (~bits);
			window.Attributes = attrs;
		}
	}
}

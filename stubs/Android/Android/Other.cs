// Stand-in for Mono.Android's smaller namespaces: locations, permissions, URIs, settings, colours, widgets and the Java object handle.
using System;
using System.Globalization;
using Android.Content;

namespace Android.Runtime
{
	public interface IJavaObject
	{
		IntPtr Handle { get; }
	}

	public static class ResourceIdManager
	{
		/// <summary>
		/// The ids of the head's resources are the ones the designer holds; there is nothing to update.
		/// </summary>
		public static void UpdateIdValues()
		{
		}
	}
}

namespace Android.Locations
{
	public class LocationManager
	{
		public const string GpsProvider = "gps";

		/// <summary>
		/// The GPS is on when the setting BELDARO_LOCATION is set.
		/// </summary>
		public bool IsProviderEnabled(string provider)
		{
			return provider == GpsProvider && !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("BELDARO_LOCATION"));
		}
	}
}

namespace Android
{
	public static class Manifest
	{
		public static class Permission
		{
			public const string Camera = "android.permission.CAMERA";
		}
	}
}

namespace Android.Content.PM
{
	public enum Permission
	{
		Denied = -1,
		Granted = 0
	}
}

namespace Android.Net
{
	public class Uri
	{
		readonly string _text;

		Uri(string text)
		{
			_text = text;
		}

		public static Uri Parse(string uriString)
		{
			return new Uri(uriString);
		}

		public override string ToString()
		{
			return _text;
		}
	}
}

namespace Android.Provider
{
	public static class Settings
	{
		public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";

		public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
	}
}

namespace Android.Graphics
{
	public struct Color
	{
		public Color(int argb)
		{
			Argb = argb;
		}

		public int Argb { get; }

		public static Color Transparent => new Color(0);

		/// <summary>
		/// Parses "#RRGGBB" or "#AARRGGBB".
		/// </summary>
		public static Color ParseColor(string colorString)
		{
			var value = uint.Parse(colorString.TrimStart('#'), NumberStyles.HexNumber);
			return new Color(unchecked((int)(colorString.Length == 7 ? value | 0xFF000000 : value)));
		}

		public override string ToString()
		{
			return "#" + Argb.ToString("X8");
		}
	}
}

namespace Android.Graphics.Drawables
{
	public class Drawable
	{
	}
}

namespace Android.Text
{
	public interface IKeyListener
	{
	}
}

namespace Android.Widget
{
	public class EditText : Android.Views.View
	{
		public EditText(Context context) : base(context)
		{
		}

		public string Text { get; set; }

		public Android.Text.IKeyListener KeyListener { get; set; }
	}

	public class DatePicker
	{
		public long MinDate { get; set; }

		public long MaxDate { get; set; }

		public DateTime DateTime { get; set; }
	}
}

// Stand-in for Mono.Android's Android.Views: the window (flags and status-bar colour kept for tests), views, menus and the soft keyboard.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
	[Flags]
	public enum WindowManagerFlags
	{
		TranslucentStatus = 0x4000000,
		DrawsSystemBarBackgrounds = unchecked((int)0x80000000)
	}

	[Flags]
	public enum SystemUiFlags
	{
		LayoutStable = 0x100,
		LayoutFullscreen = 0x400,
		LightStatusBar = 0x2000
	}

	public enum StatusBarVisibility
	{
		Visible = 0
	}

	public class WindowManagerLayoutParams
	{
		public WindowManagerFlags Flags { get; set; }
	}

	public class Window
	{
		WindowManagerLayoutParams _attributes = new WindowManagerLayoutParams();

		/// <summary>
		/// A copy, as on Android: assign it back to apply changed flags.
		/// </summary>
		public WindowManagerLayoutParams Attributes
		{
			get => new WindowManagerLayoutParams { Flags = _attributes.Flags };
			set => _attributes = new WindowManagerLayoutParams { Flags = value.Flags };
		}

		public View DecorView { get; } = new View(Android.App.Application.Context);

		public Color StatusBarColor { get; set; }

		public void SetStatusBarColor(Color color)
		{
			StatusBarColor = color;
		}

		public void AddFlags(WindowManagerFlags flags)
		{
			_attributes.Flags |= flags;
		}

		public void ClearFlags(WindowManagerFlags flags)
		{
			_attributes.Flags &= ~flags;
		}
	}

	public class ViewTreeObserver
	{
		public event EventHandler GlobalLayout;

		/// <summary>
		/// A layout pass of the view tree, as when the window's size changes.
		/// </summary>
		public void DispatchOnGlobalLayout()
		{
			GlobalLayout?.Invoke(this, EventArgs.Empty);
		}
	}

	public class View : IDisposable
	{
		public View(Context context)
		{
			Context = context;
		}

		public event EventHandler Click;

		public event EventHandler<FocusChangeEventArgs> FocusChange;

		public Context Context { get; }

		public StatusBarVisibility SystemUiVisibility { get; set; }

		public ViewTreeObserver ViewTreeObserver { get; } = new ViewTreeObserver();

		public Drawable Background { get; set; }

		public bool Enabled { get; set; } = true;

		public void ClearFocus()
		{
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		public class FocusChangeEventArgs : EventArgs
		{
			public bool HasFocus { get; set; }
		}
	}

	public interface IMenuItem
	{
		string TitleCondensedFormatted { get; }
	}

	public interface IMenu
	{
		IMenuItem GetItem(int index);
	}
}

namespace Android.Views.InputMethods
{
	public class InputMethodManager : Android.Runtime.IJavaObject
	{
		static bool s_acceptingText;

		/// <summary>
		/// True while the soft keyboard is up for a text field.
		/// </summary>
		public bool IsAcceptingText => s_acceptingText;

		public IntPtr Handle => new IntPtr(1);

		/// <summary>
		/// The phone's soft keyboard comes up for a focused text field, or goes: the window whose
		/// decor view is given lays out again.
		/// </summary>
		public static void SetSoftKeyboard(Android.Views.View decorView, bool shown)
		{
			s_acceptingText = shown;
			decorView.ViewTreeObserver.DispatchOnGlobalLayout();
		}
	}
}

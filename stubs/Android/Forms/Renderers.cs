// Stand-in for Xamarin.Forms.Platform.Android's renderer types: the platform creates the ones the head exports; nothing is drawn.
using System;
using System.ComponentModel;
using Android.Content;
using Google.Android.Material.BottomNavigation;

namespace Xamarin.Forms.Platform.Android
{
	/// <summary>
	/// Renderers here only keep their element and tab titles; unlike Xamarin.Forms, nothing is
	/// drawn.
	/// </summary>
	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement OldElement { get; }

		public TElement NewElement { get; }
	}

	public interface IVisualElementRenderer
	{
		void SetElement(VisualElement element);
	}

	public class ViewRenderer<TView, TNativeView> : global::Android.Views.View, IVisualElementRenderer where TView : View where TNativeView : global::Android.Views.View
	{
		public ViewRenderer(Context context) : base(context)
		{
		}

		public TView Element { get; private set; }

		/// <summary>
		/// Takes the element: OnElementChanged, then OnElementPropertyChanged on each of its changes.
		/// </summary>
		public void SetElement(VisualElement element)
		{
			var old = Element;
			Element = (TView)element;
			// Unlike Xamarin.Forms, this stub does not detach this handler from the previous
			// element.
			element.PropertyChanged += OnElementPropertyChanged;
			OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
		}

		public TNativeView Control { get; private set; }

		protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
		{
			Element = e.NewElement;
		}

		protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		protected void SetNativeControl(TNativeView control)
		{
			Control = control;
		}
	}

	public interface IShellBottomNavViewAppearanceTracker : IDisposable
	{
		void SetAppearance(BottomNavigationView bottomView, IShellAppearanceElement appearance);

		void ResetAppearance(BottomNavigationView bottomView);
	}

	/// <summary>
	/// The shell's tab bar: for each shown shell item a bottom view whose menu holds the item's
	/// sections, dressed by the appearance tracker of that item.
	/// </summary>
	public class ShellRenderer : IVisualElementRenderer
	{
		readonly Context _context;

		public ShellRenderer(Context context)
		{
			_context = context;
		}

		public BottomNavigationView BottomView { get; private set; }

		public void SetElement(VisualElement element)
		{
			var shell = (Shell)element;
			ShowItem(shell.CurrentItem);
			shell.PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == nameof(Shell.CurrentItem))
				{
					ShowItem(shell.CurrentItem);
				}
			};
		}

		void ShowItem(ShellItem item)
		{
			BottomView = new BottomNavigationView(_context) { Menu = new SectionMenu(item) };
			CreateBottomNavViewAppearanceTracker(item)?.SetAppearance(BottomView, null);
		}

		sealed class SectionMenu : global::Android.Views.IMenu
		{
			readonly ShellItem _item;

			public SectionMenu(ShellItem item)
			{
				_item = item;
			}

			public global::Android.Views.IMenuItem GetItem(int index)
			{
				// Past the last section this stub gives null, while Android's menu throws.
				return _item != null && index < _item.Items.Count ? new SectionItem(_item.Items[index]) : null;
			}
		}

		sealed class SectionItem : global::Android.Views.IMenuItem
		{
			readonly ShellSection _section;

			public SectionItem(ShellSection section)
			{
				_section = section;
			}

			public string TitleCondensedFormatted => _section.Title;
		}

		protected virtual IShellBottomNavViewAppearanceTracker CreateBottomNavViewAppearanceTracker(ShellItem shellItem)
		{
			// Null here, so no appearance is set; Xamarin.Forms returns its default tracker.
			return null;
		}
	}
}

namespace Xamarin.Forms
{
	/// <summary>
	/// Registers a renderer for an element type (Forms.Init collects these).
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
		{
		}
	}
}

// Stand-in for Xamarin.Forms.Platform.Android's Platform: the modal stack, Appearing/Disappearing, the alerts, picker dialogs and exported renderers, with nothing drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
	public class Platform : INavigation
	{
		readonly List<Page> _modalStack = new List<Page>();
		readonly List<object> _dialogs = new List<object>();
		List<Page> _visible = new List<Page>();
		readonly ConditionalWeakTable<CarouselView, object> _carouselPositions = new ConditionalWeakTable<CarouselView, object>();
		readonly ConditionalWeakTable<VisualElement, object> _attached = new ConditionalWeakTable<VisualElement, object>();
		static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> s_renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

		internal Platform(Application application)
		{
			Application = application;
			application.NavigationProxy.Inner = this;
			MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => AddDialog(page, args));
			MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => AddDialog(page, args));
			MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) => AddDialog(page, args));
			Looper.MainLooper.AfterWork = UpdateVisiblePages;
			// The user is awaited while a dialog is open, or a toolkit popup (its PopupHostPage) is on top.
			Looper.MainLooper.WaitsForUser = () => _dialogs.Count > 0 || _modalStack.LastOrDefault()?.GetType().Name == "PopupHostPage";
		}

		public static Platform Current { get; internal set; }

		public Application Application { get; }

		/// <summary>
		/// Alerts, action sheets and prompts (Xamarin.Forms.Internals' AlertArguments,
		/// ActionSheetArguments, PromptArguments; a picker's items come as an action sheet) and date
		/// dialogs waiting for an answer; the last is on top.
		/// </summary>
		public IReadOnlyList<object> Dialogs => _dialogs;

		/// <summary>
		/// The shown pages, outermost first: the top modal page (else MainPage) and the pages it
		/// presents (a NavigationPage's, a TabbedPage's, a FlyoutPage's or a Shell's current page).
		/// </summary>
		public IReadOnlyList<Page> VisiblePages
		{
			get
			{
				var pages = new List<Page>();
				var page = _modalStack.LastOrDefault() ?? Application.MainPage;
				while (page != null)
				{
					pages.Add(page);
					switch (page)
					{
						case Shell shell:
							var content = shell.CurrentItem?.CurrentItem?.CurrentItem as IShellContentController;
							content?.GetOrCreateContent();
							page = shell.CurrentPage;
							break;
						case NavigationPage navigationPage:
							page = navigationPage.CurrentPage;
							break;
						case FlyoutPage flyoutPage:
							page = flyoutPage.IsPresented ? flyoutPage.Flyout : flyoutPage.Detail;
							break;
						case IPageContainer<Page> container:
							page = container.CurrentPage;
							break;
						default:
							page = null;
							break;
					}
				}
				return pages;
			}
		}

		/// <summary>
		/// Puts a native dialog on the screen.
		/// </summary>
		internal void ShowDialog(object dialog)
		{
			_dialogs.Add(dialog);
		}

		/// <summary>
		/// Takes the answered dialog off the screen.
		/// </summary>
		public void RemoveDialog(object dialog)
		{
			_dialogs.Remove(dialog);
		}

		/// <summary>
		/// The hardware back key: closes the top dialog, else lets the top modal page or the main
		/// page handle it (a modal page that doesn't is popped). False when nothing handled it.
		/// </summary>
		public bool SendBackButtonPressed()
		{
			var dialog = _dialogs.LastOrDefault();
			if (dialog != null)
			{
				_dialogs.Remove(dialog);
				(dialog as AlertArguments)?.SetResult(false);
				(dialog as ActionSheetArguments)?.SetResult(((ActionSheetArguments)dialog).Cancel);
				(dialog as PromptArguments)?.SetResult(null);
				(dialog as global::Android.App.DatePickerDialog)?.Cancel();
				return true;
			}
			var modal = _modalStack.LastOrDefault();
			if (modal != null)
			{
				if (!modal.SendBackButtonPressed())
				{
					PopModalAsync();
				}
				return true;
			}
			return Application.MainPage?.SendBackButtonPressed() == true;
		}

		/// <summary>
		/// Keeps a dialog of a page of this application; one of an application started before in
		/// the same process (its activity is gone) is not shown.
		/// </summary>
		void AddDialog(Page page, object args)
		{
			Element root = page;
			while (root.Parent != null)
			{
				root = root.Parent;
			}
			if (root is Application application && application != Application)
			{
				return;
			}
			_dialogs.Add(args);
		}

		internal void Detach()
		{
			MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
			MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
			MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
		}

		/// <summary>
		/// Sends Disappearing to the pages no longer shown and Appearing to the newly shown ones. A
		/// Shell does this itself for its own pages.
		/// </summary>
		void UpdateVisiblePages()
		{
			foreach (var page in VisiblePages)
			{
				SyncCarousels(page);
				CreateRenderer(page);
				Attach(page);
			}
			for (var i = 0; i < 10; i++)
			{
				var visible = VisiblePages;
				foreach (var page in visible)
				{
					page.IsPlatformEnabled = true;
				}
				var now = Application.MainPage is Shell shell ? new[] { shell }.Concat(_modalStack.Count > 0 ? visible : new Page[0]).ToList() : visible.ToList();
				if (now.SequenceEqual(_visible))
				{
					return;
				}
				var before = _visible;
				_visible = now;
				foreach (var page in Enumerable.Reverse(before).Where(p => !now.Contains(p)))
				{
					page.SendDisappearing();
				}
				foreach (var page in now.Where(p => !before.Contains(p)))
				{
					page.SendAppearing();
				}
			}
		}

		/// <summary>
		/// What the renderers of a shown page's views do: a view asked for focus takes it (a picker
		/// opens its items' dialog), and a view of a type with an exported renderer gets one.
		/// </summary>
		void Attach(Element element)
		{
			foreach (var child in ((IElementController)element).LogicalChildren.Where(c => !(c is Page)))
			{
				if (child is View view && !_attached.TryGetValue(view, out _))
				{
					_attached.Add(view, null);
					view.FocusChangeRequested += OnFocusChangeRequested;
					CreateRenderer(view);
				}
				Attach(child);
			}
		}

		/// <summary>
		/// The renderer the head exports for the element's type, made once, if there is one.
		/// </summary>
		static void CreateRenderer(VisualElement element)
		{
			var rendererType = Registrar.Registered.GetHandlerType(element.GetType());
			if (rendererType != null && typeof(IVisualElementRenderer).IsAssignableFrom(rendererType) && !s_renderers.TryGetValue(element, out _))
			{
				var renderer = (IVisualElementRenderer)Activator.CreateInstance(rendererType, Forms.Context);
				s_renderers.Add(element, renderer);
				renderer.SetElement(element);
			}
		}

		public static IVisualElementRenderer GetRenderer(VisualElement element)
		{
			return s_renderers.TryGetValue(element, out var renderer) ? renderer : null;
		}

		void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
		{
			var view = (VisualElement)sender;
			((IVisualElementController)view).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, e.Focus);
			e.Result = true;
			if (e.Focus && view is Picker picker)
			{
				ShowItems(picker);
			}
		}

		/// <summary>
		/// A picker's dialog: its items and Cancel; an item sets the selection, then the focus goes.
		/// </summary>
		async void ShowItems(Picker picker)
		{
			var items = picker.Items.ToList();
			var sheet = new ActionSheetArguments(picker.Title, "Cancel", null, items);
			_dialogs.Add(sheet);
			var choice = await sheet.Result.Task;
			if (choice != sheet.Cancel)
			{
				picker.SelectedIndex = items.IndexOf(choice);
			}
			((IVisualElementController)picker).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
		}

		/// <summary>
		/// What a carousel's renderer keeps: the shown item is CurrentItem, a new Position moves it,
		/// and it is the item at Position when CurrentItem is not among the items (at first, or
		/// after new items).
		/// </summary>
		void SyncCarousels(Element element)
		{
			foreach (var child in ((IElementController)element).LogicalChildren)
			{
				if (child is CarouselView carousel && carousel.ItemsSource != null)
				{
					var items = carousel.ItemsSource.Cast<object>().ToList();
					var moved = _carouselPositions.TryGetValue(carousel, out var last) && (int)last != carousel.Position;
					var index = items.IndexOf(carousel.CurrentItem);
					if (items.Count > 0 && (moved || index < 0))
					{
						index = Math.Clamp(carousel.Position, 0, items.Count - 1);
						carousel.CurrentItem = items[index];
					}
					if (index >= 0)
					{
						carousel.Position = index;
					}
					_carouselPositions.AddOrUpdate(carousel, carousel.Position);
				}
				if (!(child is Page))
				{
					SyncCarousels(child);
				}
			}
		}

		#region INavigation

		public IReadOnlyList<Page> ModalStack => _modalStack;

		public IReadOnlyList<Page> NavigationStack => new List<Page>();

		public Task PushModalAsync(Page page)
		{
			return PushModalAsync(page, true);
		}

		public Task PushModalAsync(Page page, bool animated)
		{
			if (page.Parent == null)
			{
				page.Parent = Application;
			}
			page.NavigationProxy.Inner = this;
			_modalStack.Add(page);
			return Task.CompletedTask;
		}

		public Task<Page> PopModalAsync()
		{
			return PopModalAsync(true);
		}

		public Task<Page> PopModalAsync(bool animated)
		{
			var page = _modalStack.Last();
			_modalStack.Remove(page);
			if (page.Parent == Application)
			{
				page.Parent = null;
			}
			return Task.FromResult(page);
		}

		public void InsertPageBefore(Page page, Page before)
		{
			throw new InvalidOperationException("InsertPageBefore is not supported globally on Android, please use a NavigationPage.");
		}

		public Task<Page> PopAsync()
		{
			return PopAsync(true);
		}

		public Task<Page> PopAsync(bool animated)
		{
			throw new InvalidOperationException("PopAsync is not supported globally on Android, please use a NavigationPage.");
		}

		public Task PopToRootAsync()
		{
			return PopToRootAsync(true);
		}

		public Task PopToRootAsync(bool animated)
		{
			throw new InvalidOperationException("PopToRootAsync is not supported globally on Android, please use a NavigationPage.");
		}

		public Task PushAsync(Page root)
		{
			return PushAsync(root, true);
		}

		public Task PushAsync(Page root, bool animated)
		{
			throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
		}

		public void RemovePage(Page page)
		{
			throw new InvalidOperationException("RemovePage is not supported globally on Android, please use a NavigationPage.");
		}

		#endregion
	}
}

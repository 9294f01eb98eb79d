// The host's text screen: shows the top dialog or the current page as text lines and works them like a finger would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Android.App;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using FormsPlatform = Xamarin.Forms.Platform.Android.Platform;

namespace AndroidHost
{
	/// <summary>
	/// Operations on what the screen shows: Tap, Type, Pick, Back, Answer; Render prints it. Call
	/// them on the thread that launched the activity (the main thread).
	/// </summary>
	public class Screen
	{
		readonly ConditionalWeakTable<Element, Dictionary<object, Element>> _itemViews = new ConditionalWeakTable<Element, Dictionary<object, Element>>();
		readonly Looper _looper;
		string _promptText;

		Screen(Looper looper, Activity activity)
		{
			_looper = looper;
			Activity = activity;
		}

		public Activity Activity { get; }

		public FormsPlatform Platform => FormsPlatform.Current;

		public bool Quitting => _looper.Quitting;

		/// <summary>
		/// How long one input's work may take at most.
		/// </summary>
		public static TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

		/// <summary>
		/// Starts the activity as Android does (create, start, window focus) on the calling thread,
		/// which becomes the main thread, and runs the work that follows.
		/// </summary>
		public static Screen Launch(Type activityType)
		{
			// Android gives an app its data folder as its personal folder; on Linux that folder is
			// the XDG documents folder (empty when missing), so it is set to the data folder.
			System.IO.Directory.CreateDirectory(Xamarin.Essentials.FileSystem.AppDataDirectory);
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", System.IO.Path.GetFullPath(Xamarin.Essentials.FileSystem.AppDataDirectory));
			var looper = Looper.PrepareMainLooper();
			var activity = (Activity)Activator.CreateInstance(activityType);
			var screen = new Screen(looper, activity);
			var instrumentation = new Instrumentation();
			screen.Run(() =>
			{
				instrumentation.CallActivityOnCreate(activity, null);
				instrumentation.CallActivityOnStart(activity);
				activity.OnWindowFocusChanged(true);
				Firebase.Messaging.FirebaseMessagingService.Start(activity);
			});
			return screen;
		}

		/// <summary>
		/// Runs one command line: tap, type, pick, back, answer, pull, wait, push (a push notification with that JSON data, opened).
		/// </summary>
		public void Execute(string line)
		{
			var parts = line.Trim().Split(' ', 2);
			var rest = parts.Length > 1 ? parts[1].Trim() : "";
			var pair = rest.Split(' ', 2);
			var second = pair.Length > 1 ? pair[1] : "";
			switch (parts[0])
			{
				case "tap":
					Tap(rest);
					break;
				case "type":
					Type(pair[0], second);
					break;
				case "pick":
					Pick(pair[0], second);
					break;
				case "back":
					Back();
					break;
				case "answer":
					Answer(rest);
					break;
				case "pull":
					Pull();
					break;
				case "wait":
					Wait(TimeSpan.FromSeconds(double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)));
					break;
				case "push":
					Run(() => Firebase.Messaging.FirebaseMessagingService.Deliver(Activity, rest));
					break;
				case "":
					Run(() => { });
					break;
				default:
					throw new InvalidOperationException("unknown command: " + parts[0] + " (tap, type, pick, back, answer, pull, wait, push, quit)");
			}
		}

		/// <summary>
		/// Taps the element with that name or text: a button, an image button, a view with a tap
		/// gesture, a list item, a switch or check box, a radio button, a toolbar item, a tab or a
		/// text field (it takes the focus).
		/// </summary>
		public void Tap(string target)
		{
			NoDialog();
			var line = Find(target);
			// A list item takes the tap of the view under the finger: its text's nearest tappable view;
			// a named view without a tap of its own (a NavigationButton) lands on the button it shows.
			var action = line.Tap ?? TapAction(line.Element)
				?? Lines(true).Where(l => l.List != null && l.List == line.List && l.Label == line.Label && l.Element != line.Element).Select(l => TapAction(l.Element)).FirstOrDefault(a => a != null)
				?? (line.Element == null ? null : Descendants(line.Element).OfType<Button>().Select(b => (Action)b.SendClicked).FirstOrDefault());
			if (action == null)
			{
				throw new InvalidOperationException("\"" + target + "\" can't be tapped");
			}
			if (!Disabled(line.Element))
			{
				Run(action);
			}
		}

		/// <summary>
		/// A disabled view or layout takes the touches and the typing on it and inside it: nothing happens.
		/// </summary>
		private static bool Disabled(Element element)
		{
			for (var e = element; e != null; e = e.Parent)
			{
				if (e is VisualElement visual && !visual.IsEnabled)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Types into an entry, editor or search bar (or into the open prompt), then completes it.
		/// </summary>
		public void Type(string name, string text)
		{
			if (Platform.Dialogs.LastOrDefault() is PromptArguments)
			{
				_promptText = text;
				return;
			}
			NoDialog();
			var element = Find(name).Element;
			if (Disabled(element))
			{
				return;
			}
			Run(() =>
			{
				// A finger on the field focuses it; the keyboard's Done clears the focus.
				((IVisualElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
				Android.Views.InputMethods.InputMethodManager.SetSoftKeyboard(Activity.Window.DecorView, true);
				switch (element)
				{
					case Entry entry:
						entry.Text = text;
						entry.SendCompleted();
						break;
					case Editor editor:
						editor.Text = text;
						editor.SendCompleted();
						break;
					case SearchBar searchBar:
						searchBar.Text = text;
						searchBar.OnSearchButtonPressed();
						break;
					default:
						throw new InvalidOperationException("\"" + name + "\" takes no text");
				}
				((IVisualElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
				Android.Views.InputMethods.InputMethodManager.SetSoftKeyboard(Activity.Window.DecorView, false);
			});
		}

		/// <summary>
		/// Picks an item of a picker or a list, or a date or time.
		/// </summary>
		public void Pick(string name, string item)
		{
			NoDialog();
			var line = Find(name);
			Action action;
			switch (line.Element)
			{
				case Picker picker:
					var index = IndexOf(picker.Items.Cast<object>(), item, o => (string)o);
					action = () => picker.SelectedIndex = index;
					break;
				case DatePicker datePicker:
					var date = DateTime.Parse(item);
					action = () => datePicker.Date = date;
					break;
				case TimePicker timePicker:
					var time = TimeSpan.Parse(item);
					action = () => timePicker.Time = time;
					break;
				case ListView _:
				case ItemsView _:
					action = Lines(true).FirstOrDefault(l => l.List == line.Element && Matches(l.Text.TrimStart('-', ' '), item))?.Tap
						?? throw new InvalidOperationException("no item \"" + item + "\" in " + name);
					break;
				default:
					throw new InvalidOperationException("\"" + name + "\" has nothing to pick");
			}
			Run(action);
		}

		/// <summary>
		/// The hardware back key.
		/// </summary>
		public void Back()
		{
			Run(Activity.OnBackPressed);
		}

		/// <summary>
		/// Pulls the page's content down: its refresh view refreshes.
		/// </summary>
		public void Pull()
		{
			NoDialog();
			var refreshView = Descendants(Platform.VisiblePages.Last()).OfType<RefreshView>().FirstOrDefault(r => r.IsVisible && r.IsEnabled)
				?? throw new InvalidOperationException("nothing on the screen refreshes");
			Run(() => refreshView.IsRefreshing = true);
		}

		static IEnumerable<Element> Descendants(Element element)
		{
			foreach (var child in ((IElementController)element).LogicalChildren)
			{
				yield return child;
				foreach (var descendant in Descendants(child))
				{
					yield return descendant;
				}
			}
		}

		/// <summary>
		/// Lets that much time pass on the phone: its timers run as they come due.
		/// </summary>
		public void Wait(TimeSpan span)
		{
			_looper.Wait(span, Timeout);
		}

		/// <summary>
		/// Presses a button of the top dialog; for a prompt, other text is entered and accepted.
		/// </summary>
		public void Answer(string button)
		{
			var dialog = Platform.Dialogs.LastOrDefault() ?? throw new InvalidOperationException("no dialog is open");
			Action answer;
			switch (dialog)
			{
				case AlertArguments alert:
					if (!Matches(alert.Accept, button) && !Matches(alert.Cancel, button))
					{
						throw new InvalidOperationException("the alert has no button \"" + button + "\"");
					}
					answer = () => alert.SetResult(Matches(alert.Accept, button));
					break;
				case ActionSheetArguments sheet:
					var choice = sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).FirstOrDefault(b => Matches(b, button))
						?? throw new InvalidOperationException("the action sheet has no button \"" + button + "\"");
					answer = () => sheet.SetResult(choice);
					break;
				case PromptArguments prompt:
					var text = Matches(prompt.Accept, button) ? _promptText ?? prompt.InitialValue ?? "" : Matches(prompt.Cancel, button) ? null : button;
					answer = () => prompt.SetResult(text);
					break;
				case DatePickerDialog dateDialog:
					// A date is chosen on the calendar, then OK pressed.
					var ok = !Matches(dateDialog.CancelText, button);
					answer = () =>
					{
						if (ok && !Matches(dateDialog.OkText, button))
						{
							dateDialog.DatePicker.DateTime = DateTime.Parse(button, System.Globalization.CultureInfo.InvariantCulture);
						}
						dateDialog.Click(ok);
					};
					break;
				default:
					throw new InvalidOperationException("unknown dialog");
			}
			_promptText = null;
			Platform.RemoveDialog(dialog);
			Run(answer);
		}

		/// <summary>
		/// The top dialog if any, else the current page: one line per visible element.
		/// </summary>
		public string Render()
		{
			var text = new StringBuilder();
			switch (Platform?.Dialogs.LastOrDefault())
			{
				case AlertArguments alert:
					text.AppendLine("== alert: " + alert.Title + " ==");
					text.AppendLine(alert.Message);
					text.AppendLine(string.Join(" ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => "[" + b + "]")));
					return text.ToString();
				case ActionSheetArguments sheet:
					text.AppendLine("== action sheet: " + sheet.Title + " ==");
					foreach (var button in sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(b => b != null))
					{
						text.AppendLine("[" + button + "]");
					}
					return text.ToString();
				case PromptArguments prompt:
					text.AppendLine("== prompt: " + prompt.Title + " ==");
					text.AppendLine(prompt.Message);
					text.AppendLine("text: " + (_promptText ?? prompt.InitialValue ?? "(" + prompt.Placeholder + ")"));
					text.AppendLine(string.Join(" ", new[] { prompt.Accept, prompt.Cancel }.Where(b => b != null).Select(b => "[" + b + "]")));
					return text.ToString();
				case DatePickerDialog dateDialog:
					text.AppendLine("== date: " + dateDialog.DatePicker.DateTime.ToString("yyyy-MM-dd") + " ==");
					text.AppendLine("[" + dateDialog.OkText + "] [" + dateDialog.CancelText + "]");
					return text.ToString();
			}
			var page = Platform?.VisiblePages.LastOrDefault();
			text.AppendLine("== " + (string.IsNullOrEmpty(page?.Title) ? page?.GetType().Name : page.Title) + " ==");
			foreach (var line in Lines(false).Where(l => l.Text != null))
			{
				text.AppendLine(line.Text);
			}
			return text.ToString();
		}

		void Run(Action action)
		{
			_looper.Post(action);
			_looper.RunUntilIdle(Timeout);
		}

		void NoDialog()
		{
			if (Platform.Dialogs.Count > 0)
			{
				throw new InvalidOperationException("a dialog is open: answer it");
			}
		}

		static bool Matches(string text, string wanted)
		{
			return text != null && string.Equals(text.Trim(), wanted.Trim(), StringComparison.OrdinalIgnoreCase);
		}

		static int IndexOf(IEnumerable<object> items, string wanted, Func<object, string> text)
		{
			var list = items.ToList();
			var index = list.FindIndex(o => Matches(text(o), wanted));
			if (index < 0)
			{
				throw new InvalidOperationException("no item \"" + wanted + "\"");
			}
			return index;
		}

		/// <summary>
		/// Finds a visible element by name (x:Name, StyleId, AutomationId), then by its text.
		/// </summary>
		Line Find(string target)
		{
			var lines = Lines(true);
			return lines.FirstOrDefault(l => l.Name == target)
				?? lines.FirstOrDefault(l => Matches(l.Label, target))
				?? lines.FirstOrDefault(l => l.Label != null && l.Label.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0)
				?? throw new InvalidOperationException("nothing named \"" + target + "\" on the screen");
		}

		/// <summary>
		/// What a tap on this element does: the nearest tappable element at or above it.
		/// </summary>
		Action TapAction(Element element)
		{
			for (var e = element; e != null && !(e is Page); e = e.Parent)
			{
				var current = e;
				switch (current)
				{
					case Button button:
						return button.SendClicked;
					case ImageButton imageButton when !imageButton.InputTransparent:
						return imageButton.SendClicked;
					case Switch toggle:
						return () => toggle.IsToggled = !toggle.IsToggled;
					case CheckBox checkBox:
						return () => checkBox.IsChecked = !checkBox.IsChecked;
					case Entry _:
					case Editor _:
						return () => ((IVisualElementController)current).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
					case RadioButton radio when !radio.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
						// A radio drawn by a control template is checked by its own tap gesture, below.
						return () => radio.IsChecked = true;
				}
				var taps = (current as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
				if (taps?.Count > 0)
				{
					return () => taps.ForEach(t => t.SendTapped((View)current));
				}
				var itemTap = _itemTaps.FirstOrDefault(p => p.Key == current).Value;
				if (itemTap != null)
				{
					return itemTap;
				}
			}
			return null;
		}

		readonly Dictionary<Element, Action> _itemTaps = new Dictionary<Element, Action>();

		readonly Dictionary<string, int> _imageCounts = new Dictionary<string, int>();

		static bool Taps(View view)
		{
			return view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
		}

		sealed class Line
		{
			public string Text;
			public string Label;
			public string Name;
			public Element Element;
			public Element List;
			public Action Tap;
		}

		/// <summary>
		/// The current page's visible elements in tree order (with the elements inside list items
		/// when all is set), after the tabs and toolbar items.
		/// </summary>
		List<Line> Lines(bool all)
		{
			var lines = new List<Line>();
			_itemTaps.Clear();
			_imageCounts.Clear();
			var pages = Platform.VisiblePages;
			var names = new Dictionary<Element, string>();
			foreach (var shell in pages.OfType<Shell>())
			{
				foreach (var item in shell.Items.Where(i => i.IsVisible && i.FlyoutItemIsVisible || i.IsVisible && shell.Items.Count == 1))
				{
					// Top-level items are the flyout's entries: with the flyout disabled nothing shows them.
					if (shell.Items.Count > 1 && shell.FlyoutBehavior != FlyoutBehavior.Disabled)
					{
						lines.Add(new Line { Text = "<tab> " + item.Title + (item == shell.CurrentItem ? " *" : ""), Label = item.Title, Tap = () => shell.CurrentItem = item });
					}
				}
				var sections = shell.CurrentItem?.Items.Where(s => s.IsVisible).ToList() ?? new List<ShellSection>();
				var bottomView = (FormsPlatform.GetRenderer(shell) as Xamarin.Forms.Platform.Android.ShellRenderer)?.BottomView;
				foreach (var section in sections.Where(s => sections.Count > 1))
				{
					var shellItem = shell.CurrentItem;
					var badge = bottomView?.GetBadge(sections.IndexOf(section));
					lines.Add(new Line { Text = "<tab> " + section.Title + (badge?.Visible == true ? " (" + badge.Number + ")" : "") + (section == shellItem.CurrentItem ? " *" : ""), Label = section.Title, Tap = () => ((IShellItemController)shellItem).ProposeSection(section) });
				}
				var contents = shell.CurrentItem?.CurrentItem?.Items.Where(c => c.IsVisible).ToList() ?? new List<ShellContent>();
				foreach (var content in contents.Where(c => contents.Count > 1))
				{
					var section = shell.CurrentItem.CurrentItem;
					lines.Add(new Line { Text = "<tab> " + content.Title + (content == section.CurrentItem ? " *" : ""), Label = content.Title, Tap = () => section.CurrentItem = content });
				}
			}
			foreach (var tabbed in pages.OfType<TabbedPage>())
			{
				foreach (var child in tabbed.Children)
				{
					lines.Add(new Line { Text = "<tab> " + child.Title + (child == tabbed.CurrentPage ? " *" : ""), Label = child.Title, Tap = () => tabbed.CurrentPage = child });
				}
			}
			var page = pages.LastOrDefault();
			if (page == null)
			{
				return lines;
			}
			foreach (var item in pages.SelectMany(p => p.ToolbarItems).Distinct())
			{
				var toolbarItem = item;
				lines.Add(new Line { Text = "<toolbar> " + item.Text, Label = item.Text, Name = NameOf(item, names), Tap = ((IMenuItemController)toolbarItem).Activate });
			}
			Walk(page, lines, names, all, null);
			return lines;
		}

		void Walk(Element element, List<Line> lines, Dictionary<Element, string> names, bool all, Element list)
		{
			if (element is VisualElement visual && !visual.IsVisible)
			{
				return;
			}
			AddNames(element, names);
			var name = NameOf(element, names);
			var tag = name == null ? "" : "#" + name + ": ";
			string text = null;
			string label = null;
			switch (element)
			{
				case Label l:
					label = l.FormattedText?.ToString() ?? l.Text;
					// A tappable label shows its name too, so that one of several alike ("Editar") can be tapped.
					text = string.IsNullOrEmpty(label) ? null : label + (name != null && Taps(l) ? " #" + name : "");
					break;
				case Button b:
					label = b.Text;
					// A control's own button (a NavigationButton's) shows the control's name.
					var owner = name ?? (b.Parent?.Parent is ContentView control && names.TryGetValue(control, out var controlName) ? controlName : null);
					text = "[" + b.Text + "]" + (owner == null ? "" : " #" + owner);
					break;
				case ImageButton _:
					text = "[image]" + (name == null ? "" : " #" + name);
					break;
				case Image image when name != null && Taps(image):
					text = "[image] #" + name;
					break;
				case Image image when name == null && (Taps(image) || image.Parent is ContentView holder && Taps(holder)):
					// A tappable image (or one a tappable view holds) without a name is found by its
					// file's name, numbered from its second on the screen: ic_edit.png (2).
					label = (image.Source as FileImageSource)?.File;
					_imageCounts[label ?? ""] = _imageCounts.TryGetValue(label ?? "", out var count) ? count + 1 : 1;
					label += count > 0 ? " (" + (count + 1) + ")" : "";
					text = "[image] " + label;
					break;
				case Entry e:
					label = e.Placeholder;
					text = tag + (string.IsNullOrEmpty(e.Text) ? "(" + e.Placeholder + ")" : e.IsPassword ? new string('*', e.Text.Length) : e.Text);
					break;
				case Editor ed:
					label = ed.Placeholder;
					text = tag + (string.IsNullOrEmpty(ed.Text) ? "(" + ed.Placeholder + ")" : ed.Text);
					break;
				case SearchBar s:
					label = s.Placeholder;
					text = tag + (string.IsNullOrEmpty(s.Text) ? "(" + s.Placeholder + ")" : s.Text);
					break;
				case Switch sw:
					// An unnamed switch is found by its state ("tap off").
					label = sw.IsToggled ? "on" : "off";
					text = tag + label;
					break;
				case WebView web:
					text = web.Source is HtmlWebViewSource html
						? "[web] " + System.Text.RegularExpressions.Regex.Replace(System.Net.WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(html.Html ?? "", "<[^>]*>", " ")), @"\s+", " ").Trim()
						: "[web] " + ((web.Source as UrlWebViewSource)?.Url ?? web.GetType().GetProperty("Uri")?.GetValue(web));
					break;
				case CheckBox c:
					text = tag + (c.IsChecked ? "[x]" : "[ ]");
					break;
				case RadioButton r:
					// A view as content is walked below, like the radio's template.
					label = r.Content is View ? null : r.Content?.ToString();
					text = (r.IsChecked ? "(o) " : "( ) ") + label;
					break;
				case Picker p:
					label = p.Title;
					text = tag + (p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "(" + p.Title + ")") + " [" + string.Join(" | ", p.Items) + "]";
					break;
				case DatePicker d:
					text = tag + d.Date.ToString(d.Format);
					break;
				case TimePicker t:
					text = tag + t.Time;
					break;
				case ActivityIndicator a:
					text = a.IsRunning ? "(busy)" : null;
					break;
				case ListView _:
				case ItemsView _:
					text = name == null ? null : "#" + name + ":";
					break;
			}
			if (text != null || name != null)
			{
				lines.Add(new Line { Text = text, Label = label, Name = name, Element = element, List = list });
			}
			switch (element)
			{
				case ListView listView:
					AddItems(listView, listView.ItemsSource, listView.IsGroupingEnabled, lines, names, all);
					return;
				case CarouselView carousel:
					// A carousel shows one item: its current one.
					AddItems(carousel, carousel.CurrentItem == null ? carousel.ItemsSource : new[] { carousel.CurrentItem }, false, lines, names, all);
					return;
				case ItemsView itemsView:
					AddItems(itemsView, itemsView.ItemsSource, (itemsView as GroupableItemsView)?.IsGrouped == true, lines, names, all);
					return;
				case Picker _:
				case Page _ when element != Platform.VisiblePages.LastOrDefault():
					return;
			}
			foreach (var child in ((IElementController)element).LogicalChildren)
			{
				Walk(child, lines, names, all, list);
			}
		}

		/// <summary>
		/// One line per item: the texts of its template's labels (else the item's ToString).
		/// </summary>
		void AddItems(Element listElement, IEnumerable source, bool grouped, List<Line> lines, Dictionary<Element, string> names, bool all)
		{
			if (source == null)
			{
				return;
			}
			var groups = grouped ? source.Cast<object>().Select(g => (Group: g, Items: (g as IEnumerable)?.Cast<object>().ToList() ?? new List<object>())) : new[] { ((object)null, source.Cast<object>().ToList()) };
			var groupIndex = 0;
			foreach (var (group, items) in groups)
			{
				if (group != null)
				{
					lines.Add(new Line { Text = "-- " + group, Label = group.ToString(), List = listElement });
				}
				for (var i = 0; i < items.Count; i++)
				{
					var item = items[i];
					var view = ItemView(listElement, item);
					var inner = new List<Line>();
					if (view != null)
					{
						Walk(view is ViewCell viewCell ? viewCell.View : view, inner, names, all, listElement);
					}
					var texts = inner.Where(l => l.Text != null).Select(l => l.Text).ToList();
					if (view is TextCell textCell)
					{
						texts = new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t)).ToList();
					}
					var itemText = texts.Count > 0 ? string.Join(" | ", texts) : item?.ToString();
					var tap = SelectAction(listElement, item, view, groupIndex, i);
					if (view != null && tap != null)
					{
						_itemTaps[view is ViewCell vc && vc.View != null ? vc.View : view] = tap;
					}
					lines.Add(new Line { Text = "- " + itemText, Label = itemText, Element = view, List = listElement, Tap = tap });
					if (all)
					{
						lines.AddRange(inner.Select(l => { l.Text = null; return l; }));
					}
				}
				groupIndex++;
			}
		}

		Action SelectAction(Element listElement, object item, Element view, int groupIndex, int index)
		{
			switch (listElement)
			{
				case ListView listView:
					var cell = view as Cell ?? new TextCell { Text = item?.ToString(), BindingContext = item };
					return listView.IsGroupingEnabled ? () => listView.NotifyRowTapped(groupIndex, index, cell) : () => listView.NotifyRowTapped(index, cell);
				case SelectableItemsView selectable when selectable.SelectionMode == SelectionMode.Single:
					return () => selectable.SelectedItem = item;
				case SelectableItemsView selectable when selectable.SelectionMode == SelectionMode.Multiple:
					return () => selectable.SelectedItems.Add(item);
				default:
					return null;
			}
		}

		/// <summary>
		/// The item's template made once and kept, bound to the item, with the list as its parent.
		/// </summary>
		Element ItemView(Element listElement, object item)
		{
			var views = _itemViews.GetOrCreateValue(listElement);
			if (item == null)
			{
				return null;
			}
			if (views.TryGetValue(item, out var view))
			{
				return view;
			}
			var template = listElement is ListView listView ? listView.ItemTemplate : ((ItemsView)listElement).ItemTemplate;
			if (template is DataTemplateSelector selector)
			{
				template = selector.SelectTemplate(item, listElement);
			}
			view = template?.CreateContent() as Element;
			if (view != null)
			{
				view.BindingContext = item;
				view.Parent = listElement;
			}
			views[item] = view;
			return view;
		}

		static string NameOf(Element element, Dictionary<Element, string> names)
		{
			// The page's x:Name comes first: a control named in its own XAML (x:Name="this") keeps
			// that StyleId.
			if (names.TryGetValue(element, out var name))
			{
				return name;
			}
			if (!string.IsNullOrEmpty(element.StyleId))
			{
				return element.StyleId;
			}
			if (!string.IsNullOrEmpty(element.AutomationId))
			{
				return element.AutomationId;
			}
			return null;
		}

		/// <summary>
		/// x:Name fields of the app's own pages and views name their elements.
		/// </summary>
		static void AddNames(Element element, Dictionary<Element, string> names)
		{
			if (element.GetType().Assembly == typeof(Element).Assembly)
			{
				return;
			}
			foreach (var field in element.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => typeof(Element).IsAssignableFrom(f.FieldType)))
			{
				if (field.GetValue(element) is Element named && !names.ContainsKey(named) && named != element)
				{
					names[named] = field.Name;
					// A popup's host page holds the popup, whose own fields name the content shown.
					if (named is Xamarin.CommunityToolkit.UI.Views.Popup)
					{
						AddNames(named, names);
					}
				}
			}
		}
	}
}

// Stand-in for the ActiproSoftware Docking & MDI for WPF library: only the members this project's callers use; lays its windows out on WPF's own Grid and TabControl, docks and floats nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/docking", "ActiproSoftware.Windows.Controls.Docking")]

namespace ActiproSoftware.Windows.Controls.Docking {
	public enum DockingWindowState { Docked, AutoHide }

	// A window is an item of its tab control (ToolWindowContainer or TabbedMdiHost), so it is that control's
	// logical child and inherits its DataContext; a closed tool window stays there with its tab collapsed.
	// The window holding the keyboard focus is the site's active window; focus given to the window itself goes
	// back to the element inside it that had it last.
	public class DockingWindow : ContentControl {
		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(DockingWindow));
		private IInputElement lastFocused;
		public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
		public DockingWindowState State { get; set; }
		public ICommand ActivateCommand => new ActivateWindowCommand(this);
		internal DockSite DockSite => DockSite.Find(this);
		internal Selector Container => Parent as Selector;
		public void Activate() => Activate(true);

		// The tab's content is laid out before the window can take the focus.
		public void Activate(bool focus) {
			Visibility = Visibility.Visible;
			if (Container != null) Container.SelectedItem = this;
			if (DockSite != null) DockSite.ActiveWindow = this;
			if (focus) Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => Focus()));
		}

		protected override void OnPreviewGotKeyboardFocus(KeyboardFocusChangedEventArgs e) {
			base.OnPreviewGotKeyboardFocus(e);
			if (e.NewFocus is Visual element && element != this && IsAncestorOf(element)) lastFocused = e.NewFocus;
		}

		protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e) {
			base.OnGotKeyboardFocus(e);
			if (e.NewFocus == this) lastFocused?.Focus();
		}

		protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e) {
			base.OnIsKeyboardFocusWithinChanged(e);
			if ((bool)e.NewValue && DockSite != null) DockSite.ActiveWindow = this;
		}

		public void Close() {
			DockSite site = DockSite;
			if (site == null) return;
			site.OnWindowsClosing(new[] { this });
			if (this is DocumentWindow document) site.DocumentWindows.Remove(document);
			else Hide();
			if (site.ActiveWindow == this) site.ActiveWindow = null;
		}

		internal void Hide() {
			Visibility = Visibility.Collapsed;
			if (Container != null && Container.SelectedItem == this) Container.SelectedItem = Container.Items.OfType<DockingWindow>().FirstOrDefault(w => w.Visibility == Visibility.Visible);
		}

		// The tab shows the title (the window's name when it has none) and a button that closes the window.
		internal static void PrepareTab(TabItem tab, DockingWindow window) {
			var title = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
			title.SetBinding(TextBlock.TextProperty, new Binding(nameof(Title)) { Source = window, TargetNullValue = window.Name });
			var close = new Button { Content = "x", ToolTip = "Close", Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(3, 0, 3, 0) };
			close.Click += (sender, e) => window.Close();
			var header = new StackPanel { Orientation = Orientation.Horizontal };
			header.Children.Add(title);
			header.Children.Add(close);
			tab.Header = header;
			tab.SetBinding(VisibilityProperty, new Binding(nameof(Visibility)) { Source = window });
		}

		private class ActivateWindowCommand : ICommand {
			private readonly DockingWindow window;
			public ActivateWindowCommand(DockingWindow window) { this.window = window; }
			public event EventHandler CanExecuteChanged { add { } remove { } }
			public bool CanExecute(object parameter) => true;
			public void Execute(object parameter) => window.Activate();
		}
	}

	public class ToolWindow : DockingWindow { }

	public class DocumentWindow : DockingWindow {
		public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register("FileName", typeof(string), typeof(DocumentWindow));
	}

	public class DockingWindowEventArgs : RoutedEventArgs {
		public DockingWindowEventArgs(DockingWindow window) { Window = window; }
		public DockingWindow Window { get; }
	}

	public class DockingWindowsEventArgs : RoutedEventArgs {
		public DockingWindowsEventArgs(IEnumerable<DockingWindow> windows) { Windows = windows.ToList(); }
		public IList<DockingWindow> Windows { get; }
	}

	// Documents added to DocumentWindows are shown as tabs of the TabbedMdiHost inside the site.
	[ContentProperty(nameof(Child))]
	public class DockSite : ContentControl {
		private TabbedMdiHost host;

		public DockSite() { DocumentWindows.CollectionChanged += OnDocumentWindowsChanged; }

		public UIElement Child { get => Content as UIElement; set => Content = value; }
		public ObservableCollection<DocumentWindow> DocumentWindows { get; } = new ObservableCollection<DocumentWindow>();
		public DockingWindow ActiveWindow { get; set; }
		internal IEnumerable<ToolWindow> ToolWindows => FindAll<ToolWindow>(this);
		public event EventHandler<DockingWindowsEventArgs> WindowsOpened;
		public event EventHandler<DockingWindowsEventArgs> WindowsClosing;
		public event EventHandler<DockingWindowEventArgs> PrimaryDocumentChanged;

		// Focus given to the site itself goes to its active window.
		protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e) {
			base.OnGotKeyboardFocus(e);
			if (e.NewFocus == this) ActiveWindow?.Focus();
		}

		public void CloseAllDocuments() {
			if (DocumentWindows.Count == 0) return;
			OnWindowsClosing(DocumentWindows.ToArray());
			DocumentWindows.Clear();
			ActiveWindow = null;
		}

		public void CascadeDocuments() => ArrangeDocuments(null);
		public void TileDocumentsHorizontally() => ArrangeDocuments("Columns='1'");
		public void TileDocumentsVertically() => ArrangeDocuments("Rows='1'");

		private void ArrangeDocuments(string grid) {
			host ??= FindAll<TabbedMdiHost>(this).FirstOrDefault();
			host?.Arrange(grid);
		}

		internal void OnWindowsClosing(IEnumerable<DockingWindow> windows) => WindowsClosing?.Invoke(this, new DockingWindowsEventArgs(windows));

		internal void OnPrimaryDocumentChanged(DocumentWindow window) {
			if (window != null) ActiveWindow = window;
			PrimaryDocumentChanged?.Invoke(this, new DockingWindowEventArgs(window));
		}

		private void OnDocumentWindowsChanged(object sender, NotifyCollectionChangedEventArgs e) {
			host ??= FindAll<TabbedMdiHost>(this).FirstOrDefault();
			if (host == null) return;
			// the host holds only the documents: clearing them at once leaves no other document selected on the way
			if (e.Action == NotifyCollectionChangedAction.Reset) {
				host.Items.Clear();
				return;
			}
			foreach (DocumentWindow window in e.OldItems ?? new DocumentWindow[0]) host.Items.Remove(window);
			foreach (DocumentWindow window in e.NewItems ?? new DocumentWindow[0]) host.Items.Add(window);
			if (e.NewItems != null) WindowsOpened?.Invoke(this, new DockingWindowsEventArgs(e.NewItems.Cast<DockingWindow>()));
		}

		internal static DockSite Find(DependencyObject element) {
			while (element != null && !(element is DockSite)) element = LogicalTreeHelper.GetParent(element);
			return element as DockSite;
		}

		// Walks the site's panes and tab controls, not the windows' own content.
		private static IEnumerable<T> FindAll<T>(DependencyObject parent) {
			foreach (object child in LogicalTreeHelper.GetChildren(parent)) {
				if (child is T found) yield return found;
				if (child is DependencyObject element && !(child is DockingWindow))
					foreach (T inner in FindAll<T>(element)) yield return inner;
			}
		}
	}

	// Horizontal places the children side by side, Vertical one above the other, with a splitter between each two.
	[ContentProperty(nameof(Children))]
	public class SplitContainer : ContentControl {
		private readonly Grid grid = new Grid();
		private Orientation orientation;

		public SplitContainer() {
			Content = grid;
			Children.CollectionChanged += (sender, e) => ArrangeChildren();
		}

		public Orientation Orientation { get => orientation; set { orientation = value; ArrangeChildren(); } }
		public ObservableCollection<UIElement> Children { get; } = new ObservableCollection<UIElement>();

		private void ArrangeChildren() {
			grid.Children.Clear();
			grid.ColumnDefinitions.Clear();
			grid.RowDefinitions.Clear();
			foreach (UIElement child in Children) {
				if (grid.Children.Count > 0) Add(new GridSplitter { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch }, new GridLength(4));
				// tool windows take one share of the room, the workspace and nested splits two
				Add(child, new GridLength(child is ToolWindowContainer ? 1 : 2, GridUnitType.Star));
			}
		}

		private void Add(UIElement element, GridLength size) {
			if (orientation == Orientation.Horizontal) {
				Grid.SetColumn(element, grid.ColumnDefinitions.Count);
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = size });
			}
			else {
				Grid.SetRow(element, grid.RowDefinitions.Count);
				grid.RowDefinitions.Add(new RowDefinition { Height = size });
			}
			grid.Children.Add(element);
		}
	}

	[ContentProperty(nameof(Windows))]
	public class ToolWindowContainer : TabControl {
		public ItemCollection Windows => Items;

		protected override void PrepareContainerForItemOverride(DependencyObject element, object item) {
			base.PrepareContainerForItemOverride(element, item);
			if (item is DockingWindow window) DockingWindow.PrepareTab((TabItem)element, window);
		}
	}

	public class Workspace : ContentControl { }

	// The tab of the selected document is the primary document. Tiled, the documents are shown all at once, each
	// under its tab's title and close button, in a grid: horizontally one row each (Columns='1', one above another),
	// vertically one column each (Rows='1', side by side). Cascaded, they are tabs again.
	public class TabbedMdiHost : TabControl {
		private const string Xmlns = "xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'";
		private ControlTemplate tileTemplate;
		private bool arranging;

		// The documents are taken out and put back, so that each leaves the place that shows it and gets a new tab
		// laid out the new way; the selected document stays selected.
		internal void Arrange(string grid) {
			object selected = SelectedItem;
			List<object> windows = Items.Cast<object>().ToList();
			arranging = true;
			Items.Clear();
			if (grid == null) {
				tileTemplate = null;
				ClearValue(TemplateProperty);
			}
			else {
				tileTemplate = (ControlTemplate)XamlReader.Parse("<ControlTemplate TargetType='TabItem' " + Xmlns + "><Border BorderBrush='Gray' BorderThickness='1' Margin='1'><DockPanel>" +
					"<Border DockPanel.Dock='Top' Background='WhiteSmoke' Padding='4,2'><ContentPresenter ContentSource='Header' /></Border><ContentPresenter /></DockPanel></Border></ControlTemplate>");
				Template = (ControlTemplate)XamlReader.Parse("<ControlTemplate TargetType='TabControl' " + Xmlns + "><UniformGrid IsItemsHost='True' " + grid + " /></ControlTemplate>");
			}
			foreach (object window in windows) Items.Add(window);
			SelectedItem = selected;
			arranging = false;
		}

		protected override void PrepareContainerForItemOverride(DependencyObject element, object item) {
			base.PrepareContainerForItemOverride(element, item);
			if (item is DockingWindow window) DockingWindow.PrepareTab((TabItem)element, window);
			if (tileTemplate != null) ((TabItem)element).Template = tileTemplate;
		}

		protected override void OnSelectionChanged(SelectionChangedEventArgs e) {
			base.OnSelectionChanged(e);
			if (!arranging) DockSite.Find(this)?.OnPrimaryDocumentChanged(SelectedItem as DocumentWindow);
		}
	}
}

namespace ActiproSoftware.Windows.Controls.Docking.Serialization {
	// The layout is one line per tool window: its name, "open" or "closed", and "selected" when its tab is the
	// one shown in its container.
	public class DockSiteLayoutSerializer {
		public string SaveToString(DockSite dockSite) {
			var lines = dockSite.ToolWindows.Where(w => !string.IsNullOrEmpty(w.Name)).Select(w =>
				w.Name + (w.Visibility == Visibility.Visible ? " open" : " closed") + (w.Container?.SelectedItem == w ? " selected" : string.Empty));
			return string.Join(Environment.NewLine, lines);
		}

		public void LoadFromString(string layout, DockSite dockSite) {
			var windows = dockSite.ToolWindows.Where(w => !string.IsNullOrEmpty(w.Name)).ToDictionary(w => w.Name);
			foreach (string line in layout.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)) {
				string[] parts = line.Split(' ');
				if (!windows.TryGetValue(parts[0], out ToolWindow window)) continue;
				if (parts.Contains("closed")) {
					if (window.Visibility == Visibility.Visible) window.Close();
					continue;
				}
				window.Visibility = Visibility.Visible;
				if (parts.Contains("selected") && window.Container != null) window.Container.SelectedItem = window;
			}
		}
	}
}

namespace ActiproSoftware.Products.Docking {
	public enum SRName { } // the stand-in shows no built-in texts
	public static class SR { public static void SetCustomString(string name, string value) { } }
}

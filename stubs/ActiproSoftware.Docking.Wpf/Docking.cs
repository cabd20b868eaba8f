// Stand-in for the ActiproSoftware Docking & MDI for WPF library: written from this project's callers only; docks and draws nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/docking", "ActiproSoftware.Windows.Controls.Docking")]

namespace ActiproSoftware.Windows.Controls.Docking {
	public enum DockingWindowState { Docked, AutoHide }

	public class DockingWindow : ContentControl {
		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(DockingWindow));
		public DockingWindowState State { get; set; }
		public ICommand ActivateCommand => new ActivateWindowCommand(this);
		public void Activate() => Activate(true);
		public void Activate(bool focus) { if (focus) Focus(); }
		public void Close() { }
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

	[ContentProperty(nameof(Child))]
	public class DockSite : Control {
		public UIElement Child { get; set; }
		public ObservableCollection<DocumentWindow> DocumentWindows { get; } = new ObservableCollection<DocumentWindow>();
		public DockingWindow ActiveWindow { get; set; }
		public event EventHandler<DockingWindowsEventArgs> WindowsOpened;
		public event EventHandler<DockingWindowsEventArgs> WindowsClosing;
		public event EventHandler<DockingWindowEventArgs> PrimaryDocumentChanged;
		public void CloseAllDocuments() => DocumentWindows.Clear();
		public void CascadeDocuments() { }
		public void TileDocumentsHorizontally() { }
		public void TileDocumentsVertically() { }
	}

	[ContentProperty(nameof(Children))]
	public class SplitContainer : Control {
		public Orientation Orientation { get; set; }
		public Collection<UIElement> Children { get; } = new Collection<UIElement>();
	}

	[ContentProperty(nameof(Windows))]
	public class ToolWindowContainer : Control {
		public Collection<DockingWindow> Windows { get; } = new Collection<DockingWindow>();
	}

	public class Workspace : ContentControl { }
	public class TabbedMdiHost : Control { }
}

namespace ActiproSoftware.Windows.Controls.Docking.Serialization {
	public class DockSiteLayoutSerializer {
		public string SaveToString(DockSite dockSite) => string.Empty;
		public void LoadFromString(string layout, DockSite dockSite) { }
	}
}

namespace ActiproSoftware.Products.Docking {
	public enum SRName { } // the stand-in shows no built-in texts
	public static class SR { public static void SetCustomString(string name, string value) { } }
}

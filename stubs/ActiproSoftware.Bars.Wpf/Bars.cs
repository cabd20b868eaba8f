// Stand-in for the ActiproSoftware Bars for WPF library: written from this project's callers only; draws nothing.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ActiproSoftware.Windows.Themes;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/bars", "ActiproSoftware.Windows.Controls.Bars")]

namespace ActiproSoftware.Windows.Controls.Bars {
	public enum RibbonLayoutMode { Classic, Simplified, Office2007 }
	public enum BarMenuKind { Keyboard }

	public class BarMenuEventArgs : CancelEventArgs {
		public BarMenuEventArgs(BarMenuKind kind) { Kind = kind; }
		public BarMenuKind Kind { get; }
	}

	public class Ribbon : Control {
		public RibbonApplicationMenu ApplicationMenu { get; set; }
		public Collection<RibbonTabItem> Tabs { get; } = new Collection<RibbonTabItem>();
		public object SelectedItem { get; set; }
		public RibbonLayoutMode LayoutMode { get; set; }
		public UserInterfaceDensity UserInterfaceDensity { get; set; }
		public event EventHandler<BarMenuEventArgs> MenuOpening;
	}

	public class RibbonApplicationMenu : ItemsControl { }
	public class RibbonTabItem : ItemsControl { public string Label { get; set; } }
	public class RibbonGroup : ItemsControl { public string Label { get; set; } }
	public class BarButton : Button { public string Key { get; set; } public string Label { get; set; } }
	public class BarMenuItem : MenuItem { public string Key { get; set; } public string Label { get; set; } }
	public class BarComboBox : ComboBox { public string Key { get; set; } public string Label { get; set; } }
}

namespace ActiproSoftware.Products.Bars {
	public enum SRName { } // the stand-in shows no built-in texts
	public static class SR { public static void SetCustomString(string name, string value) { } }
}

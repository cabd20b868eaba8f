// Stand-in for the ActiproSoftware Bars for WPF library: only the members this project's callers use; shows the ribbon on WPF's own Menu, TabControl, GroupBox, Button and ComboBox.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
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

	// The application menu sits left of the tab strip; the tabs hold the groups. Layout mode and density change nothing.
	public class Ribbon : ContentControl {
		private readonly Menu menu = new Menu { VerticalAlignment = VerticalAlignment.Top };
		private readonly TabControl tabs = new TabControl();
		private RibbonApplicationMenu applicationMenu;

		public Ribbon() {
			var panel = new DockPanel();
			DockPanel.SetDock(menu, Dock.Left);
			panel.Children.Add(menu);
			panel.Children.Add(tabs);
			Content = panel;
		}

		public RibbonApplicationMenu ApplicationMenu {
			get => applicationMenu;
			set { applicationMenu = value; menu.Items.Clear(); if (value != null) menu.Items.Add(value); }
		}

		public ItemCollection Tabs => tabs.Items;
		public object SelectedItem { get => tabs.SelectedItem; set => tabs.SelectedItem = value; }
		public RibbonLayoutMode LayoutMode { get; set; }
		public UserInterfaceDensity UserInterfaceDensity { get; set; }
		public event EventHandler<BarMenuEventArgs> MenuOpening;

		internal static void BindToLabel(FrameworkElement element, DependencyProperty property) => element.SetBinding(property, new Binding("Label") { RelativeSource = RelativeSource.Self });
	}

	public class RibbonApplicationMenu : MenuItem {
		public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(nameof(Label), typeof(string), typeof(RibbonApplicationMenu), new PropertyMetadata("File"));
		public RibbonApplicationMenu() { Ribbon.BindToLabel(this, HeaderProperty); }
		public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
	}

	[ContentProperty(nameof(Items))]
	public class RibbonTabItem : TabItem {
		public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(nameof(Label), typeof(string), typeof(RibbonTabItem));
		private readonly StackPanel groups = new StackPanel { Orientation = Orientation.Horizontal };
		public RibbonTabItem() { Content = groups; Ribbon.BindToLabel(this, HeaderProperty); }
		public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
		public UIElementCollection Items => groups.Children;
	}

	// A combo box in a group shows its label in front of it.
	[ContentProperty(nameof(Items))]
	public class RibbonGroup : GroupBox {
		public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(nameof(Label), typeof(string), typeof(RibbonGroup));
		private readonly WrapPanel panel = new WrapPanel();

		public RibbonGroup() {
			Content = panel;
			Ribbon.BindToLabel(this, HeaderProperty);
			Items.CollectionChanged += (sender, e) => {
				foreach (UIElement item in e.NewItems ?? new UIElement[0]) {
					if (item is BarComboBox comboBox) {
						var label = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 4, 0) };
						label.SetBinding(TextBlock.TextProperty, new Binding(nameof(BarComboBox.Label)) { Source = comboBox });
						panel.Children.Add(label);
					}
					panel.Children.Add(item);
				}
			};
		}

		public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
		public ObservableCollection<UIElement> Items { get; } = new ObservableCollection<UIElement>();
	}

	public class BarButton : Button {
		public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(nameof(Label), typeof(string), typeof(BarButton));
		public BarButton() { Ribbon.BindToLabel(this, ContentProperty); Margin = new Thickness(2); }
		public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
		public string Key { get; set; }
	}

	public class BarMenuItem : MenuItem {
		public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(nameof(Label), typeof(string), typeof(BarMenuItem));
		public BarMenuItem() { Ribbon.BindToLabel(this, HeaderProperty); }
		public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
		public string Key { get; set; }
	}

	// Enter in the box raises Click and runs Command, as a button press does.
	public class BarComboBox : ComboBox {
		public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(nameof(Label), typeof(string), typeof(BarComboBox));
		public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(BarComboBox));
		public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(BarComboBox));
		public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(nameof(Click), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BarComboBox));
		public BarComboBox() { IsEditable = true; MinWidth = 150; Margin = new Thickness(2); }
		public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
		public string Key { get; set; }
		public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
		public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
		public event RoutedEventHandler Click { add => AddHandler(ClickEvent, value); remove => RemoveHandler(ClickEvent, value); }

		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			if (e.Key != System.Windows.Input.Key.Enter) return;
			RaiseEvent(new RoutedEventArgs(ClickEvent, this));
			if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
		}
	}
}

namespace ActiproSoftware.Products.Bars {
	public enum SRName { } // the stand-in shows no built-in texts
	/// <summary>
	/// This stub stores nothing. Actipro's SetCustomString replaces the named built-in text with
	/// the given value.
	/// </summary>
	public static class SR { public static void SetCustomString(string name, string value) { } }
}

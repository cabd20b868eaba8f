/*
 * Runs commands that callers register under a control's Key when a ribbon menu item, button or
 * combo box is clicked, or when Enter is pressed in a combo box; keys with no registered command
 * do nothing. It also pins the ribbon to compact density and turns keyboard-opened menus into a
 * layout toggle.
 */
using ActiproSoftware.Windows.Controls.Bars;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Ralvenia.Wpf.CALVOBEX.UI.Views
{
	public partial class CALVOBEXRibbonBar
	{
		public CALVOBEXRibbonBar()
		{
			this.InitializeComponent();
			this.activationCommands = new Dictionary<string, ICommand>();
		}

		/// <summary>
		/// Dictionary.Add throws on a duplicate key, so each key can be registered only once.
		/// </summary>
		public void ResisterCommand(string key, ICommand command)
		{
			this.activationCommands.Add(key, command);
		}

		public void SelectFind()
		{
			ribbon.SelectedItem = findTabItem;
		}

		private void Activation_Click(object sender, RoutedEventArgs e)
		{
			string key = string.Empty;
			var menu_item = sender as BarMenuItem;
			if (menu_item != null)
			{
				key = menu_item.Key;
			}
			else
			{
				var button = sender as BarButton;
				if (button != null)
				{
					key = button.Key;
				}
				var comboBox = sender as BarComboBox;
				if (comboBox != null)
				{
					key = comboBox.Key;
				}
			}
			if (!string.IsNullOrEmpty(key))
			{
				if (this.activationCommands.ContainsKey(key))
				{
					var command = this.activationCommands[key];
					// Commands receive a null parameter, and if CanExecute returns false the click
					// is ignored.
					if (command.CanExecute(null))
					{
						command.Execute(null);
					}
				}
			}
		}

		private void BarComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				this.Activation_Click(sender, e);
			}
		}

		private readonly Dictionary<string, ICommand> activationCommands;

		/// <summary>
		/// Runs on every layout pass, so any other density setting is reverted.
		/// </summary>
		private void ribbon_LayoutUpdated(object sender, EventArgs e)
		{
			if (this.ribbon.UserInterfaceDensity != ActiproSoftware.Windows.Themes.UserInterfaceDensity.Compact)
			{
				this.ribbon.UserInterfaceDensity = ActiproSoftware.Windows.Themes.UserInterfaceDensity.Compact;
			}
		}

		private void ribbon_MenuOpening(object sender, BarMenuEventArgs e)
		{
			if (e.Kind == BarMenuKind.Keyboard)
			{
				// Swaps between Simplified and Classic, then cancels the menu so it does not open.
				this.ribbon.LayoutMode = this.ribbon.LayoutMode == RibbonLayoutMode.Simplified ? RibbonLayoutMode.Classic : RibbonLayoutMode.Simplified;
				e.Cancel = true;
			}
		}
	}
}

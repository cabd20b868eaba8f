using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.IO;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Annotations;
using System.Diagnostics.CodeAnalysis;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Processes.SafetyZones.Controls
{
	/// <summary>
	/// Interaction logic for SafetyZonesControl.xaml
	/// </summary>
	public partial class SafetyZonesControl : UserControl
	{
		public SafetyZonesControl()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Enter commits the field immediately instead of waiting for focus to leave it.
		/// </summary>
		private void TextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				// If the sender is not a TextBox, the lookup returns null and nothing is pushed.
				var textBox = sender as TextBox;
				BindingExpression bindingExpression = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);

				// A field without a Text binding has nothing to commit, so Enter is only
				// swallowed.
				if (bindingExpression != null)
				{
					// Force the property to update the source.
					bindingExpression.UpdateSource();
				}

				// Suppress the event to prevent triggering surrounding UI elements.
				e.Handled = true;
			}
		}
	}
}

/*
 * Code-behind that adds no behavior: the constructor only loads the layout and bindings declared
 * in the paired XAML.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Processes.AutoStart.Controls
{
	/// <summary>
	/// Interaction logic for AutoStartControl.xaml
	/// </summary>
	public partial class AutoStartControl : UserControl
	{
		public AutoStartControl()
		{
			InitializeComponent();
		}
	}
}

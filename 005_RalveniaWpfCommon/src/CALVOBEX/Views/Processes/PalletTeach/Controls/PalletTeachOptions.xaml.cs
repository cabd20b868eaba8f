/*
 * Code-behind that adds no behavior: the constructor only loads the options layout and bindings
 * from the paired XAML.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Processes.PalletTeach.Controls
{
	/// <summary>
	/// Interaction logic for PalletTeachOptions.xaml
	/// </summary>
	public partial class PalletTeachOptionsControl : UserControl
	{
		public PalletTeachOptionsControl()
		{
			InitializeComponent();
		}
	}
}

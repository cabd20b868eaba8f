/*
 * Code-behind that adds no behavior: the constructor only loads the completion layout declared in
 * the paired XAML, where its bindings are defined.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Processes.PalletTeach.Controls
{
	/// <summary>
	/// Interaction logic for PalletTeachCompleteControl.xaml
	/// </summary>
	public partial class PalletTeachCompleteControl : UserControl
	{
		public PalletTeachCompleteControl()
		{
			this.InitializeComponent();
		}
	}
}

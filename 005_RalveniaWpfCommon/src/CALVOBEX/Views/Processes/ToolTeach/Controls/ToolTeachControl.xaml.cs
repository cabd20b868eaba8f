/*
 * Code-behind for the tool teach view that adds no behavior: the constructor only loads the layout
 * and bindings declared in the paired XAML.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Processes.FrameTeach.Steps;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Processes.ToolTeach.Controls
{
	/// <summary>
	/// Interaction logic for ToolTeachControl.xaml
	/// </summary>
	public partial class ToolTeachControl : UserControl
	{
		public ToolTeachControl()
		{
			this.InitializeComponent();
		}
	}
}

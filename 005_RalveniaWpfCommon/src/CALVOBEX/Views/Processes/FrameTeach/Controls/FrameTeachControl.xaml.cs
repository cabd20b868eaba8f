/*
 * Code-behind for the frame teach view that adds no behavior of its own.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Processes.FrameTeach.Steps;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Processes.FrameTeach.Controls
{
	/// <summary>
	/// Interaction logic for FrameTeachControl.xaml
	/// </summary>
	public partial class FrameTeachControl : UserControl
	{
		public FrameTeachControl()
		{
			// Loading the XAML here creates the declared elements and bindings before the control
			// is shown.
			this.InitializeComponent();
		}
	}
}

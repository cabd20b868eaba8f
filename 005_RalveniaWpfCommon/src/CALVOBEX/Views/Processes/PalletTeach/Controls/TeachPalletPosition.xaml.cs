/*
 * Turns press-and-hold on the jog buttons into start and stop commands on the current pallet
 * location step. Pressing a jog button starts motion, and releasing it or moving the pointer off
 * stops it.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Processes.PalletTeach;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Processes.PalletTeach.Steps;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Processes.PalletTeach.Controls
{
	/// <summary>
	/// Interaction logic for TeachPalletPosition.xaml
	/// </summary>
	public partial class TeachPalletPositionControl : UserControl
	{
		private PalletTeachViewModel ViewModel => DataContext as PalletTeachViewModel;

		/// <summary>
		/// Null when the DataContext is not a PalletTeachViewModel or the current step is another
		/// type, so every handler then does nothing.
		/// </summary>
		private StepPalletTeachLocation Step => ViewModel?.CurrentStep as StepPalletTeachLocation;

		public TeachPalletPositionControl()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// The Preview event is used because a Button handles the plain mouse-down itself, so that
		/// event would not reach this handler.
		/// </summary>
		private void JogToButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			Step?.JogToCommand.Execute();
		}
		private void JogApproachButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			Step?.JogApproachCommand.Execute();
		}
		private void JogButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			Step?.JogStopCommand.Execute();
		}
		/// <summary>
		/// Also stops on leave, so motion does not keep going when the pointer slides off before
		/// release.
		/// </summary>
		private void JogButton_MouseLeave(object sender, MouseEventArgs e)
		{
			Step?.JogStopCommand.Execute();
		}
	}
}

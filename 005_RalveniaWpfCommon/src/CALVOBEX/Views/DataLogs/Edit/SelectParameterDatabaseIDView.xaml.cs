/*
 * Double-clicking the parameter list runs the view model's AcceptCommand if it can currently
 * execute. Without a matching view model as DataContext, the double-click does nothing.
 */
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.DataLogs.Edit;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.DataLogs.Edit
{
	public partial class SelectParameterDatabaseIDView : Page
	{
		public SelectParameterDatabaseIDView() => InitializeComponent();

		private SelectParameterDatabaseIDViewModel? ViewModel => this.DataContext as SelectParameterDatabaseIDViewModel;

		private void ListBox_MouseDoubleClick (object sender, MouseButtonEventArgs e)
		{
			if (ViewModel is { } viewModel)
			{
				if (viewModel.AcceptCommand.CanExecute())
					viewModel.AcceptCommand.Execute();
			}
		}
	}
}

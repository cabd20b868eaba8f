using System.Windows.Input;
using Ralvenia.Wpf.Common.General.ViewModels;

namespace Ralvenia.Wpf.Common.General.Views.Files
{
  /// <summary>
  ///   Interaction logic for FileManagerControl.xaml
  /// </summary>
  public partial class FileManagerControl
  {
    // =======================================================================
    // Properties
    // =======================================================================

    /// <summary>
    ///   Gets view model.
    /// </summary>
    private GeneralContext ViewModel
    {
      // Null when the DataContext is missing or is not a GeneralContext.
      get { return this.DataContext as GeneralContext; }
    }

    /// <summary>
    ///   Constructor
    /// </summary>
    public FileManagerControl()
    {
      InitializeComponent();
    }

    /// <summary>
    ///   A list box item mouse double click has occurred.
    /// </summary>
    private void FileListing_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      var viewModel = this.ViewModel;
      if (viewModel == null) return;

      // CanExecute gates each command, so a double-click with nothing suitable selected does
      // nothing.
      if (viewModel.Commands.NavigateToSelectedFolderCommand.CanExecute())
        viewModel.Commands.NavigateToSelectedFolderCommand.Execute(null);
      // Checked after the folder command runs, so it sees any state that navigation changed; both
      // commands can run on one double-click when both can execute.
      if (viewModel.Commands.FileManagerViewSelectedCommand.CanExecute())
        viewModel.Commands.FileManagerViewSelectedCommand.Execute(null);
    }
  }
}

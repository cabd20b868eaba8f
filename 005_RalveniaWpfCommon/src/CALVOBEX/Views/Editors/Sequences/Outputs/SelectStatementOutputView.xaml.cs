/*
 * Code-behind for choosing a statement output from a list, where a double-click accepts the
 * current choice.
 */
using System.Windows.Input;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences.Outputs;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences.Outputs
{
    /// <summary>
    /// Interaction logic for SelectStatementOutputView.xaml
    /// </summary>
    public partial class SelectStatementOutputView
    {
        private SelectStatementOutputViewModel ViewModel => this.DataContext as SelectStatementOutputViewModel;

        public SelectStatementOutputView()
        {
            this.InitializeComponent();
        }

        private void ListBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Runs AcceptCommand with a null parameter. Nothing happens if the DataContext is not
            // the expected view model.
            this.ViewModel?.AcceptCommand.Execute(null);
        }
    }
}

/*
 * Code-behind for a reference picker list, where a double-click accepts the current choice through
 * the view model.
 */
using System.Windows.Input;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences.Selection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences.Selection
{
    /// <summary>
    /// Interaction logic for SelectReferenceView.xaml
    /// </summary>
    public partial class SelectReferenceView
    {
        private SelectReferenceViewModel ViewModel => this.DataContext as SelectReferenceViewModel;

        public SelectReferenceView()
        {
            this.InitializeComponent();
        }

        private void ListBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Runs AcceptCommand with no argument. A DataContext of another type makes the
            // double-click do nothing.
            this.ViewModel?.AcceptCommand.Execute();
        }
    }
}

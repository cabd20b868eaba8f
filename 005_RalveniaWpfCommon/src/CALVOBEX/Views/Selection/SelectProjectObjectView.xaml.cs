using System.Windows.Controls;
using System.Windows.Input;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Selection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Selection
{
    /// <summary>
    /// Lists project data to pick from; a double-click accepts the selection.
    /// </summary>
    public partial class SelectProjectObjectView : UserControl
    {
        public SelectProjectObjectView()
        {
            InitializeComponent();
        }

        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (DataContext as SelectProjectObjectViewModel)?.AcceptCommand.Execute();
        }
    }
}

/*
 * Code-behind for the layout page; its one piece of logic is a double-click shortcut on the list.
 */
using Ralvenia.Wpf.Common.General.ViewModels.Layout;
using Ralvenia.Wpf.Common.Resources.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

namespace Ralvenia.Wpf.Common.General.Views.Layout
{
    /// <summary>
    /// Interaction logic for LayoutDataView.xaml
    /// </summary>
    public partial class LayoutDataView : Page
    {
        public LayoutDataView()
        {
            InitializeComponent();
        }

        private LayoutDataViewModel ViewModel => this.DataContext as LayoutDataViewModel;

        /// <summary>
        /// A double-click runs AcceptCommand with a null parameter only when AllowNewLayout is
        /// false. Without a LayoutDataViewModel in DataContext it does nothing.
        /// </summary>
        private void ListBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var viewModel = this.ViewModel;
            if (viewModel == null)
            {
                return;
            }

            if (!viewModel.AllowNewLayout)
            {
                viewModel.AcceptCommand.Execute(null);
            }
        }


    }
}

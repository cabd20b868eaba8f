/*
 * Code-behind for a project picker that shows projects in a tree, expands the tree fully once
 * loaded, and copies the tree's selection into the view model's SelectedProject. Right-clicking a
 * node selects it first, so an action started from that click applies to the clicked project.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Scenes;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Scenes
{
    /// <summary>
    /// Interaction logic for SelectVisualizerProjectView.xaml
    /// </summary>
    public partial class SelectVisualizerProjectView
    {
        /// <summary>
        /// Null when the DataContext is not a SelectVisualizerProjectViewModel, which makes the
        /// selection handler do nothing.
        /// </summary>
        private SelectVisualizerProjectViewModel ViewModel => this.DataContext as SelectVisualizerProjectViewModel;

        public SelectVisualizerProjectView()
        {
            this.InitializeComponent();
        }

        private void TreeView_PreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TreeView treeView = sender as TreeView;
            if (treeView == null)
            {
                return;
            }

            // Ensure items are selected when right-clicked.

            Point point = e.GetPosition(treeView);
            TreeViewItem item = TreeViewUtils.GetItemAtPoint(treeView, point);

            if (item != null)
            {
                if (!item.IsSelected)
                {
                    item.IsSelected = true;
                }

                // Marked as handled only when a node was hit, so a right click on empty space is
                // processed as usual.
                e.Handled = true;
            }
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView treeView = sender as TreeView;
            if (treeView == null)
            {
                return;
            }

            SelectVisualizerProjectViewModel viewModel = this.ViewModel;
            if (viewModel == null)
            {
                return;
            }
            // A selected node that is not a GplProject sets SelectedProject to null.
            viewModel.SelectedProject = treeView.SelectedItem as GplProject;
        }

        private void treeView_Loaded(object sender, RoutedEventArgs e)
        {
            TreeViewUtils.ExpandRetractAll(this.treeView, true);
        }
    }
}

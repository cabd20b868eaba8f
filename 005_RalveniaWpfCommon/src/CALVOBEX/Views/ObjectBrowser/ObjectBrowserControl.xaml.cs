/*
 * Code-behind for a tree of GPL runtime object references. It keeps the view model taken from
 * DataContext and pushes the tree's selection into it. It lets leaf references be dragged out as
 * their signature text. Double-clicking runs the view model's help command, and the context menu
 * expands or collapses the whole tree.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.ObjectBrowser;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.ObjectBrowser
{
    /// <summary>
    /// Control to display GPL runtime objects.
    /// </summary>
    public partial class ObjectBrowserControl : UserControl
    {
        private readonly DragHelper dragHelper;
        private GplObjectBrowserViewModel viewModel;
        
        /// <summary>
        /// Initialize an instance of the <see cref="ObjectBrowserControl"/> class.
        /// </summary>
        public ObjectBrowserControl()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates GplObjectTree; the helper reports
            // drags from that tree to OnReferenceDragged.
            dragHelper = new DragHelper(GplObjectTree, OnReferenceDragged);
            DataContextChanged += ObjectBrowserControl_DataContextChanged;
        }

        private void ObjectBrowserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Yields null when the new DataContext is not this view model type, so the handlers
            // below then do nothing.
            viewModel = this.DataContext as GplObjectBrowserViewModel;
        }

        private void References_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView tree = sender as TreeView;
            if (tree == null) return;

            // The following condition occurs on property change notification during construction.
            if (viewModel == null)
                return;

            // A non-reference selection clears SelectedReference to null.
            viewModel.SelectedReference = tree.SelectedItem as GplObjectReference;
        }

        private void OnReferenceDragged(FrameworkElement source)
        {
            // currently only one treeview param
            TreeView tree = source as TreeView;
            if (tree != null)
            {
                GplObjectReference reference = tree.SelectedItem as GplObjectReference;
                if (reference != null)
                {
                    // Only references without children can be dragged; the payload is the
                    // FullSignature string, offered as a copy.
                    if (reference.Children.Count == 0)
                    {
                        DataObject data = new DataObject(reference.FullSignature);
                        DragDrop.DoDragDrop(this, data, DragDropEffects.Copy);
                    }
                }
            }
        }

        private void References_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            viewModel?.OpenHelpCommand.Execute();
            // Marks the double-click handled even when no view model is set, so the preview
            // event's normal routing ends here.
            e.Handled = true;
        }

        private void ExpandAllMenuItem_Click(object sender, RoutedEventArgs e)
        {
            TreeViewUtils.ExpandRetractAll(GplObjectTree, true);
        }

        private void CollapseAllMenuItem_Click(object sender, RoutedEventArgs e)
        {
            TreeViewUtils.ExpandRetractAll(GplObjectTree, false);
        }
    }
}

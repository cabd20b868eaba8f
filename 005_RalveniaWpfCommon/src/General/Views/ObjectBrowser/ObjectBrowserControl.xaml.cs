/*
 * Object-browser tree of GplObjectReference items: selection is pushed into the view model, a
 * double-click opens help, and dragging a leaf reference copies its full signature as text. The
 * view model is cached from each DataContext change, and the context menu expands or collapses the
 * whole tree.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ralvenia.Wpf.Common.General.ViewModels.ObjectBrowser;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.General.Views.ObjectBrowser {
   public partial class ObjectBrowserControl : UserControl {
      #region Members

      private readonly DragHelper dragHelper;
      private GplObjectBrowserViewModel viewModel;

      #endregion Members

      #region Public Functions

      public ObjectBrowserControl() {
         InitializeComponent();
         // Created after InitializeComponent because GplObjectTree must exist by then; the helper
         // is handed OnReferenceDragged as its callback.
         dragHelper = new DragHelper(GplObjectTree, OnReferenceDragged);
         DataContextChanged += ObjectBrowserControl_DataContextChanged;
      }

      #endregion Public Functions

      #region Private Functions

      private void ObjectBrowserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
         viewModel = DataContext as GplObjectBrowserViewModel;
      }

      private void References_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
         TreeView view = sender as TreeView;
         if (view == null) {
            return;
         }

         if (viewModel == null) {
            return;
         }

         // A selected item that is not a GplObjectReference sets SelectedReference to null instead
         // of keeping the previous value.
         viewModel.SelectedReference = view.SelectedItem as GplObjectReference;
      }

      private void OnReferenceDragged(FrameworkElement source) {
         TreeView view = source as TreeView;
         if (view != null) {
            GplObjectReference reference = view.SelectedItem as GplObjectReference;
            if (reference != null) {
               // Only leaves, with no children, can be dragged; selecting a branch node and
               // dragging starts no drag.
               if (reference.Children.Count == 0) {
                  var data = new DataObject(reference.FullSignature);
                  DragDrop.DoDragDrop(this, data, DragDropEffects.Copy);
               }
            }
         }
      }

      private void References_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e) {
         // Handled is set even when there is no view model, so the double-click stops here either
         // way.
         viewModel?.OpenHelpCommand.Execute();
         e.Handled = true;
      }

      private void ExpandAllMenuItem_Click(object sender, RoutedEventArgs e) {
         TreeViewUtils.ExpandRetractAll(GplObjectTree, true);
      }

      private void CollapseAllMenuItem_Click(object sender, RoutedEventArgs e) {
         TreeViewUtils.ExpandRetractAll(GplObjectTree, false);
      }

      #endregion Private Functions
   }
}

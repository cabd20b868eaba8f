/*
 * Statement browser tree of StatementDefinitionBase items: selection sets the view model's
 * SelectedStatementType, dragging a selected definition starts a copy drag carrying its
 * Identifier, and context-menu items expand or collapse every node. The view model is cached on
 * each DataContext change and stays null for other context types.
 */
using System.Windows;
using System.Windows.Controls;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Wpf.Common.General.ViewModels.Statements;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.General.Views.Statements {
   public partial class StatementBrowserView : UserControl {
      #region Members

      private readonly DragHelper dragHelper;
      private StatementBrowserViewModel viewModel;

      #endregion Members

      #region Public Functions

      public StatementBrowserView() {
         InitializeComponent();
         // StatementListing exists only after InitializeComponent; the helper gets
         // StatementDragged as its callback.
         dragHelper = new DragHelper(StatementListing, StatementDragged);
         DataContextChanged += StatementBrowserView_DataContextChanged;
      }

      #endregion Public Functions

      #region Private Functions

      private void StatementBrowserView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
         viewModel = DataContext as StatementBrowserViewModel;
      }

      private void StatementDragged(FrameworkElement source) {
         TreeView view = source as TreeView;
         if (view != null) {
            StatementDefinitionBase statementDefinition = view.SelectedItem as StatementDefinitionBase;
            if (statementDefinition != null) {
               // Stored under the custom format name StatementDefinitionDrag, so a drop target has
               // to ask for that format to read the Identifier; unlike the object browser, any
               // definition can be dragged, not just leaves.
               DataObject data = new DataObject("StatementDefinitionDrag", statementDefinition.Identifier);
               DragDrop.DoDragDrop(this, data, DragDropEffects.Copy);
            }
         }
      }

      private void ExpandMenuItem_Click(object sender, RoutedEventArgs e) {
         TreeViewUtils.ExpandRetractAll(StatementListing, true);
      }

      private void RetractMenuItem_Click(object sender, RoutedEventArgs e) {
         TreeViewUtils.ExpandRetractAll(StatementListing, false);
      }

      private void StatementListing_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
         TreeView view = sender as TreeView;
         if (view == null) {
            return;
         }

         if (viewModel == null) {
            return;
         }

         // A selected item that is not a definition clears SelectedStatementType.
         viewModel.SelectedStatementType = view.SelectedItem as StatementDefinitionBase;

      }

      #endregion Private Functions
   }
}

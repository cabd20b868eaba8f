using System.Windows;
using System.Windows.Controls;

using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Statements;
using Ralvenia.Common.Code.Statements.Definition;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Statements
{
    /// <summary>
    /// Interaction logic for StatementBrowserView.xaml
    /// </summary>
    public partial class StatementBrowserView : UserControl
    {
        readonly DragHelper dragHelper;
        StatementBrowserViewModel viewModel = null;

        /// <summary>
        /// Default constructor
        /// </summary>
        public StatementBrowserView()
        {
            InitializeComponent();
            // StatementListing exists only after InitializeComponent, so the drag helper must be
            // created after it.
            dragHelper = new DragHelper(StatementListing, StatementDragged);
            this.DataContextChanged += StatementBrowserView_DataContextChanged;
        }

        /// <summary>
        /// Captures the data context
        /// </summary>
        private void StatementBrowserView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The view model is cached here and becomes null when the context is not a
            // StatementBrowserViewModel, which makes the selection handler do nothing.
            viewModel = this.DataContext as StatementBrowserViewModel;
        }

        /// <summary>
        /// Indicates that the user has requested a drag operation on a statement
        /// </summary>
        private void StatementDragged(FrameworkElement source)
        {
            // Drags start only from a tree view whose selected item is a statement definition; for
            // other sources or selections nothing happens.
            var parent = source as TreeView;
            if (parent != null)
            {
                var statementDefinition = parent.SelectedItem as StatementDefinitionBase;
                if (statementDefinition != null)
                {
                    // The payload carries only the identifier under the "StatementDefinitionDrag"
                    // format, so drop targets must look for that format name and resolve the
                    // identifier themselves.
                    DataObject data = new DataObject("StatementDefinitionDrag", statementDefinition.Identifier);
                    // DoDragDrop blocks until the drop completes, and only a copy effect is
                    // offered, so the browser's list is never changed by the drag.
                    DragDrop.DoDragDrop(this, data, DragDropEffects.Copy);
                }
            }
        }

        /// <summary>
        /// Indicates that the user has requested the statement list to be expanded
        /// </summary>
        private void ExpandMenuItem_Click(object sender, RoutedEventArgs e)
        {
            TreeViewUtils.ExpandRetractAll(StatementListing, true);
        }

        /// <summary>
        /// Indicates that the user has requested the statement list to be retracted
        /// </summary>
        private void RetractMenuItem_Click(object sender, RoutedEventArgs e)
        {
            TreeViewUtils.ExpandRetractAll(StatementListing, false);
        }

        /// <summary>
        /// Indicates that the selection has changed
        /// </summary>
        private void StatementListing_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView tv = sender as TreeView;
            if (tv == null) return;
            if (viewModel == null) return;
            // A selection that is not a statement definition, such as a category node, sets the
            // view model's selection to null.
            viewModel.SelectedStatementType = tv.SelectedItem as StatementDefinitionBase;
        }
    } // class
} // namespace

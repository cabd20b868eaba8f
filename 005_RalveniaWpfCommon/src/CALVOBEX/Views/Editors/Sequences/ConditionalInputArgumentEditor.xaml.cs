/*
 * Code-behind for a user control that edits a list of conditional expressions by forwarding each
 * button click to the IConditionalDataSupplier held as the DataContext. The supplier is cached
 * again on every DataContext change, and each handler returns early while it is null. The
 * item-configuration buttons find their expression through the clicked element's DataContext.
 * Delete, up and down act on the list's selected item, and UpdateSelection keeps those three
 * buttons enabled only when the current selection allows them.
 */
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences;
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences
{
    public partial class ConditionalInputArgumentEditor : UserControl
    {
        /// <summary>
        /// Null whenever the DataContext is not an IConditionalDataSupplier, which is why every
        /// click handler checks it first.
        /// </summary>
        IConditionalDataSupplier viewModel;

        public ConditionalInputArgumentEditor()
        {
            InitializeComponent();
            // Runs before any DataContext is set, so with nothing selected (SelectedIndex -1) all
            // three buttons start disabled.
            UpdateSelection();
            DataContextChanged += ConditionalInputArgumentEditor_DataContextChanged;
        }

        private void ConditionalInputArgumentEditor_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            viewModel = DataContext as IConditionalDataSupplier;
        }

        private void AddConditionalExpressionButton_Click(object sender, RoutedEventArgs e)
        {
            if (viewModel == null)
            {
                return;
            }

            // The supplier returns the index of the new expression, and selecting it raises
            // SelectionChanged, which refreshes the buttons.
            ExpressionListing.SelectedIndex = viewModel.AddConditionalExpression();
        }

        private void DeleteConditionalExpressionButton_Click(object sender, RoutedEventArgs e)
        {
            if (viewModel == null)
            {
                return;
            }

            if (ExpressionListing.SelectedItem is ConditionalExpressionItem item)
            {
                viewModel.DeleteConditionalExpression(item);
            }
        }

        private void ChangeItem1ConfigurationButton_Click(object sender, RoutedEventArgs e)
        {
            if (viewModel == null)
            {
                return;
            }

            // The expression comes from the clicked element's DataContext rather than from the
            // list selection, so a row can be edited without being selected.
            if ((sender as FrameworkElement)?.DataContext is ConditionalExpressionItem expression)
            {
                // true marks an edit of the expression's first item; the Item2 handler passes
                // false for the second.
                viewModel.EditConditionalItem(true, expression);
            }
        }

        private void ChangeItem2ConfigurationButton_Click(object sender, RoutedEventArgs e)
        {
            if (viewModel == null)
            {
                return;
            }

            if ((sender as FrameworkElement)?.DataContext is ConditionalExpressionItem expression)
            {
                viewModel.EditConditionalItem(false, expression);
            }
        }

        private void UpConditionalExpressionButton_Click(object sender, RoutedEventArgs e)
        {
            if (viewModel == null)
            {
                return;
            }

            if (ExpressionListing.SelectedItem is ConditionalExpressionItem item)
            {
                viewModel.MoveUp(item);
            }

            // Called after the move so that Up and Down reflect the item's new position, for
            // example when it reaches the top or bottom.
            UpdateSelection();
        }

        private void DownConditionalExpressionButton_Click(object sender, RoutedEventArgs e)
        {
            if (viewModel == null)
            {
                return;
            }

            if (ExpressionListing.SelectedItem is ConditionalExpressionItem item)
            {
                viewModel.MoveDown(item);
            }

            UpdateSelection();
        }

        private void Expression_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateSelection();
        }

        private void UpdateSelection()
        {
            DeleteButton.IsEnabled = ExpressionListing.SelectedItem != null;
            UpButton.IsEnabled = ExpressionListing.SelectedIndex > 0;
            // Down is enabled only for a selected item before the last one: with 3 items, indices
            // 0 and 1 pass, while index 2 and no selection (-1) fail.
            DownButton.IsEnabled = ExpressionListing.SelectedIndex >= 0
                && ExpressionListing.SelectedIndex < ExpressionListing.Items.Count - 1;
        }
    }
}

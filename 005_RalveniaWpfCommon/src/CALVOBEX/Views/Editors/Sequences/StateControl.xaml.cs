/*
 * Shows a sequence's statements in a list view and edits them in three ways: dragging a statement
 * definition in creates a statement, dragging an existing row moves it, and a context menu built
 * from the view model's available statement types inserts or appends one. While a drag is over the
 * list, the row under the pointer becomes the list's selected index, and the drop handlers read
 * that selection as the target position. All edits go through the view model's States object. Drag
 * edits are ignored while the project runs, and the menu entries are disabled then. The context
 * menu is cached until the data context or its AvailableStatementTypes changes.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences;
using Ralvenia.Wpf.Common.Resources.Helpers;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences
{
	public partial class StateControl : UserControl
    {
        /// <summary>
        /// Routes drops by data format: a dropped definition creates a statement and a dropped
        /// instance moves one, and both formats share OnDragOver for feedback.
        /// </summary>
        readonly DropManager dropManager;
        readonly DragHelper statementInstanceDragHelper;

        /// <summary>
        /// The current view model is kept so its PropertyChanged handler can be detached when
        /// DataContext changes.
        /// </summary>
        GplSequenceDocumentData viewModel = null;
        /// <summary>
        /// False makes the next context menu opening rebuild the statement submenus.
        /// </summary>
        bool contextMenuInitialized = false;

        public StateControl()
        {
            InitializeComponent();
            dropManager = new DropManager(SequenceListView);
            dropManager.AddHandler("StatementDefinitionDrag", OnDropNewStatement, OnDragOver);
            dropManager.AddHandler("StatementInstanceDrag", OnDropStatementInstance, OnDragOver);
            statementInstanceDragHelper = new DragHelper(SequenceListView, OnDragStatementInstance);
            this.DataContextChanged += StateControl_DataContextChanged;
        }

        public void FocusControl()
        {
            SequenceListView.Focus();
        }

        private void StateControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaching stops the old view model from still calling this control and from holding
            // a reference to it.
            if (viewModel != null)
            {
                viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }

            viewModel = DataContext as GplSequenceDocumentData;
            // The new view model may offer other statement types, so the menu must be rebuilt when
            // it next opens.
            contextMenuInitialized = false;

            if (viewModel != null)
            {
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void OnDropNewStatement(FrameworkElement element, DragEventArgs e)
        {
            var dataContext = viewModel;
            if (dataContext == null || dataContext.IsProjectRunning) return;

            if (!(element is ListView listView)) return;

            // OnDragOver has set the selection to the row under the pointer, so the new statement
            // goes after that row, or at the end if no row was hit. For example, with 3 rows and
            // the pointer over row 1 the index is 2, and over empty space it is 3.
            int index = SequenceListView.SelectedIndex;
            if (index == -1)
            {
                index = SequenceListView.Items.Count;
            }
            else
            {
                index += 1;
            }

            var guid = e.Data.GetData("StatementDefinitionDrag")?.ToString();
            dataContext.States.CreateStatement(index, guid);
        }

        private void OnDropStatementInstance(FrameworkElement element, DragEventArgs e)
        {
            var dataContext = viewModel;
            if (dataContext == null || dataContext.IsProjectRunning) return;

            var listView = element as ListView;
            if (listView == null) return;

            var guid = e.Data.GetData("StatementInstanceDrag")?.ToString();
            // The target is the row under the pointer set by OnDragOver, or -1 when the pointer
            // was over no row.
            dataContext.States.MoveStatementInstance(listView.SelectedIndex, guid);
        }

        private void OnDragOver(FrameworkElement element, DragEventArgs e)
        {
            var dataContext = viewModel;
            if (dataContext == null || dataContext.IsProjectRunning)
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            var listView = element as ListView;
            if (listView == null)
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            // Only generated containers are tested, and ContainerFromIndex returns null for the
            // others, so they are skipped. A row is hit when the pointer's Y relative to it lies
            // in [0, ActualHeight).
            int selectedIndex = -1;
            for (int i = 0; i < listView.Items.Count; ++i)
            {
                var item = listView.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
                if (item == null) continue;

                Point p = e.GetPosition(item);
                if (p.Y >= 0 && p.Y < item.ActualHeight)
                {
                    selectedIndex = i;
                    break;
                }
            }

            // Runs on every drag-over event, so the selection acts both as the drop indicator and
            // as the drop target. Effects stay unchanged here, which accepts the drag.
            listView.SelectedIndex = selectedIndex;
        }

        private void OnDragStatementInstance(FrameworkElement element)
        {
            var dataContext = viewModel;
            if (dataContext == null || dataContext.IsProjectRunning) return;

            var listView = element as ListView;
            if (listView == null) return;

            // Only a StatementInstanceItem can be dragged, and the drag carries just its
            // identifier. DoDragDrop blocks until the drop is done.
            var item = listView.SelectedItem as StatementInstanceItem;
            if (item != null)
            {
                var data = new DataObject("StatementInstanceDrag", item.Instance.Identifier);
                DragDrop.DoDragDrop(this, data, DragDropEffects.Copy);
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(GplSequenceDocumentData.AvailableStatementTypes))
            {
                contextMenuInitialized = false;
            }
        }

        private void SequenceListView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var dataContext = viewModel;
            if (dataContext == null) return;

            // Enabled state is refreshed on every opening, including when the cached menu is
            // reused below.
            ContextMenuItemInsertLine.IsEnabled = viewModel.IsProjectNotRunning;
            ContextMenuItemAppendLine.IsEnabled = viewModel.IsProjectNotRunning;

            if (contextMenuInitialized) return;

            var statements = dataContext.AvailableStatementTypes;
            // Categories are distinct and sorted, and statements within each category are sorted
            // by display name.
            var categoryNames = statements.Select(st => st.Category).Distinct().OrderBy(c => c);

            // Two parallel trees are built because a WPF MenuItem can have only one parent. Each
            // leaf carries its definition in Tag for the click handler.
            ContextMenuItemInsertLine.Items.Clear();
            ContextMenuItemAppendLine.Items.Clear();

            foreach (var categoryName in categoryNames)
            {
                var categoryStatements = statements.Where(s => s.Category == categoryName).OrderBy(s => s.DisplayName);

                MenuItem menuItemInsert = new MenuItem() { Header = categoryName };
                MenuItem menuItemAppend = new MenuItem() { Header = categoryName };

                foreach (var st in categoryStatements)
                {
                    MenuItem itemInsert = new MenuItem();
                    itemInsert.Click += StatementInsertMenuItem_Click;
                    itemInsert.Header = st.DisplayName;
                    itemInsert.ToolTip = st.Description;
                    itemInsert.Tag = st;

                    MenuItem itemAppend = new MenuItem();
                    itemAppend.Click += StatementAppendMenuItem_Click;
                    itemAppend.Header = st.DisplayName;
                    itemAppend.ToolTip = st.Description;
                    itemAppend.Tag = st;

                    menuItemInsert.Items.Add(itemInsert);
                    menuItemAppend.Items.Add(itemAppend);
                }

                ContextMenuItemInsertLine.Items.Add(menuItemInsert);
                ContextMenuItemAppendLine.Items.Add(menuItemAppend);
            }

            contextMenuInitialized = true;
        }

        private void StatementInsertMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem_InsertOrAppendStatement(sender, true);
        }

        private void StatementAppendMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem_InsertOrAppendStatement(sender, false);
        }

        private void MenuItem_InsertOrAppendStatement(object sender, bool insert)
        {
            var dataContext = viewModel;
            MenuItem item = sender as MenuItem;
            if (dataContext == null || item == null) return;

            var st = item.Tag as StatementDefinitionBase;
            if (st == null) return;

            // Insert uses the selected index and append uses the one after it. Selection 2 gives 2
            // or 3, and no selection (-1) gives -1 or 0.
            var index = SequenceListView.SelectedIndex;
            if (!insert) index += 1;

            dataContext.States.CreateStatement(index, st.Identifier);
        }

        private void GenerateButton_Click(object sender, RoutedEventArgs e) //Focus nachfolgendes StateItem bei [Generieren]
        {
            var element = System.Windows.Input.Keyboard.FocusedElement as UIElement;
            // Acts only when the focused element's type is exactly TextBox, so subclasses are
            // excluded, and then moves focus to the next element in tab order.
            if (element == null || element.GetType() != typeof(TextBox)) return;

            TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Next);
            element.MoveFocus(tRequest);
        }

    }
}

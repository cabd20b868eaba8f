/*
 * Threads pane code-behind that keeps the thread tree and ExecutionState.SelectedThread in step
 * and opens source locations. A tree selection writes SelectedThread, while a SelectedThread
 * change made elsewhere is queued on the Dispatcher to select the matching tree item. The tree
 * handler detaches its listener while writing, so the two paths do not feed each other.
 * Double-clicking a thread or stack entry resolves its project and file, looks them up in
 * MemoryProjects and runs FileLineGotoCommand.
 */
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels;
using Ralvenia.Wpf.Common.Resources.Helpers;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Threads
{
    /// <summary>
    /// Interaction logic for ThreadsControl.xaml
    /// </summary>
    public partial class ThreadsControl : UserControl
    {
        private GplContext viewModel;

        public ThreadsControl()
        {
            InitializeComponent();
            this.DataContextChanged += ThreadsControl_DataContextChanged;
        }

        private void ThreadsControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (viewModel != null)
            {
                viewModel.ExecutionState.PropertyChanged -= ExecutionState_PropertyChanged;
            }

            viewModel = this.DataContext as GplContext;

            if (viewModel != null)
            {
                viewModel.ExecutionState.PropertyChanged += ExecutionState_PropertyChanged;
            }
        }

        private void ExecutionState_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(viewModel.ExecutionState.SelectedThread))
            {
                Action del = () =>
                {
                    InitializeSelectedThread();
                };

                // The tree is reselected through the Dispatcher rather than inside the change
                // notification.
                this.Dispatcher.SafeBeginInvoke(del);

            }
        }

        private void ThreadList_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (viewModel == null)
            {
                return;
            }

            string projectName, fileName;
            int lineNumber;
            if (GetSelectedProjectFile(sender, out projectName, out fileName, out lineNumber) == false)
            {
                return;
            }

            // Project names match case-insensitively, and several projects may share one name. The
            // first project that holds a file with the same name, also compared without case, is
            // the one opened.
            var project = viewModel.MemoryProjects.Where(p => string.Compare(p.Name, projectName, true) == 0);

            if (!project.Any())
            {
                return;
            }

            foreach (var proj in project)
            {
                var file = proj.ProjectFiles.FirstOrDefault(f => string.Compare(f.Name, fileName, true) == 0);

                if (file != null)
                {
                    // Project, file and line are all set before Execute(null), since the command
                    // is passed no parameter of its own.
                    viewModel.SelectedProject = proj;
                    viewModel.SelectedFile = file;
                    viewModel.SelectedFileLine = lineNumber;
                    viewModel.Commands.FileLineGotoCommand.Execute(null);
                    // Handled is set only on a successful jump; an unmatched file leaves the
                    // double-click to other handlers.
                    e.Handled = true;
                    return;
                }
            }

        }

        private void ThreadList_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (viewModel == null)
            {
                return;
            }

            var treeViewer = sender as TreeListView;

            if (treeViewer == null)
            {
                return;
            }

            // Detaching here stops this write to SelectedThread from coming back through
            // InitializeSelectedThread and reselecting the tree. The listener is reattached at the
            // end.
            viewModel.ExecutionState.PropertyChanged -= ExecutionState_PropertyChanged;

            var selectedItem = treeViewer.SelectedItem;

            if (selectedItem == null)
            {
                viewModel.ExecutionState.SelectedThread = null;
            }
            else
            {
                var items = TreeViewUtils.GetTreeViewItem(treeViewer, treeViewer.SelectedItem);

                if (items.Any())
                {
                    // Only the first container found is used. If its DataContext is not a
                    // ThreadInfo, SelectedThread keeps its previous value.
                    var item = items.First();
                    var thread = item.DataContext as ViewModels.Execution.ThreadInfo;

                    if (thread != null)
                    {
                        viewModel.ExecutionState.SelectedThread = thread;
                    }
                }
            }

            viewModel.ExecutionState.PropertyChanged += ExecutionState_PropertyChanged;
        }

        private bool GetSelectedProjectFile(object sender, out string projectName, out string fileName, out int lineNumber)
        {
            // Outputs start as empty names and line -1, and the caller gets these for a selected
            // item of any other type.
            projectName = string.Empty;
            fileName = string.Empty;
            lineNumber = -1;

            var treeViewer = sender as TreeListView;

            if (treeViewer == null)
            {
                return false;
            }

            var threadSelection = treeViewer.SelectedItem as ViewModels.Execution.ThreadInfo;

            if (threadSelection != null)
            {
                ViewModels.Execution.ThreadInfo.GetFileDetails(threadSelection, out projectName, out fileName);
                lineNumber = threadSelection.LineNumber;
            }
            else
            {
                var stackSelection = treeViewer.SelectedItem as ViewModels.Execution.StackInfo;

                if (stackSelection != null)
                {
                    ViewModels.Execution.StackInfo.GetFileDetails(stackSelection, out projectName, out fileName);
                    lineNumber = stackSelection.LineNumber;

                    // A stack entry also becomes SelectedStackInfo, but only while some thread is
                    // selected.
                    if (viewModel.ExecutionState.SelectedThread != null)
                    {
                        viewModel.ExecutionState.SelectedStackInfo = stackSelection;
                    }
                }
            }

            // This returns true only when both names are non-empty. A thread or stack entry
            // without file details yields false, and the double-click does nothing.
            return (!string.IsNullOrEmpty(projectName) && !string.IsNullOrEmpty(fileName));
        }

        private void InitializeSelectedThread()
        {
            var selection = this.ThreadTreeView.SelectedItem as ViewModels.Execution.StackInfo;
            var thread = viewModel.ExecutionState.SelectedThread;

            // If the tree already shows a stack entry from the same project and file as the
            // selected thread, it is left there instead of jumping back to the thread row.
            if (selection != null && thread != null && selection.Project == thread.Project && selection.File == thread.File)
            {
                return;
            }

            TreeViewUtils.SelectTreeViewItem(this.ThreadTreeView, viewModel.ExecutionState.SelectedThread);
        }
    }
}

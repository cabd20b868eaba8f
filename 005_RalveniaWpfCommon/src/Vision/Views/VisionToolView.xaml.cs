/*
 * Code-behind for the vision tool list that keeps the VisionContext's SelectedToolInstances in
 * step with the ListView and acts on them through three gestures. Dragging sends the selected
 * instances' names as a string array under the "VisionToolDrag" format, for copy drops.
 * Double-clicking a tool runs the show-properties command. The context menu is rebuilt each time
 * it opens, with one item per vision process, and clicking one adds every selected instance to
 * that process by name.
 */
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Vision.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralvenia.Wpf.Common.Vision.Views
{
    /// <summary>
    /// Interaction logic for VisionToolView.xaml
    /// </summary>
    public partial class VisionToolView : UserControl
    {
        /// <summary>
        /// Null when the data context is not a VisionContext; the handlers that use it then return
        /// early.
        /// </summary>
        private VisionContext ViewModel => this.DataContext as VisionContext;
        private readonly DragHelper dragHelper;

        public VisionToolView()
        {
            InitializeComponent();
            // The helper is given the tool list and the callback that builds the drag data.
            this.dragHelper = new DragHelper(this.VisionToolInstanceList, VisionToolInstanceDragged);
        }

        private void VisionToolInstanceDragged(FrameworkElement source)
        {
            var listView = source as ListView;
            if (listView != null)
            {
                var toolInstanceNames = new List<string>();
                var selectedItems = listView.SelectedItems;
                // Items that are not a VisionToolInstance are skipped, so the array can be shorter
                // than the selection.
                foreach (var item in selectedItems)
                {
                    var toolInstance = item as VisionToolInstance;

                    if (toolInstance != null)
                    {
                        toolInstanceNames.Add(toolInstance.InstanceName);
                    }
                }

                // When no instance names were collected, no drag starts.
                if (toolInstanceNames.Count > 0)
                {
                    var dragObject = new DataObject("VisionToolDrag", toolInstanceNames.ToArray());
                    DragDrop.DoDragDrop(this, dragObject, DragDropEffects.Copy);
                }
            }
        }

        /// <summary>
        /// Keeps the view model's selected tool instances in step with the list's selection, so
        /// the commands act on every selected tool.
        /// </summary>
        private void VisionToolInstanceList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var visionContext = ViewModel;
            if (visionContext == null) return;

            // Removals are applied before additions, and the Contains check stops an item already
            // in the collection from being added twice.
            foreach (var item in e.RemovedItems.OfType<VisionToolInstance>())
            {
                visionContext.SelectedToolInstances.Remove(item);
            }

            foreach (var item in e.AddedItems.OfType<VisionToolInstance>())
            {
                if (!visionContext.SelectedToolInstances.Contains(item))
                    visionContext.SelectedToolInstances.Add(item);
            }
        }

        private void VisionToolInstanceList_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var list = sender as ListView;
            var visionContext = ViewModel;
            if (list == null || visionContext == null) return;

            // SelectedItem is only the first selected item, so the command still runs when several
            // tools are selected; it is given no parameter.
            if (list.SelectedItem is VisionToolInstance)
            {
                visionContext.Commands.ShowVisionToolPropertiesCommand.Execute(null);
            }
        }

        private void VisionToolInstances_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var visionContext = ViewModel;
            if (visionContext == null) return;

            // Clearing first stops items from earlier openings piling up; each new item gets its
            // own click handler.
            addToProcessMenuItem.Items.Clear();
            foreach (var process in visionContext.VisionProcesses)
            {
                var childItem = new MenuItem();
                childItem.Header = process.ProcessName;
                childItem.Click += this.ProcessChildItem_Click;
                addToProcessMenuItem.Items.Add(childItem);
            }

            // The submenu needs at least one process and a non-null SelectedToolInstance to be
            // enabled.
            addToProcessMenuItem.IsEnabled =
                addToProcessMenuItem.Items.Count > 0 && visionContext.SelectedToolInstance != null;
        }

        private void ProcessChildItem_Click(object sender, RoutedEventArgs e)
        {
            var visionContext = ViewModel;
            if (visionContext == null) return;

            var childItem = sender as MenuItem;
            if (childItem == null) return;

            // The header text is the process name used as the target, and a null or empty header
            // ends the click.
            string header = childItem.Header?.ToString() ?? string.Empty;
            if (string.IsNullOrEmpty(header)) return;

            // The names come from an array copy of the selection; an empty selection adds nothing,
            // and the last argument is passed as null.
            var selectedInstances = visionContext.SelectedToolInstances.ToArray();

            if (selectedInstances.Any())
            {
                var instanceNames = selectedInstances.Select(n => n.InstanceName).ToArray();

                visionContext.AddVisionToolsToProcess(header, instanceNames, null);
            }
        }
    }
}

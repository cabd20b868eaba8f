/*
 * Drives the vision process tree. Selecting a process or tool instance forwards it to the
 * VisionContext, and double-clicking a tool instance runs the properties command. Right-clicking
 * selects the row under the mouse. Tool names dragged in under the "VisionToolDrag" format are
 * added to the process at the drop point. Both drag callbacks resolve their target through
 * GetVisionProcess, so drag-over acceptance and the drop agree on the same process.
 */
namespace Ralvenia.Wpf.Common.Vision.Views
{
    using Microsoft.Win32;
    using Ralvenia.Common.Communication.Vision.VisionEngineComm;
    using Ralvenia.Wpf.Common.Resources.Helpers;
    using Ralvenia.Wpf.Common.Vision.ViewModels;
    using System.Windows;
    using System.Windows.Controls;

    public partial class VisionProjectView : UserControl
    {
        /// <summary>
        /// Receives the tree, the data format name that GetVisionProcess reads back, and the drop
        /// and drag-over callbacks.
        /// </summary>
        private readonly DropManager dropManager;
        public VisionProjectView()
        {
            InitializeComponent();

            //setup drop manager for vision tool instances
            dropManager = new DropManager(VisionProcessListing, "VisionToolDrag",
                VisionToolInstanceDropped, VisionToolInstanceDragOver);
        }

        /// <summary>
        /// Casts DataContext directly, so every handler using it expects a VisionContext to be set.
        /// </summary>
        private VisionContext ViewModel => (VisionContext)DataContext;

        private void VisionProcess_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!(sender is TreeView treeView))
                return;

            // The two checks are independent, and each one calls the view model only when the
            // selected item has the matching type.
            if (treeView.SelectedItem is VisionProcessItem visionProcessItem)
            {
                this.ViewModel.SelectVisionProcess(visionProcessItem);
            }

            if (treeView.SelectedItem is VisionProcessToolInstanceItem visionProcessToolInstanceItem)
            {
                this.ViewModel.SelectVisionProcessTool(visionProcessToolInstanceItem);
            }
        }

        //handle a tool drop
        private void VisionToolInstanceDropped(FrameworkElement element, DragEventArgs e)
        {
            var visionProcess = this.GetVisionProcess(e, out string[] toolNames, out VisionProcessToolInstanceItem focusedProcessToolItem);
            // A drop with no resolvable process or no tool names does nothing. The focused tool
            // item is null when the item under the drop point is not a tool instance.
            if (visionProcess != null && toolNames?.Length > 0)
            {
                //add the tools to the target vision process
                this.ViewModel.AddVisionToolsToProcess(visionProcess.ProcessName, toolNames, focusedProcessToolItem);
            }
        }

        //decide whether the current drag offer is valid
        private void VisionToolInstanceDragOver(FrameworkElement element, DragEventArgs e)
        {
            var visionProcess = this.GetVisionProcess(e, out string[] tools, out _);
            // Only rejection is set here. When a process is found, whatever effects are already
            // set stay unchanged.
            if (visionProcess == null)
                e.Effects = DragDropEffects.None;
        }

        private VisionProcessItem GetVisionProcess(DragEventArgs e, out string[] toolNames, out VisionProcessToolInstanceItem focusedProcessToolItem)
        {
            toolNames = e.Data.GetData("VisionToolDrag") as string[];
            var item = TreeViewUtils.GetItemAtDragPoint(VisionProcessListing, e);
            focusedProcessToolItem = item?.DataContext as VisionProcessToolInstanceItem;
            // If a parent TreeViewItem is found it is preferred, so a drop on a tool instance row
            // resolves to its process. The hit item is used only when there is no parent.
            var parentItem = TreeViewUtils.FindVisualParent<TreeViewItem>(item);
            var visionProcessItem = (parentItem != null) ? parentItem : item;
            return visionProcessItem?.DataContext as VisionProcessItem;
        }

        private void VisionProcess_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!(sender is TreeView treeView))
                return;

            var vpi = treeView.SelectedItem as VisionProcessToolInstanceItem;
            
            if (vpi != null)
            {
                this.ViewModel.Commands.ShowVisionToolPropertiesCommand.Execute(null);
            }
        }

        private void VisionProcess_PreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!(sender is TreeView treeView))
                return;

            //select the right-clicked tree view item
            var elementUnderMouse = e.GetPosition(treeView);
            var itemUnderMouse = TreeViewUtils.GetItemAtPoint(treeView, elementUnderMouse);
            if (itemUnderMouse != null)
            {
                if (!itemUnderMouse.IsSelected)
                    itemUnderMouse.IsSelected = true;
                // The row is selected before anything else handles the press, and marking the
                // event handled stops further processing of this preview event.
                e.Handled = true;
            }
        }
    }
}

/*
 * Code-behind for the virtual display settings view. It lets the user re-parent resource links in
 * a tree by drag and drop, and keeps the selected display's selected link in step with the tree.
 * Dragging a node wraps it in a ResourceLinkHierarchyDropDescriptor under the
 * "VirtualResourceHierarchyLink" format. Drag-over and drop find the node under the pointer and
 * pass it, with the dragged link, to the VirtualDisplayService taken from DataContext. Every
 * handler reads the view model afresh and returns quietly when it is absent.
 * SelectVirtualResourceLink is public, so callers can switch to the links tab and select a given
 * link.
 */
using Ralvenia.Common.Communication.Managers.VirtualDisplays;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Displays;
using Ralvenia.Wpf.Common.Resources.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;



namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Settings.VirtualDisplays
{
    /// <summary>
    /// Interaction logic for VirtualDisplayView.xaml
    /// </summary>
    public partial class VirtualDisplayView : UserControl
    {
        private readonly DragHelper resourceLinkDragHelper;
        private readonly DropHelper resourceLinkDropHelper;

        /// <summary>
        /// Evaluated on each access, so a DataContext change is picked up. It is null when
        /// DataContext is not a VirtualDisplayService.
        /// </summary>
        private VirtualDisplayService ViewModel => DataContext as VirtualDisplayService;

        public VirtualDisplayView()
        {
            InitializeComponent();

            resourceLinkDragHelper = new DragHelper(treeViewResourceLinks, OnDragResourceLink);
            // The tree is both drag source and drop target for the same format string, so links
            // are moved within this one tree.
            resourceLinkDropHelper = new DropHelper(treeViewResourceLinks, "VirtualResourceHierarchyLink", OnDropResourceLink, OnDragOverResourceLink);
        }

        #region Drag-Drop Resource Link

        private void OnDragResourceLink(FrameworkElement element)
        {
            if (element is not TreeView view)
            {
                return;
            }

            // Only the single selected node is dragged. Nothing starts when the selection is empty
            // or is not a hierarchy node.
            if (view.SelectedItem is not VirtualResourceLinkHierarchy link)
            {
                return;
            }

            try
            {
                var dragData = new ResourceLinkHierarchyDropDescriptor(link);
                DragDrop.DoDragDrop(this, new DataObject("VirtualResourceHierarchyLink", dragData), DragDropEffects.Copy);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Effects is left as the caller set it when the move is allowed. It becomes None when
        /// there is no node under the pointer, no view model or no payload, or when
        /// CanChangeParentage refuses the target.
        /// </summary>
        private void OnDragOverResourceLink(FrameworkElement element, DragEventArgs args)
        {
            var target = GetResourceLink(args);

            var viewModel = ViewModel;
            var link = args.Data.GetData("VirtualResourceHierarchyLink") as ResourceLinkHierarchyDropDescriptor;

            if (target == null || viewModel == null || link == null)
            {
                args.Effects = DragDropEffects.None;
                return;
            }

            if (!viewModel.CanChangeParentage(target, link.ResourceLink))
            {
                args.Effects = DragDropEffects.None;
                return;
            }
        }

        private void OnDropResourceLink(FrameworkElement element, DragEventArgs args)
        {
            var target = GetResourceLink(args);

            var viewModel = ViewModel;
            var link = args.Data.GetData("VirtualResourceHierarchyLink") as ResourceLinkHierarchyDropDescriptor;
            if (target == null || viewModel == null || link == null)
            {
                //can't drop here
                return;
            }

            // The target node under the pointer and the dragged link go to ChangeParentage in that
            // order.
            viewModel.ChangeParentage(target, link.ResourceLink);
        }

        private VirtualResourceLinkHierarchy GetResourceLink(DragEventArgs args)
        {
            // Maps the drag point to a tree item and takes its DataContext. The result is null
            // over empty space or over an item bound to something other than a hierarchy node.
            var item = TreeViewUtils.GetItemAtDragPoint(treeViewResourceLinks, args);
            return item?.DataContext as VirtualResourceLinkHierarchy;
        }

        #endregion

        private void ProjectLinkDataGrid_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var viewModel = ViewModel;
            if (viewModel == null)
            {
                return;
            }

            // The command receives the view model itself as its parameter.
            viewModel.NavigateToLSelectedProjectDataCommand.Execute(viewModel);
        }

        public void SelectVirtualResourceLink(VirtualDisplay virtualDisplay, VirtualResourceLink virtualResourceLink)
        {
            if (virtualDisplay == null)
            {
                return;
            }

            // If the link is not in this display's hierarchy, nothing changes: no tab switch and
            // no selection.
            var link = virtualDisplay.FindInHierarchy(virtualResourceLink);
            if (link == null)
            {
                return;
            }


            tabControl.SelectedItem = tabItemResourceLinks;
            TreeViewUtils.SelectTreeViewItem(treeViewResourceLinks, link);
            // This writes to the display passed in, which need not be the manager's
            // SelectedDisplay that ResourceTreeView_SelectedItemChanged writes to.
            virtualDisplay.SelectedResourceLink = virtualResourceLink;
        }

        private void ResourceTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (sender is not TreeView view)
            {
                return;
            }

            var viewModel = ViewModel;
            if (viewModel == null || view == null)
            {
                return;
            }

            // A cleared selection, or one that is not a hierarchy node, sets the display's
            // selected link to null.
            var hierarchy = view.SelectedItem as VirtualResourceLinkHierarchy;
            var display = viewModel.VirtualDisplayManager.SelectedDisplay;
            if (display != null)
            {
                display.SelectedResourceLink = hierarchy?.ResourceLink;
            }
        }
    }
}

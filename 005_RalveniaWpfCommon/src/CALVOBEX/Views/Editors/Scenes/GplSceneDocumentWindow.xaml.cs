/*
 * Code-behind for a scene document editor window that wraps a GplSceneDocumentData view model. The
 * window makes the view model its DataContext and mirrors its FileName and Title. It passes save,
 * find-result selection and text replacement calls on to the view model. It keeps the
 * resource-link tree selection in step with the view model's SelectedResourceLink in both
 * directions. Resource links can be dragged within that tree: the drag helper packs the selected
 * item into a data object under a named format, and the drop manager reads it back, asks the view
 * model whether the new parent is allowed, and then changes the parentage.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using ActiproSoftware.Windows.Extensions;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Scenes;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Sequence;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Compilation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Scenes
{
    /// <summary>
    /// Interaction logic for GplSceneDocumentWindow.xaml
    /// </summary>
    public partial class GplSceneDocumentWindow : IGplDocumentWindow
    {
        /// <summary>
        /// Created in the data constructor with the resource-link tree and OnDragResourceLink as
        /// the callback that builds the drag payload.
        /// </summary>
        private readonly DragHelper resourceLinkDragHelper;
        /// <summary>
        /// Registered on the same tree for the "VirtualResourceHierarchyLink" format, with
        /// drag-over routed to validation and drop routed to reparenting.
        /// </summary>
        private readonly DropManager resourceLinkDropManager;

        public GplSceneDocumentData Data
        {
            get { return (GplSceneDocumentData)this.DataContext; }
            set
            {
                // DataContext is set first. FileName and Title are then bound one-way from the new
                // instance, so the window's properties follow the view model but never write back
                // to it.
                this.DataContext = value;
               this.BindToProperty(FileNameProperty, value, "FileName", BindingMode.OneWay);
                this.BindToProperty(TitleProperty, value, "Title", BindingMode.OneWay);
            }
        }

        /// <summary>
        /// Chains to the parameterless constructor, so InitializeComponent creates
        /// treeViewResourceLinkGroups before the drag and drop helpers attach to it.
        /// </summary>
        public GplSceneDocumentWindow(IProjectCompilationHelper projectCompilationHelper, GplSceneDocumentData data) : this()
        {
            this.Data = data;
            // Initialize runs only after the view model is the DataContext and the bindings exist.
            this.Data.Initialize();
            this.resourceLinkDragHelper = new DragHelper(this.treeViewResourceLinkGroups, this.OnDragResourceLink);
            this.resourceLinkDropManager = new DropManager(this.treeViewResourceLinkGroups, "VirtualResourceHierarchyLink", this.OnDropResourceLink, this.OnDragOverResourceLink);
            // Subscribed last, so property changes raised during Initialize do not reach
            // Data_PropertyChanged.
            this.Data.PropertyChanged += this.Data_PropertyChanged;
        }

        public GplSceneDocumentWindow()
        {
            this.InitializeComponent();
        }

        public void SaveToCache()
        {
            this.Data.SaveToCache();
        }


        public void SelectResult(VisualDisplayFindResult result)
        {
            // Compares the find result's SymbolIdentifier with each project data link's Identifier
            // and takes the first match. With no match, the current selection is kept.
            VisualProjectDataLinkBase projectDataLink = this.Data.ProjectData.FirstOrDefault(pd => pd.Identifier == result.SymbolIdentifier);
            if (projectDataLink != null)
                this.Data.SelectedProjectDataLink = projectDataLink;
        }

        public void SelectResourceLink(VisualResourceLink virtualResourceLink)
        {
            // The resource-link tab is selected before the lookup, so it is shown even when the
            // link has no matching item.
            this.tabItemResourceLinks.IsSelected = true;
            VisualResourceLinkItem resourceLinkItem = this.Data.FindResourceLinkItem(virtualResourceLink);
            if (resourceLinkItem == null)
            {
                return;
            }

            this.Data.SelectedResourceLink = resourceLinkItem;
        }

        public void ReplaceText(VisualDisplayFindResult result, string replaceText)
        {
            this.Data.ReplaceText(result, replaceText);
        }


        #region Event handlers
        /// <summary>
        /// Update the selected resource link tree item to match the selected item.
        /// </summary>
        private void Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Pushes the view model's selection into the tree;
            // treeViewResourceLinkGroups_SelectedItemChanged does the reverse. A null selection is
            // not pushed, so clearing it leaves the tree's highlighted item as it is.
            if (e.PropertyName == "SelectedResourceLink")
            {
                VisualResourceLinkItem resourceLinkItem = this.Data.SelectedResourceLink;
                if (resourceLinkItem != null)
                {
                    TreeViewUtils.SelectTreeViewItem(this.treeViewResourceLinkGroups, resourceLinkItem);
                }
            }
        }

        private void OnDragResourceLink(FrameworkElement element)
        {
            TreeView treeView = element as TreeView;
            if (treeView == null)
            {
                return;
            }

            // The dragged item is the tree's current selection, not the item under the pointer. A
            // selection that is not a resource link starts no drag.
            VisualResourceLinkItem resourceLinkItem = treeView.SelectedItem as VisualResourceLinkItem;
            if (resourceLinkItem == null)
            {
                return;
            }

            try
            {
                ResourceLinkItemDropDescriptor descriptor = new ResourceLinkItemDropDescriptor(resourceLinkItem);
                // This format name must match the one given to the DropManager and the one read
                // back in OnDragOverResourceLink and OnDropResourceLink.
                DataObject data = new DataObject("VirtualResourceHierarchyLink", descriptor);
                DragDrop.DoDragDrop(this, data, DragDropEffects.Copy);
            }
            catch
            { 
            }

        }

        private void OnDragOverResourceLink(FrameworkElement element, DragEventArgs args)
        {
            // Effects is set to None when the pointer is not over a resource link item, when the
            // payload is of another type, or when the view model rejects the new parent. Otherwise
            // it is left unchanged.
            VisualResourceLinkItem groupResourceLink = this.GetResourceLink(args);

            ResourceLinkItemDropDescriptor descriptor = args.Data.GetData("VirtualResourceHierarchyLink") as ResourceLinkItemDropDescriptor;

            if (groupResourceLink == null || descriptor == null)
            {
                args.Effects = DragDropEffects.None;
                return;
            }

            // Check the new parent is valid.
            if (!this.Data.CanChangeParentage(groupResourceLink, descriptor.ResourceLink))
            {
                args.Effects = DragDropEffects.None;
                return;
            }

        }
        private void OnDropResourceLink(FrameworkElement element, DragEventArgs args)
        {
            // Repeats the target and payload checks but not CanChangeParentage. A missing target
            // or payload makes the drop do nothing.
            VisualResourceLinkItem groupResourceLink = this.GetResourceLink(args);

            ResourceLinkItemDropDescriptor descriptor = args.Data.GetData("VirtualResourceHierarchyLink") as ResourceLinkItemDropDescriptor;

            if (groupResourceLink == null || descriptor == null)
            {
                return;
            }

            this.Data.ChangeParentage(groupResourceLink, descriptor.ResourceLink);
        }

        private VisualResourceLinkItem GetResourceLink(DragEventArgs args)
        {
            // Hit-tests the tree at the drag position and returns the data item behind the
            // TreeViewItem found there. Returns null when no item is hit or the item is bound to
            // another type.
            TreeViewItem visualResourceLinkItem = TreeViewUtils.GetItemAtDragPoint(this.treeViewResourceLinkGroups, args);
            // Relative drop.
            VisualResourceLinkItem resourceLinkItem = visualResourceLinkItem?.DataContext as VisualResourceLinkItem;
            
            return resourceLinkItem;
        }

        private void SelectTrajectoryProfileButton_Click(object sender, RoutedEventArgs e)
        {
            // CanExecute is checked first, so a click while the command is unavailable does
            // nothing.
            if (this.Data.SelectTrajectoryProfileCommand.CanExecute())
                this.Data.SelectTrajectoryProfileCommand.Execute();
        }

        private void ProjectLinkDataGrid_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click anywhere on the grid navigates to the currently selected project data
            // link, if the command allows it.
            if (this.Data.NavigateToSelectedProjectDataCommand.CanExecute())
                this.Data.NavigateToSelectedProjectDataCommand.Execute();
        }

        private void treeViewResourceLinkGroups_Loaded(object sender, RoutedEventArgs e)
        {
            TreeView view = sender as TreeView;
            if (view == null)
            {
                return;
            }

            // Expands every node once the tree has loaded, so all resource link groups are
            // visible.
            TreeViewUtils.ExpandRetractAll(view, true);
        }

        private void treeViewResourceLinkGroups_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView treeView = sender as TreeView;
            if (treeView == null)
            {
                return;
            }

            GplSceneDocumentData data = this.Data;
            if (data == null)
            {
                return;
            }
            // A selection that is not a VisualResourceLinkItem sets the view model's selection to
            // null.
            data.SelectedResourceLink = treeView.SelectedItem as VisualResourceLinkItem;
        }
        #endregion
    }
}

namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Lookup, selection and expansion helpers for tree views whose items are data bound.
    /// </summary>
    public static class TreeViewUtils
    {
        /// <summary>
        /// Expands (or collapses) every item of the tree.
        /// </summary>
        public static void ExpandRetractAll(ItemsControl items, bool expand)
        {
            foreach (object item in items.Items)
            {
                if (items.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem container)
                {
                    if (expand)
                    {
                        container.ExpandSubtree();
                    }
                    else
                    {
                        ExpandRetractAll(container, false);
                        container.IsExpanded = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first visual ancestor of the given type, starting above the element; null
        /// when there is none or the element is null.
        /// </summary>
        public static T FindVisualParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = GetParent(parent);
            }
            return parent as T;
        }

        /// <summary>
        /// Returns the tree item that holds the given item, or null for a top level item.
        /// </summary>
        public static TreeViewItem FindParentTreeViewItem(TreeViewItem item)
        {
            return ItemsControl.ItemsControlFromItemContainer(item) as TreeViewItem;
        }

        /// <summary>
        /// Returns the tree item under the point (relative to the element), or null.
        /// </summary>
        public static TreeViewItem GetItemAtPoint(UIElement element, Point point)
        {
            DependencyObject hit = element.InputHitTest(point) as DependencyObject;
            return hit as TreeViewItem ?? FindVisualParent<TreeViewItem>(hit);
        }

        /// <summary>
        /// Returns the tree item under the drag point, or null.
        /// </summary>
        public static TreeViewItem GetItemAtDragPoint(UIElement element, DragEventArgs e)
        {
            return GetItemAtPoint(element, e.GetPosition(element));
        }

        /// <summary>
        /// Returns the tree items from the top level down to the one holding the data item; empty
        /// when the tree does not hold it. Collapsed items are expanded to generate their children
        /// and collapsed again when the data item is not below them.
        /// </summary>
        public static TreeViewItem[] GetTreeViewItem(this ItemsControl items, object dataItem)
        {
            var path = new List<TreeViewItem>();
            if (dataItem != null)
            {
                FindPath(items, dataItem, path);
            }
            return path.ToArray();
        }

        /// <summary>
        /// Selects the tree item holding the data item, expanding its parents; false when not found.
        /// </summary>
        public static bool SelectTreeViewItem(TreeView treeView, object dataItem)
        {
            TreeViewItem item = GetTreeViewItem(treeView, dataItem).LastOrDefault();
            if (item == null)
            {
                return false;
            }
            item.IsSelected = true;
            item.BringIntoView();
            return true;
        }

        /// <summary>
        /// Clears the selection of every given tree.
        /// </summary>
        public static void ClearTreeViewSelection(params TreeView[] treeViews)
        {
            foreach (TreeView treeView in treeViews)
            {
                TreeViewItem item = GetTreeViewItem(treeView, treeView.SelectedItem).LastOrDefault();
                if (item != null)
                {
                    item.IsSelected = false;
                }
            }
        }

        private static DependencyObject GetParent(DependencyObject child)
        {
            // Content elements (text runs) have no visual parent; their logical parent leads back
            // into the visual tree.
            if (child is Visual || child is System.Windows.Media.Media3D.Visual3D)
            {
                return VisualTreeHelper.GetParent(child);
            }
            return child == null ? null : LogicalTreeHelper.GetParent(child);
        }

        private static bool FindPath(ItemsControl items, object dataItem, List<TreeViewItem> path)
        {
            foreach (object item in items.Items)
            {
                if (!(items.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem container))
                {
                    continue;
                }
                path.Add(container);
                if (Equals(item, dataItem))
                {
                    return true;
                }
                if (container.HasItems)
                {
                    bool wasExpanded = container.IsExpanded;
                    if (!wasExpanded)
                    {
                        container.IsExpanded = true;
                        container.UpdateLayout();
                    }
                    if (FindPath(container, dataItem, path))
                    {
                        return true;
                    }
                    container.IsExpanded = wasExpanded;
                }
                path.RemoveAt(path.Count - 1);
            }
            return false;
        }
    }
}

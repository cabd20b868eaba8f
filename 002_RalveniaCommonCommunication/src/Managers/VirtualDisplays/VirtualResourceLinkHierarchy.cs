/*
 * Builds a tree for display in which each node wraps one VirtualResourceLink and keeps its own
 * Parent in step with the Children collection through the collection-changed handler. This Parent
 * is the tree node's parent, not VirtualResourceLink.Parent. Nodes can be found, tested for
 * containment and removed recursively by reference. GetPosition composes the positions of a node
 * and all its ancestors into one transform. IsExpanded starts true so new nodes show open.
 */
using System.Collections.Specialized;
using System.Linq;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.VirtualDisplays
{
    public class VirtualResourceLinkHierarchy : NotifierBase
    {
        private bool isExpanded;
        #region Properties
        public VirtualResourceLink ResourceLink
        {
            get;
            private set;
        }

        public VirtualResourceLinkHierarchy Parent
        {
            get;
            set;
        }

        public ExtendedObservableCollection<VirtualResourceLinkHierarchy> Children
        {
            get;
            private set;
        }

        public bool IsExpanded
        {
            get => isExpanded;
            set => UpdateValue(value, ref isExpanded);
        }
        #endregion

        public VirtualResourceLinkHierarchy(VirtualResourceLink resourceLink)
        {
            ResourceLink = resourceLink;
            Children = new ExtendedObservableCollection<VirtualResourceLinkHierarchy>();
            // The handler is attached before any child exists, so every later Add sets the child's
            // Parent.
            Children.CollectionChanged += Children_CollectionChanged;
            IsExpanded = true;
        }

        #region Private
        /// <summary>
        /// Added children get this node as Parent and removed ones get null; Replace and Move leave
        /// parents as they are.
        /// </summary>
        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (object obj in e.NewItems)
                    {
                        if (obj is VirtualResourceLinkHierarchy hierarchy)
                        {
                            hierarchy.Parent = this;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (object obj in e.OldItems)
                    {
                        if (obj is VirtualResourceLinkHierarchy hierarchy)
                        {
                            hierarchy.Parent = null;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // A Reset raised by Clear normally carries no OldItems, so parents are cleared
                    // only when the collection supplies the old items.
                    if (e.OldItems == null)
                    {
                        break;
                    }
                    foreach (object obj in e.OldItems)
                    {
                        if (obj is VirtualResourceLinkHierarchy hierarchy)
                        {
                            hierarchy.Parent = null;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                default:
                    break;
            }
        }
        #endregion

        #region Public
        /// <summary>
        /// Checks direct children first, then recurses depth-first, and stops at the first removal.
        /// A child left empty by a deeper removal is removed as well, and this cascades upward: in
        /// root→B→C→D with one child each, removing D empties C, so B removes C, then the root
        /// removes B. The node the call starts on is never removed, and false means the link was
        /// not found.
        /// </summary>
        public bool RemoveItem(VirtualResourceLink itemToRemove)
        {
            VirtualResourceLinkHierarchy match = Children.FirstOrDefault(c => c.ResourceLink == itemToRemove);
            if (match != null)
            {
                Children.Remove(match);
                return true;
            }

            foreach(VirtualResourceLinkHierarchy child in Children)
            {
                if (child.RemoveItem(itemToRemove))
                {
                    if (child.Children.Count == 0)
                    {
                        // Changing Children inside the foreach works only because the loop returns
                        // right after.
                        Children.Remove(child);
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Searches depth-first, this node before its children, comparing links by reference;
        /// returns null when no node holds the link.
        /// </summary>
        public VirtualResourceLinkHierarchy FindNode(VirtualResourceLink link)
        {
            if (ResourceLink == link)
            {
                return this;
            }
            foreach(VirtualResourceLinkHierarchy child in Children)
            {
                VirtualResourceLinkHierarchy match = child.FindNode(link);
                if (match != null)
                {
                    return match;
                }
            }

            return null;
        }

        /// <summary>
        /// Counts the node itself as contained, so a.Contains(a) is true.
        /// </summary>
        public bool Contains(VirtualResourceLinkHierarchy item)
        {
            if (this == item)
            {
                return true;
            }
            foreach(VirtualResourceLinkHierarchy child in Children)
            {
                if (child.Contains(item))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Multiplies each ancestor's position onto the left, walking the tree's Parent chain: for
        /// root R, child C and grandchild G, the result is R.Position * C.Position * G.Position.
        /// </summary>
        public GplTransform GetPosition()
        {
            GplTransform result = ResourceLink.Position;
            VirtualResourceLinkHierarchy parent = Parent;
            while (parent != null)
            {
                result = parent.ResourceLink.Position * result;
                parent = parent.Parent;
            }
            return result;
        }
        #endregion
    }
}

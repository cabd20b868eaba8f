/*
 * A DataGrid whose UI Automation tree is built by peers that avoid touching data items. The grid
 * creates a SafeItemsControlAutomationPeer. That peer lists children only from generated item
 * containers, and creates SafeItemAutomationPeer instances whose control type and class name are
 * fixed values.
 */
namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Data;

    internal class SafeDataGrid : DataGrid
    {
        /// <summary>
        /// Creates a SafeItemsControlAutomationPeer for this grid
        /// </summary>
        /// <returns>A System.Windows.Automation.Peers.AutomationPeer.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new SafeItemsControlAutomationPeer(this);
        }
    }

    internal class SafeItemAutomationPeer : ItemAutomationPeer
    {
        public SafeItemAutomationPeer(object item, ItemsControlAutomationPeer parent)
            : base(item, parent)
        {
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // To avoid a .NET 4.0 crash,
            // return ListItem without accessing Item
            return AutomationControlType.ListItem;
        }

        protected override string GetClassNameCore()
        {
            // To avoid a .NET 4.0 crash,
            // return "SafeItem" without accessing Item
            return "SafeItem";
        }
    }

    internal class SafeItemsControlAutomationPeer : ItemsControlAutomationPeer
    {
        public SafeItemsControlAutomationPeer(ItemsControl owner)
            : base(owner)
        {
        }

        protected override List<AutomationPeer> GetChildrenCore()
        {
            List<AutomationPeer> children = new List<AutomationPeer>();
            // The constructor takes an ItemsControl, so this cast holds.
            ItemsControl itemsControl = (ItemsControl)this.Owner;

            foreach (object item in itemsControl.Items)
            {
                // Entries that are CollectionViewGroup objects are skipped.
                if (item is not CollectionViewGroup)
                {
                    // ContainerFromItem returns null for items with no generated container, such
                    // as virtualized rows out of view, so those items have no child peer.
                    UIElement element = itemsControl.ItemContainerGenerator.ContainerFromItem(item) as UIElement;

                    if (element != null)
                    {
                        // Returns the peer the container creates for itself, not a
                        // SafeItemAutomationPeer.
                        AutomationPeer child = UIElementAutomationPeer.CreatePeerForElement(element);

                        if (child != null)
                        {
                            children.Add(child);
                        }
                    }
                }
            }

            return children;
        }

        protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
        {
            // Called by the base class whenever it needs a peer for a data item.
            return new SafeItemAutomationPeer(item, this);
        }
    }
}

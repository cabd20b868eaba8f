/*
 * Code-behind for the virtual resource list. It lets the user drag the selected resources out as a
 * copy. A DragHelper on resourceList calls OnDragResource, which wraps the selected
 * VirtualResource items in a ResourceDropDescriptor under the "VirtualResource" format, the same
 * format VisualizerView's resource drop handler reads.
 */
using Ralvenia.Common.Communication.Managers.VirtualDisplays;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing;
using Ralvenia.Wpf.Common.Resources.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Settings.Resources
{
    /// <summary>
    /// Interaction logic for VirtualResourcesView.xaml
    /// </summary>
    public partial class VirtualResourcesView : UserControl
    {
        private readonly DragHelper resourceDragHelper;

        public VirtualResourcesView()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because resourceList is created there.
            resourceDragHelper = new DragHelper(resourceList, OnDragResource);
        }

        private void OnDragResource(FrameworkElement element)
        {
            if (element is not ListView view)
            {
                return;
            }

            var items = new List<VirtualResource>();
            // Selected items of other types are skipped. For example, three selected items of
            // which two are VirtualResource give a descriptor of two.
            foreach (var selectedItem in view.SelectedItems)
            {
                if (selectedItem is VirtualResource resource)
                {
                    items.Add(resource);
                }
            }

            try
            {
                // When no selected item is a VirtualResource, no drag starts.
                if (items.Any())
                {
                    var dragData = new ResourceDropDescriptor(items.ToArray());
                    DragDrop.DoDragDrop(this, new DataObject("VirtualResource", dragData), DragDropEffects.Copy);
                }
            }
            catch
            {

            }
        }



    }
}

/*
 * Lets the user drag the selected visual resources out of the resource list view. The constructor
 * attaches a DragHelper to the list with OnDragResource as its callback. That callback gathers the
 * selected VisualResource items and starts a copy drag. The drag's data format, "VisualResource",
 * is the same name VisualizerView registers a drop handler for.
 */
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.General.ViewModels.Drawing;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Clipboard;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

namespace Ralvenia.Wpf.Common.General.Views.Drawing.Settings.Resources
{
    /// <summary>
    /// Allow view and work on visual resources (pictures, icons, ...).
    /// </summary>
    public partial class VisualResourcesView : UserControl
    {
        private readonly DragHelper resourceDragHelper;

        public VisualResourcesView()
        {
            InitializeComponent();
            this.resourceDragHelper = new DragHelper(this.resourceList, this.OnDragResource);
        }

        private void OnDragResource(FrameworkElement element)
        {
            var listBox = element as ListView;
            if (listBox == null)
            {
                return;
            }

            // Items that are not VisualResource are skipped, so a mixed selection drags only its
            // resources.
            var selected = new List<VisualResource>();
            foreach (var item in listBox.SelectedItems)
            {
                var resource = item as VisualResource;
                if (resource != null)
                {
                    selected.Add(resource);
                }
            }

            try
            {
                // An empty selection, or one with no resources in it, starts no drag at all.
                if (selected.Any())
                {
                    var dropData = new ResourceDropDescriptor(selected.ToArray());
                    // DoDragDrop returns only when the drag ends. Any exception it throws is
                    // swallowed by the empty catch below.
                    DragDrop.DoDragDrop(this, new DataObject("VisualResource", dropData), DragDropEffects.Copy);
                }
            }
            catch
            {
            }
        }


    }
}

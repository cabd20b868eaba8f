/*
 * Code-behind for the 3D visualizer. It accepts two kinds of drop and hands each payload to the
 * visualizer service for association. Project data under the "GpoReferenceDrag" format is accepted
 * only when every item is LocationData or FrameData. Virtual resources arrive under the
 * "VirtualResource" format from the resource list view. Both drop handlers take the
 * VisualizerContext from DataContext and do nothing when it is missing.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Objects;
using Ralvenia.Wpf.Common.Resources.Helpers;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing
{
    /// <summary>
    /// Interaction logic for VisualizerView.xaml
    /// </summary>
    public partial class VisualizerView : UserControl
    {
        private readonly DropHelper gpoDropHelper;
        private readonly DropHelper resourceDropHelper;

        private VisualizerContext ViewModel => DataContext as VisualizerContext;

        public VisualizerView()
        {
            InitializeComponent();

            gpoDropHelper = new DropHelper(visualizer, "GpoReferenceDrag", OnDropGpoReference, OnDragOverReference);
            // No drag-over callback is given here, so resource drags get no type check before the
            // drop.
            resourceDropHelper = new DropHelper(visualizer, "VirtualResource", OnDropResource);

        }

        #region Drag-n-Drop Associations

        private void OnDropGpoReference(FrameworkElement element, DragEventArgs e)
        {
            var dragData = e.Data.GetData("GpoReferenceDrag") as ProjectDataDropDescriptor;
            if (dragData == null)
            {
                return;
            }

            // One item of another type rejects the whole drop. For example, two locations and one
            // other item associate nothing. An empty ProjectData passes this test and is still
            // associated.
            if (dragData.ProjectData.Any(obj => !(obj is LocationData) && !(obj is FrameData)))
            {
                //can't associate anything but points or frames
                return;
            }

            var viewModel = ViewModel;
            if (viewModel == null)
            {
                return;
            }

            viewModel.VisualizerService.Associate(dragData);
        }

        private void OnDragOverReference(FrameworkElement element, DragEventArgs e)
        {
            var dragData = e.Data.GetData("GpoReferenceDrag") as ProjectDataDropDescriptor;
            if (dragData == null)
            {
                return;
            }

            // Same test as the drop handler, so the cursor shows refusal exactly where a drop
            // would be ignored. With no payload, Effects is left unchanged.
            if (dragData.ProjectData.Any(obj => !(obj is LocationData) && !(obj is FrameData)))
            {
                //can't associate anything but points or frames
                e.Effects = DragDropEffects.None;
            }
        }

        private void OnDropResource(FrameworkElement element, DragEventArgs e)
        {
            // Reads the ResourceDropDescriptor that VirtualResourcesView puts on the drag.
            var dragData = e.Data.GetData("VirtualResource") as ResourceDropDescriptor;
            if (dragData == null)
            {
                return;
            }

            var viewModel = ViewModel;
            if (viewModel == null)
            {
                return;
            }

            viewModel.VisualizerService.Associate(dragData);
        }

        #endregion

    }
}

/*
 * Accepts drops onto the visualizer and passes them to the view model's VisualizerProperties. The
 * constructor registers two format names with a DropManager, each with a drop handler and a
 * drag-over handler. "GpoReferenceDrag" carries project data, and "VisualResource" carries
 * resources from the resource list. The drag-over handlers only ever change the effect to None,
 * when the data fails a check or CanAssociate rejects it. The drop handlers repeat the format and
 * view-model checks and then call Associate.
 */
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Objects;
using Ralvenia.Wpf.Common.General.ViewModels.Drawing;
using Ralvenia.Wpf.Common.Resources.Visualization;
using Ralvenia.Wpf.Common.Resources.Visualization.View;
using Ralvenia.Wpf.Common.Resources.Helpers;
using MathNet.Numerics;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;

namespace Ralvenia.Wpf.Common.General.Views.Drawing
{
    /// <summary>
    /// View of user control.
    /// </summary>
    public partial class VisualizerView : UserControl
    {
        private readonly DropManager dropManager;

        public VisualizerView()
        {
            InitializeComponent();
            this.dropManager = new DropManager(this.visualizer);
            this.dropManager.AddHandler("GpoReferenceDrag", this.OnDropGpoReference, this.OnDragOverReference);
            this.dropManager.AddHandler("VisualResource", this.OnDropResource, this.OnDragOverResource);
        }

        private void OnDropGpoReference(FrameworkElement element, DragEventArgs e)
        {
            var dropData = e.Data.GetData("GpoReferenceDrag") as ProjectDataDropDescriptor;
            if (dropData == null)
            {
                return;
            }

            //Must be only locations or frames
            if (dropData.ProjectData.Any(
                    obj => !(obj is LocationData) && !(obj is FrameData)))
            {
                // Reached when any item is neither LocationData nor FrameData. A drag of one
                // location plus one other object is ignored here, while an empty ProjectData
                // passes this test.
                return;
            }

            var viewModel = this.ViewModel;
            if (viewModel == null)
            {
                return;
            }

            // Only the format, type and view-model checks guard this call.
            viewModel.VisualizerProperties.Associate(dropData);
        }

        private void OnDragOverReference(FrameworkElement element, DragEventArgs e)
        {
            var dropData = e.Data.GetData("GpoReferenceDrag") as ProjectDataDropDescriptor;
            if (dropData == null)
            {
                return;
            }

            //Must be only locations or frames
            if (dropData.ProjectData.Any(
                    obj => !(obj is LocationData) && !(obj is FrameData)))
            {
                // Setting None makes WPF show the no-drop cursor and refuse the drop.
                e.Effects = DragDropEffects.None;
                return;
            }

            var viewModel = this.ViewModel;
            if (viewModel == null)
            {
                // Without a view model the effect is left as it came in, so no refusal is shown.
                return;
            }
            if (!viewModel.VisualizerProperties.CanAssociate(dropData))
            {
                e.Effects = DragDropEffects.None;
            }
        }

        private void OnDropResource(FrameworkElement element, DragEventArgs e)
        {
            var dropData = e.Data.GetData("VisualResource") as ResourceDropDescriptor;
            if (dropData == null)
            {
                return;
            }

            var viewModel = this.ViewModel;
            if (viewModel == null)
            {
                return;
            }

            viewModel.VisualizerProperties.Associate(dropData);
        }

        private void OnDragOverResource(FrameworkElement element, DragEventArgs e)
        {
            var dropData = e.Data.GetData("VisualResource") as ResourceDropDescriptor;
            if (dropData == null)
            {
                return;
            }

            var viewModel = this.ViewModel;
            if (viewModel == null)
            {
                return;
            }

            // Resources get no type filter, so acceptance rests entirely on CanAssociate.
            if (!viewModel.VisualizerProperties.CanAssociate(dropData))
            {
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Null when DataContext is missing or is not an IVisualizerContext, which makes every
        /// handler return early.
        /// </summary>
        private IVisualizerContext ViewModel => this.DataContext as IVisualizerContext;
    }
}

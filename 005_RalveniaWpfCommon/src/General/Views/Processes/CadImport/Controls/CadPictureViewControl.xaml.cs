/*
 * Lets the CAD import picture step render thumbnails through this control's visualizer. On each
 * DataContext change the StepCadPictureView gets OnThumbnailExtraction as its
 * HandleThumbnailExtraction delegate. The view model can then ask for a visual object to be
 * written to a file path without holding a reference to the visualizer.
 */
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Wpf.Common.General.ViewModels.Processes.CadImport.Steps;
using Microsoft.Win32;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using System.Windows.Controls;
using System.Windows.Markup;
using Ralvenia.Wpf.Common.Resources.Services.Clipboard;
using Ralvenia.Wpf.Common.Resources.Visualization.View;
using System.Windows;
using System.Windows.Media;
using Ralvenia.Wpf.Common.General.ViewModels.Drawing;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Objects;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Managers;

namespace Ralvenia.Wpf.Common.General.Views.Processes.CadImport.Controls
{
    /// <summary>
    /// Allow picture view in cad import wizard.
    /// </summary>
    public partial class CadPictureViewControl : UserControl
    {
        /// <summary>
        /// An as-cast, so a DataContext of any other type leaves the delegate unset.
        /// </summary>
        private StepCadPictureView ViewModel => this.DataContext as StepCadPictureView;

        public CadPictureViewControl()
        {
            InitializeComponent();
            this.DataContextChanged += CadPictureViewControl_DataContextChanged;
        }

        private void CadPictureViewControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = this.ViewModel;
            if (viewModel == null)
            {
                return;
            }

            // An assignment, not a subscription: any handler the view model held before is
            // replaced by this one.
            viewModel.HandleThumbnailExtraction = this.OnThumbnailExtraction;
        }

        private void OnThumbnailExtraction(VisualObjectBase visualObject, string filePath)
        {
            var visualizer = this.visualizerControl;
            if (visualizer == null)
            {
                return;
            }

            // The object is rendered on a white background. If the visualizer element is missing,
            // nothing is written.
            visualizer.RenderToFile(visualObject, filePath, Colors.White);
        }
    }
}

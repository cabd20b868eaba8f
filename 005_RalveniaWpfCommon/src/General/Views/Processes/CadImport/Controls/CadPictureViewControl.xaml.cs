using Ralvenia.Common.Core.Drawing;
using Ralvenia.Wpf.Common.General.ViewModels.Processes.CadImport.Steps;
using Microsoft.Win32;
using Ralvenia.Common.Core.Drawing.Shapes;
using Ralvenia.Common.Core.General;
using Ralvenia.Common.Core.Services.Files;
using Ralvenia.Common.Core.Services.Serialization;
using Ralvenia.Common.Core.Validation;
using Ralvenia.Wpf.Common.Resources.Services.Dispatcher;
using Ralvenia.Wpf.Common.Resources.Services.FileExplorer;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Services.ThumbnailProvider;
using Ralvenia.Wpf.Common.Resources.Views.Dialogs.Loaders;
using Ralvenia.Wpf.Common.Resources.Services.Loaders;
using Ralvenia.Wpf.Common.Resources.Visualization.Services.CadImport;
using System.Windows.Controls;
using System.Windows.Markup;
using Ralvenia.Wpf.Common.Resources.ViewModels.Loaders;
using Ralvenia.Wpf.Common.Resources.Views.Cloners;
using Ralvenia.Common.Core.Services.Serialization.Json;
using Ralvenia.Wpf.Common.Resources.Services.Clipboard;
using Ralvenia.Wpf.Common.Resources.Visualization.View;
using Ralvenia.Wpf.Common.Resources.Services.Graph;
using System.Windows;
using System.Windows.Media;
using Ralvenia.Common.Code.GpoEditor;
using Ralvenia.Wpf.Common.General.ViewModels.Drawing;
using Ralvenia.Wpf.Common.Resources.ViewModels;
using Ralvenia.Wpf.Common.Resources.Views.Layers;
using Ralvenia.Wpf.Common.CALVOBEX.Services.Gpo;
using Ralvenia.Wpf.Common.Resources.Views.Gpo;
using Ralvenia.Wpf.Common.Resources.Views.Visual;
using Ralvenia.Common.Communication.Services.Gpo.RemoteInterpreters;
using Ralvenia.Common.Communication.Services.Remote.GPO;
using Ralvenia.Wpf.Common.Resources.Controls.Explorer;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Objects;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Code.Gpo;
using Ralvenia.Wpf.Common.Resources.Services.Resources;
using Ralvenia.Common.Core.Drawing.Geometry;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Drawing.Services.Images;
using Ralvenia.Common.Communication.Managers;
using Ralvenia.Wpf.Common.CALVOBEX.GlobalData.Services.Editors;
using Ralvenia.Wpf.Common.Resources.Visualization.Objects.Dimensions;

namespace Ralvenia.Wpf.Common.General.Views.Processes.CadImport.Controls
{
    /// <summary>
    /// Allow picture view in cad import wizard.
    /// </summary>
    public partial class CadPictureViewControl : UserControl
    {
        /// <summary>
        /// Null unless the DataContext is a StepCadPictureView, in which case no thumbnail callback
        /// is installed.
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

            // The view model has no rendering of its own. It calls back into this control, which
            // owns the visualizer used to draw thumbnails. Assigning rather than adding means the
            // last bound control wins.
            viewModel.HandleThumbnailExtraction = this.OnThumbnailExtraction;
        }

        /// <summary>
        /// Renders the object to filePath on a white background. It does nothing if the visualizer
        /// control is not yet created, so no file is written in that case.
        /// </summary>
        private void OnThumbnailExtraction(VisualObjectBase visualObject, string filePath)
        {
            var visualizer = this.visualizerControl;
            if (visualizer == null)
            {
                return;
            }

            visualizer.RenderToFile(visualObject, filePath, Colors.White);
        }
    }
}

/*
 * Connects a CAD picture step view model to this control's visualizer: whenever the data context
 * becomes a StepCadPictureView, the view model receives a callback that renders a visual object
 * into an image file on a white background.
 */
using System.Windows;
using System.Windows.Controls;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Processes.CadImport.Steps;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Processes.CadImport.Controls
{
    /// <summary>
    /// Interaction logic for CadPictureViewControl.xaml
    /// </summary>
    public partial class CadPictureViewControl : UserControl
    {
        /// <summary>
        /// Null when the data context is empty or of another type, because of the as cast.
        /// </summary>
        private StepCadPictureView ViewModel
        {
            get { return this.DataContext as StepCadPictureView; }
        }
        /// <summary>
        /// Default constructor
        /// </summary>
        public CadPictureViewControl()
        {
            InitializeComponent();
            this.DataContextChanged += CadPictureViewControl_DataContextChanged;
        }

        /// <summary>
        /// Data context has changed
        /// </summary>
        private void CadPictureViewControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            StepCadPictureView vm = ViewModel;
            // A null or differently typed data context leaves any view model untouched.
            if (vm == null) return;
            vm.HandleThumbnailExtraction = this.OnThumbnailExtraction;
        }

        /// <summary>
        /// Handle the extraction of the thumbnail
        /// </summary>
        private void OnThumbnailExtraction(VisualObjectBase visualObject, string filePath)
        {
            // If the visualizer is absent, the thumbnail request is silently skipped and no file
            // is written.
            if (this.visualizerControl == null) return;
            this.visualizerControl.RenderToFile(visualObject, filePath, System.Windows.Media.Colors.White);
        }
    }
}

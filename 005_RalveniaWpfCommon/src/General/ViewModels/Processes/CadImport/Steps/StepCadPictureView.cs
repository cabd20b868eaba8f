using System;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Visualization;
using Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers;

namespace Ralvenia.Wpf.Common.General.ViewModels.Processes.CadImport.Steps
{
    /// <summary>
    /// Shows the converted model with its origin offset, and renders the resource thumbnail through
    /// the view that shows it (HandleThumbnailExtraction).
    /// </summary>
    internal class StepCadPictureView : StepBase
    {
        private WavefrontVisualObject visualObject;

        /// <summary>The converted model; the offset is its drawing offset.</summary>
        public WavefrontVisualObject VisualObject
        {
            get => visualObject;
            private set => UpdateValue(value, ref visualObject);
        }

        /// <summary>Origin offset of the model, edited on this page.</summary>
        public GplTransform Position { get; private set; }

        /// <summary>Scene the page shows the model in.</summary>
        public IVisualizerContext VisualizerContext { get; private set; }

        /// <summary>Set by the view: renders a visual object to an image file.</summary>
        public Action<VisualObjectBase, string> HandleThumbnailExtraction { get; set; }

        public StepCadPictureView(ILanguageService languageService, ILogService logService, IWavefrontFileManager wavefrontFileManager)
            : base(languageService, logService, nameof(StepCadPictureView) + "Template")
        {
            VisualizerContext = new VisualizerContext(logService, languageService, wavefrontFileManager);
            Position = GplTransform.Identity;
            IsPreviousAvailable = true;
            IsNextAvailable = true;

            Title = Translate("CALVOBEX_ImportCadView_StepCadPictureView_Title");
            Instructions = Translate("CALVOBEX_ImportCadView_StepCadPictureView_Instructions");
        }

        /// <summary>Shows the given converted model file.</summary>
        public void ShowModel(string modelFile)
        {
            var scene = VisualizerContext.VisualizerProperties.Scene;
            if (VisualObject != null)
            {
                scene.RemoveVisualObject(VisualObject);
            }

            VisualObject = new WavefrontVisualObject(modelFile) { DrawingOffset = Position };
            scene.AddVisualObject(VisualObject);
        }

        /// <summary>Renders the model to filePath; false when no view is there to render it.</summary>
        public bool ExtractThumbnail(string filePath)
        {
            if (HandleThumbnailExtraction == null || VisualObject == null)
            {
                return false;
            }

            HandleThumbnailExtraction(VisualObject, filePath);
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                VisualizerContext.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}

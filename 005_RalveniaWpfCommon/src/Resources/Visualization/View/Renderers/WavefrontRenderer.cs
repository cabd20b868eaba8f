/*
 * Renders a Wavefront visual object whose Data holds the model file path, fetching the shared
 * model, surfaces and edges from the file manager. An outer element carries the Location transform
 * and an inner element holds the model with the DrawingOffset transform, so the offset applies in
 * the object's local frame before placement.
 */
using System.Windows.Media.Media3D;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers.Features;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers
{
    internal class WavefrontRenderer : VisualObjectRendererBase
    {
        private readonly IWavefrontFileManager wavefrontFileManager;

        public WavefrontRenderer(IWavefrontFileManager wavefrontFileManager, WavefrontVisualObject visualObject)
            : base(visualObject)
        {
            this.wavefrontFileManager = wavefrontFileManager;
        }

        /// <summary>
        /// Reports the single file this renderer draws from, which is the path held in Data.
        /// </summary>
        public override string[] GetWavefrontFileNames()
        {
            var visual = (WavefrontVisualObject)VisualObject;

            return new[] {visual.Data};
        }

        protected override void OnInitialize()
        {
            var visual = (WavefrontVisualObject)VisualObject;
            // Prepare rendering things
            GplTransform location = visual.Location;
            GplTransform drawingOffset = visual.DrawingOffset;

            ModelVisual3D result = new ModelVisual3D();

            result.Transform = VisualizerUtils.CreateTransformGroup(location);

            Model3DGroup model = wavefrontFileManager.GetModel(visual.Data);

            // The cached model is frozen and shared, so a clone gives this element its own copy.
            // Hit testing follows CanSelect.
            var modelElement = new ModelUIElement3D
            {
                Model = model.Clone(),
                Transform = VisualizerUtils.CreateTransformGroup(drawingOffset),
                IsHitTestVisible = visual.CanSelect
            };

            result.Children.Add(modelElement);

            // Surfaces and Edges are assigned only when the manager found a non-empty set;
            // otherwise they keep their previous values.
            if (wavefrontFileManager.GetSurfaces(visual.Data, out var surfaces))
            {
                Surfaces = surfaces;
            }

            if (wavefrontFileManager.GetEdges(visual.Data, out var edges))
            {
                Edges = edges;
            }

            IndexGeometryModelForSelection(result);

            Visual = result;
        }
    }
}

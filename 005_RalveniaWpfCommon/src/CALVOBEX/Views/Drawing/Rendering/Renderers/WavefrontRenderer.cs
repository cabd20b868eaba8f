/*
 * Renders a single Wavefront model. An outer visual placed by Location holds an inner visual that
 * carries a copy of the cached model, offset by DrawingOffset. When ScaleTranslationAxes is set,
 * the model's bounds size the translation axes and rotation rings, and these sizes are stored back
 * on the visual object.
 */
using System.Linq;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Rendering.Renderers
{
    internal class WavefrontRenderer : VisualObjectRendererBase
    {
        private readonly IWavefrontFileManager wavefrontFileManager;

        public WavefrontRenderer(IWavefrontFileManager wavefrontFileManager, WavefrontVisualObject visualObject)
            : base(visualObject)
        {
            this.wavefrontFileManager = wavefrontFileManager;
        }

        public override string[] GetWavefrontFileNames()
        {
            WavefrontVisualObject wavefrontVisualObject = (WavefrontVisualObject)base.VisualObject;
            // The object's Data is both the single file name reported here and the key passed to
            // the file manager.
            return new string[1] { wavefrontVisualObject.Data };
        }

        protected override void OnInitialize()
        {
            WavefrontVisualObject wavefrontVisualObject = (WavefrontVisualObject)base.VisualObject;
            GplTransform location = wavefrontVisualObject.Location;
            GplTransform drawingOffset = wavefrontVisualObject.DrawingOffset;
            ModelVisual3D modelVisual3D = new ModelVisual3D();
            modelVisual3D.Transform = VisualizerUtils.CreateTransformGroup(location);
            Model3DGroup model = wavefrontFileManager.GetModel(wavefrontVisualObject.Data);
            // Clone gives this visual its own copy of the shared, frozen cached group.
            ModelVisual3D offsetVisual = new ModelVisual3D
            {
                Content = model.Clone(),
                Transform = VisualizerUtils.CreateTransformGroup(drawingOffset)
            };
            modelVisual3D.Children.Add(offsetVisual);
            IndexGeometryModelForSelection(modelVisual3D);
            if (wavefrontVisualObject.ScaleTranslationAxes)
            {
                Rect3D rect3D = Visual3DHelper.FindBounds(modelVisual3D.Children);
                // Each axis length reaches the far edge of the bounds plus 100: a bounds X of -10
                // with SizeX 200 gives 290.
                wavefrontVisualObject.TranslationXAxesLength = rect3D.SizeX + rect3D.X + 100.0;
                wavefrontVisualObject.TranslationYAxesLength = rect3D.SizeY + rect3D.Y + 100.0;
                wavefrontVisualObject.TranslationZAxesLength = rect3D.SizeZ + rect3D.Z + 100.0;
                double[] sides = new double[3] { rect3D.SizeX, rect3D.SizeY, rect3D.SizeZ };
                // The inner ring diameter is twice the longest side: sides 200, 80 and 50 give 400
                // inner and 450 outer.
                double innerDiameter = 2.0 * sides.Max((double d) => d);
                wavefrontVisualObject.RotationAxisInnerDiameter = innerDiameter;
                wavefrontVisualObject.RotationAxisOuterDiameter = innerDiameter + 50.0;
            }
            base.Visual = modelVisual3D;
        }
    }
}

using System;
using System.Windows.Data;
using System.Windows.Media;
using HelixToolkit.Wpf;
using Ralvenia.Common.Communication.Drawing.References;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers
{
    /// <summary>
    /// Draws a robot location as a sphere of its radius, coloured by whether the robot can reach
    /// it: green in range, red out of range, yellow when ambiguous.
    /// </summary>
    internal class RobotLocationRenderer : VisualObjectRendererBase
    {
        private SphereVisual3D sphereElement;

        public RobotLocationRenderer(RobotLocationVisualObject visualObject)
            : base(visualObject)
        {
        }

        protected override void OnInitialize()
        {
            var visual = (RobotLocationVisualObject) VisualObject;

            sphereElement = new SphereVisual3D();
            VisualizerUtils.SetBinding(sphereElement, SphereVisual3D.RadiusProperty, visual, nameof(visual.Radius), BindingMode.OneWay);
            sphereElement.Center = new System.Windows.Media.Media3D.Point3D(0, 0, 0);
            sphereElement.Fill = new SolidColorBrush(GetColor(visual.InRange));
            IndexGeometryModelForSelection(sphereElement);

            Visual = sphereElement;
        }

        protected override void OnVisualObjectPropertyChanged(string propertyName)
        {
            base.OnVisualObjectPropertyChanged(propertyName);

            if (propertyName == nameof(RobotLocationVisualObject.InRange))
            {
                // Property changes are not applied inline here. The colour update is queued with
                // BeginInvoke, so it runs later on the renderer's dispatcher.
                this.BeginInvoke(new Action(UpdateColor));
            }
        }

        private void UpdateColor()
        {
            // The queued update can run before OnInitialize has built the sphere, or after
            // VisualObject is no longer a robot location. Both cases are skipped.
            if (sphereElement == null || !(VisualObject is RobotLocationVisualObject visual)) return;

            sphereElement.Fill = new SolidColorBrush(GetColor(visual.InRange));
            // The fill brush has just been replaced, so this repeats the indexing step from
            // OnInitialize. Keep the two paths the same.
            IndexGeometryModelForSelection(sphereElement);

            // A selected sphere has its selection visuals rebuilt so they show the new colour.
            if (visual.IsObjectSelected())
            {
                this.UpdateSelectionVisuals();
            }
        }

        private static Color GetColor(InRangeStatus status)
        {
            switch (status)
            {
                case InRangeStatus.NotInRange:
                    return Colors.Red;
                case InRangeStatus.Ambiguous:
                    return Colors.Yellow;
                // Every status other than NotInRange and Ambiguous shows green.
                default:
                    return Colors.Green;
            }
        }
    }
}

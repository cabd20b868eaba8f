/*
 * Renders a sphere visual object with its radius bound to the object, plus a drag handle on top
 * for resizing. The handle's Value is bound to ManipulatorRadius, whose setter clamps the value
 * and writes it back to the object's Radius. Changes to the object's Radius or CanResizeRadius are
 * handled later on the dispatcher and re-sync the handle's value, visibility and position.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Rendering.Renderers
{
    internal class SphereRenderer : VisualObjectRendererBase
    {
        private TranslateManipulator radiusManipulator;

        /// <summary>
        /// Last accepted handle value; it is at least 1 whenever it was set through
        /// ManipulatorRadius.
        /// </summary>
        private double manipulatorRadius;

        public double ManipulatorRadius
        {
            get
            {
                return manipulatorRadius;
            }
            set
            {
                // Negative values are mirrored and small ones raised: -30 gives 30, and 0.4 gives
                // 1.
                double radius = Math.Max(Math.Abs(value), 1.0);
                // The rest runs only when UpdateValue reports a change. Writing Radius can lead
                // back here through the deferred "Radius" handler, which passes the same value
                // again.
                if (UpdateValue(radius, ref manipulatorRadius, "ManipulatorRadius"))
                {
                    SphereVisualObject sphereVisualObject = (SphereVisualObject)base.VisualObject;
                    sphereVisualObject.Radius = radius;
                    radiusManipulator.Value = radius;
                    UpdateManipulatorPositions(sphereVisualObject);
                }
            }
        }

        public SphereRenderer(SphereVisualObject visualObject)
            : base(visualObject)
        {
        }

        protected override void OnInitialize()
        {
            SphereVisualObject visualObject = (SphereVisualObject)base.VisualObject;
            SphereVisual3D sphereVisual3D = new SphereVisual3D();
            VisualizerUtils.SetBinding(sphereVisual3D, SphereVisual3D.RadiusProperty, visualObject, "Radius");
            sphereVisual3D.Center = new Point3D(0.0, 0.0, 0.0);
            sphereVisual3D.Fill = new SolidColorBrush(VisualizerUtils.ToColor(visualObject.Color));
            IndexGeometryModelForSelection(sphereVisual3D);
            // The handle must exist before the two update calls below, because
            // UpdateManipulatorPositions reads it without a null check.
            InitializeMarkers(sphereVisual3D, visualObject);
            UpdateManipulatorPositions(visualObject);
            UpdateAvailableManipulators();
            base.Visual = sphereVisual3D;
        }

        protected override void OnVisualObjectPropertyChanged(string propertyName)
        {
            base.OnVisualObjectPropertyChanged(propertyName);
            if (propertyName == "CanResizeRadius")
            {
                // BeginInvoke defers the update instead of running it inside the property-change
                // notification.
                BeginInvoke(delegate
                {
                    UpdateAvailableManipulators();
                });
            }
            else if (propertyName == "Radius")
            {
                BeginInvoke(delegate
                {
                    UpdateManipulatorProperties();
                });
            }
        }

        /// <summary>
        /// Seeds the stored radius from the object directly, bypassing the clamp in
        /// ManipulatorRadius. The handle points along +Z and is added as a child of the sphere.
        /// </summary>
        private void InitializeMarkers(SphereVisual3D sphereElement, SphereVisualObject sphereVisualObject)
        {
            manipulatorRadius = sphereVisualObject.Radius;
            radiusManipulator = new TranslateManipulator();
            radiusManipulator.Direction = new Vector3D(0.0, 0.0, 1.0);
            radiusManipulator.Color = VisualObjectRendererBase.DefaultSizeAdjustmentColor;
            radiusManipulator.Diameter = 20.0;
            radiusManipulator.Length = 120.0;
            VisualizerUtils.SetBinding(radiusManipulator, Manipulator.ValueProperty, this, "ManipulatorRadius");
            sphereElement.Children.Add(radiusManipulator);
        }

        private void UpdateManipulatorPositions(SphereVisualObject sphereVisualObject)
        {
            // A hidden handle keeps its old position; UpdateAvailableManipulators repositions it
            // when it is shown again.
            if (radiusManipulator.Visibility == System.Windows.Visibility.Visible)
            {
                // Radius 25 puts the handle at (0, 0, 25), on top of the sphere.
                radiusManipulator.Position = new Point3D(0.0, 0.0, sphereVisualObject.Radius);
            }
        }

        private void UpdateAvailableManipulators()
        {
            SphereVisualObject sphereVisualObject = (SphereVisualObject)base.VisualObject;
            if (radiusManipulator != null)
            {
                radiusManipulator.Visibility = VisualizerUtils.GetVisibility(sphereVisualObject.CanResizeRadius);
            }
            UpdateManipulatorPositions(sphereVisualObject);
        }

        private void UpdateManipulatorProperties()
        {
            SphereVisualObject sphereVisualObject;
            if ((sphereVisualObject = base.VisualObject as SphereVisualObject) != null)
            {
                // Routing through the setter clamps the model too: a Radius of 0.3 becomes 1 here
                // and is written back to the object.
                ManipulatorRadius = sphereVisualObject.Radius;
            }
        }
    }
}

/*
 * Renders a sphere visual object centred at the origin, with one drag handle for its radius. The
 * sphere's radius is bound two-way to the object, and the handle's value is bound two-way to
 * ManipulatorRadius, whose setter clamps, writes back and repositions the handle. Object changes
 * to CanResizeRadius, Radius or Color are handed to BeginInvoke to update handle visibility, the
 * handle's value or the fill.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.General.ViewModels.Drawing;
using HelixToolkit.Wpf;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers
{
    internal class SphereRenderer : VisualObjectRendererBase
    {
        /// <summary>
        /// This field keeps the sphere element reachable by UpdateColor after OnInitialize. It is
        /// null until then, which UpdateColor checks.
        /// </summary>
        private SphereVisual3D sphereElement;
        private TranslateManipulator radiusManipulator;
        private double manipulatorRadius;

        public double ManipulatorRadius
        {
            get { return this.manipulatorRadius; }
            set
            {
                // The value is clamped to at least 1 after taking its absolute value: 0 becomes
                // 1.0, and -12 becomes 12.
                double actual = Math.Max(Math.Abs(value), 1.0);

                if (this.UpdateValue(actual, ref this.manipulatorRadius, nameof(this.ManipulatorRadius)))
                {
                    var sphereVisualObject = (SphereVisualObject) this.VisualObject;

                    // Writing the object's Radius also resizes the sphere through the two-way
                    // binding set in OnInitialize.
                    sphereVisualObject.Radius = actual;

                    this.radiusManipulator.Value = actual;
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
            var visual = (SphereVisualObject) VisualObject;

            sphereElement = new SphereVisual3D();

            VisualizerUtils.SetBinding(sphereElement, SphereVisual3D.RadiusProperty, visual, nameof(visual.Radius), BindingMode.TwoWay);

            sphereElement.Center = new System.Windows.Media.Media3D.Point3D(0, 0, 0);
            sphereElement.Fill = new SolidColorBrush(VisualizerUtils.ToColor(visual.Color));
            IndexGeometryModelForSelection(sphereElement);

            InitializeMarkers(sphereElement, visual);

            UpdateManipulatorPositions(visual);
            UpdateAvailableManipulators();

            Visual = sphereElement;
        }

        protected override void OnVisualObjectPropertyChanged(string propertyName)
        {
            base.OnVisualObjectPropertyChanged(propertyName);

            if (propertyName == nameof(SphereVisualObject.CanResizeRadius))
            {
                this.BeginInvoke(new Action(UpdateAvailableManipulators));
            }

            if (propertyName == nameof(SphereVisualObject.Radius))
            {
                this.BeginInvoke(new Action(UpdateManipulatorProperties));
            }

            if (propertyName == nameof(SphereVisualObject.Color))
            {
                this.BeginInvoke(new Action(UpdateColor));
            }
        }

        private void InitializeMarkers(SphereVisual3D sphereElement, SphereVisualObject sphereVisualObject)
        {
            manipulatorRadius = sphereVisualObject.Radius;

            radiusManipulator = new TranslateManipulator();

            // The handle points along +Z, outward from the point (0, 0, Radius) where it is
            // placed.
            radiusManipulator.Direction = new System.Windows.Media.Media3D.Vector3D(0, 0, 1);
            radiusManipulator.Color = DefaultSizeAdjustmentColor;
            radiusManipulator.Diameter = 20;
            radiusManipulator.Length = 120;
            VisualizerUtils.SetBinding(radiusManipulator, TranslateManipulator.ValueProperty, this, nameof(ManipulatorRadius), BindingMode.TwoWay);

            sphereElement.Children.Add(radiusManipulator);
        }

        private void UpdateManipulatorPositions(SphereVisualObject sphereVisualObject)
        {
            if (this.radiusManipulator.Visibility == Visibility.Visible)
            {
                // With Radius 40, the handle sits at (0, 0, 40), on the sphere's surface along +Z.
                this.radiusManipulator.Position = new System.Windows.Media.Media3D.Point3D(0, 0, sphereVisualObject.Radius);
            }
        }

        private void UpdateAvailableManipulators()
        {
            var sphereVisualObject = (SphereVisualObject) this.VisualObject;

            if (this.radiusManipulator != null)
            {
                this.radiusManipulator.Visibility = VisualizerUtils.GetVisibility(sphereVisualObject.CanResizeRadius);
            }

            UpdateManipulatorPositions(sphereVisualObject);
        }

        private void UpdateManipulatorProperties()
        {
            if (!(this.VisualObject is SphereVisualObject sphereVisualObject)) return;

            this.ManipulatorRadius = sphereVisualObject.Radius;
        }

        /// <summary>
        /// Rebuilds the fill from the object's current color and reindexes the element for
        /// selection after the fill changes. Selection visuals are redrawn only when the object is
        /// selected.
        /// </summary>
        private void UpdateColor()
        {
            SphereVisual3D sphereElement = this.sphereElement;
            SphereVisualObject sphereVisualObject = this.VisualObject as SphereVisualObject;

            if (sphereElement == null || sphereVisualObject == null) return;

            sphereElement.Fill = new SolidColorBrush(VisualizerUtils.ToColor(sphereVisualObject.Color));

            IndexGeometryModelForSelection(sphereElement);

            if (sphereVisualObject.IsObjectSelected())
            {
                this.UpdateSelectionVisuals();
            }
        }
    }
}

/*
 * Renders a cylinder visual object with two drag handles, one for radius and one for length. The
 * cylinder's length and diameter are bound two-way to the object. Each handle's value is bound
 * two-way to ManipulatorRadius or ManipulatorLength, whose setters clamp the value, write it to
 * the object and move the handles. Changes raised by the object go back through BeginInvoke to
 * refresh handle visibility or push the object's sizes into those properties.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Visualization.View.Resources;
using HelixToolkit.Wpf;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers
{
    internal class CylinderRenderer : VisualObjectRendererBase
    {
        /// <summary>
        /// Both handles are children of the cylinder element; they are created in InitializeMarkers
        /// and are null before it runs.
        /// </summary>
        private TranslateManipulator radiusManipulator;
        private TranslateManipulator lengthManipulator;
        /// <summary>
        /// These are the backing values of the handle properties. They are seeded straight from the
        /// object, so the first setter call compares against the object's real size.
        /// </summary>
        private double manipulatorRadius;
        private double manipulatorLength;

        public double ManipulatorRadius
        {
            get => this.manipulatorRadius;
            set
            {
                // Values are folded to at least 1: -0.4 becomes 0.4 through Abs and then 1.0
                // through Max, while -30 becomes 30.
                double actual = Math.Max(Math.Abs(value), 1.0);

                // The handles are repositioned here because the radius handle's position also
                // depends on the length, and the length handle's on the length.
                if (this.UpdateValue(actual, ref this.manipulatorRadius, nameof(ManipulatorRadius)))
                {
                    var cylinderVisualObject = (CylinderVisualObject) this.VisualObject;

                    cylinderVisualObject.Radius = actual;

                    this.radiusManipulator.Value = actual;
                    UpdateManipulatorPositions(cylinderVisualObject);
                }
            }
        }

        public double ManipulatorLength
        {
            get => this.manipulatorLength;
            set
            {
                double actual = Math.Max(Math.Abs(value), 1.0);

                if (this.UpdateValue(actual, ref this.manipulatorLength, nameof(this.ManipulatorLength)))
                {
                    var cylinderVisualObject = (CylinderVisualObject) this.VisualObject;

                    cylinderVisualObject.Length = actual;

                    this.lengthManipulator.Value = actual;
                    UpdateManipulatorPositions(cylinderVisualObject);
                }
            }
        }

        public CylinderRenderer(CylinderVisualObject visualObject)
            : base(visualObject)
        {
        }

        /// <summary>
        /// Order matters: InitializeMarkers creates the handles that UpdateManipulatorPositions
        /// dereferences, and visibility is applied before Visual is assigned.
        /// </summary>
        protected override void OnInitialize()
        {
            var visual = (CylinderVisualObject) VisualObject;
            var result = new CylinderVisual3D();

            VisualizerUtils.SetBinding(result, CylinderVisual3D.LengthProperty, visual, nameof(visual.Length), BindingMode.TwoWay);
            VisualizerUtils.SetBinding(result, TubeVisual3D.DiameterProperty, visual, nameof(visual.Diameter), BindingMode.TwoWay);

            result.Fill = new SolidColorBrush(VisualizerUtils.ToColor(visual.Color));
            IndexGeometryModelForSelection(result);

            InitializeMarkers(result, visual);

            UpdateManipulatorPositions(visual);
            UpdateAvailableManipulators();

            Visual = result;
        }

        /// <summary>
        /// Both reactions are handed to BeginInvoke instead of running inline while the object is
        /// still raising its notification.
        /// </summary>
        protected override void OnVisualObjectPropertyChanged(string propertyName)
        {
            base.OnVisualObjectPropertyChanged(propertyName);

            if (propertyName == nameof(CylinderVisualObject.CanResizeRadius) ||
                propertyName == nameof(CylinderVisualObject.CanResizeLength))
            {
                this.BeginInvoke(new Action(UpdateAvailableManipulators));
            }

            if (propertyName == nameof(CylinderVisualObject.Radius) ||
                propertyName == nameof(CylinderVisualObject.Length))
            {
                this.BeginInvoke(new Action(UpdateManipulatorProperties));
            }
        }

        /// <summary>
        /// The fields are assigned directly instead of through the properties, so no write-back to
        /// the object happens during setup. The radius handle points along +Y and the length handle
        /// along +Z; both are 20 wide and 120 long.
        /// </summary>
        private void InitializeMarkers(CylinderVisual3D cylinderElement, CylinderVisualObject cylinderVisualObject)
        {
            this.manipulatorRadius = cylinderVisualObject.Radius;
            this.manipulatorLength = cylinderVisualObject.Length;

            this.radiusManipulator = new TranslateManipulator();

            this.radiusManipulator.Direction = new System.Windows.Media.Media3D.Vector3D(0, 1, 0);
            this.radiusManipulator.Color = DefaultSizeAdjustmentColor;
            this.radiusManipulator.Diameter = 20;
            this.radiusManipulator.Length = 120;
            VisualizerUtils.SetBinding(radiusManipulator, TranslateManipulator.ValueProperty, this, nameof(this.ManipulatorRadius), BindingMode.TwoWay);

            this.lengthManipulator = new TranslateManipulator();

            this.lengthManipulator.Direction = new System.Windows.Media.Media3D.Vector3D(0, 0, 1);
            this.lengthManipulator.Color = DefaultSizeAdjustmentColor;
            this.lengthManipulator.Diameter = 20;
            this.lengthManipulator.Length = 120;
            VisualizerUtils.SetBinding(lengthManipulator, TranslateManipulator.ValueProperty, this, nameof(this.ManipulatorLength), BindingMode.TwoWay);

            cylinderElement.Children.Add(this.radiusManipulator);
            cylinderElement.Children.Add(this.lengthManipulator);
        }

        /// <summary>
        /// The radius handle sits on the wall halfway along the cylinder and the length handle sits
        /// at its far end: with Radius 50 and Length 200, they go to (0, 50, 100) and (0, 0, 200).
        /// Hidden handles are skipped, which is why UpdateAvailableManipulators repositions after
        /// changing visibility.
        /// </summary>
        private void UpdateManipulatorPositions(CylinderVisualObject cylinderVisualObject)
        {
            if (this.radiusManipulator.Visibility == Visibility.Visible)
            {
                this.radiusManipulator.Position = new System.Windows.Media.Media3D.Point3D(0, cylinderVisualObject.Radius, cylinderVisualObject.Length / 2);
            }

            if (this.lengthManipulator.Visibility == Visibility.Visible)
            {
                this.lengthManipulator.Position = new System.Windows.Media.Media3D.Point3D(0, 0, cylinderVisualObject.Length);
            }
        }

        private void UpdateAvailableManipulators()
        {
            var cylinderVisualObject = (CylinderVisualObject) this.VisualObject;

            // The null checks cover calls that arrive before InitializeMarkers has created the
            // handles.
            if (this.radiusManipulator != null)
            {
                this.radiusManipulator.Visibility = VisualizerUtils.GetVisibility(cylinderVisualObject.CanResizeRadius);
            }

            if (this.lengthManipulator != null)
            {
                this.lengthManipulator.Visibility = VisualizerUtils.GetVisibility(cylinderVisualObject.CanResizeLength);
            }

            UpdateManipulatorPositions(cylinderVisualObject);
        }

        /// <summary>
        /// Assigning through the properties applies the same clamp, so an object radius of 0 comes
        /// back as 1 and is written to the object again.
        /// </summary>
        private void UpdateManipulatorProperties()
        {
            if (!(this.VisualObject is CylinderVisualObject cylinderVisualObject)) return;

            this.ManipulatorRadius = cylinderVisualObject.Radius;
            this.ManipulatorLength = cylinderVisualObject.Length;
        }
    }
}

/*
 * Draws a CylinderVisualObject as a HelixToolkit CylinderVisual3D with two drag handles: one for
 * the radius along Y and one for the length along Z. Each handle's Value is bound to
 * ManipulatorRadius or ManipulatorLength. Their setters clamp to at least 1, write Radius or
 * Length into the visual object and move the handles. Changes made elsewhere to Radius or Length
 * are deferred with BeginInvoke and sent back through the same setters.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Rendering.Renderers
{
    using Resources;

    internal class CylinderRenderer : VisualObjectRendererBase
    {
        private TranslateManipulator radiusManipulator;
        private TranslateManipulator lengthManipulator;

        private double manipulatorRadius;
        private double manipulatorLength;
        public double ManipulatorRadius
        {
            get
            {
                return manipulatorRadius;
            }
            set
            {
                // Negative values are mirrored and small ones raised: -4 becomes 4, 0.2 becomes 1.
                var newValue = Math.Max(Math.Abs(value), 1.0);
                if (UpdateValue(newValue, ref manipulatorRadius))
                {
                    var cylinderVisualObject = (CylinderVisualObject)VisualObject;
                    cylinderVisualObject.Radius = newValue;

                    // Sets the handle to the clamped value, so it never shows a radius below 1.
                    radiusManipulator.Value = newValue;
                    UpdateManipulatorPositions(cylinderVisualObject);
                }
            }
        }

        public double ManipulatorLength
        {
            get
            {
                return manipulatorLength;
            }
            set
            {
                var newValue = Math.Max(Math.Abs(value), 1.0);
                if (UpdateValue(newValue, ref manipulatorLength))
                {
                    var cylinderVisualObject = (CylinderVisualObject)VisualObject;
                    cylinderVisualObject.Length = newValue;

                    lengthManipulator.Value = newValue;
                    UpdateManipulatorPositions(cylinderVisualObject);
                }
            }
        }

        public CylinderRenderer(CylinderVisualObject visualObject)
            : base(visualObject)
        {
        }

        protected override void OnInitialize()
        {
            var cylinderVisualObject = (CylinderVisualObject)VisualObject;

            // Initialize the cylinder element
            var cylinderElement = new CylinderVisual3D();
            VisualizerUtils.SetBinding(cylinderElement, CylinderVisual3D.LengthProperty, cylinderVisualObject, "Length");
            // The geometry follows Diameter while ManipulatorRadius writes Radius, so the drawn
            // width depends on how the visual object relates the two.
            VisualizerUtils.SetBinding(cylinderElement, TubeVisual3D.DiameterProperty, cylinderVisualObject, "Diameter");
            cylinderElement.Fill = new SolidColorBrush(cylinderVisualObject.Color.ToColor());

            IndexGeometryModelForSelection(cylinderElement);
            // Must run before UpdateManipulatorPositions, which dereferences both handle fields
            // without a null check.
            InitializeMarkers(cylinderElement, cylinderVisualObject);
            UpdateManipulatorPositions(cylinderVisualObject);
            // Applies the CanResizeRadius and CanResizeLength flags, then repositions the visible
            // handles.
            UpdateAvailableManipulators();

            Visual = cylinderElement;
        }

        protected override void OnVisualObjectPropertyChanged(string propertyName)
        {
            base.OnVisualObjectPropertyChanged(propertyName);

            if ((propertyName == "CanResizeRadius") || (propertyName == "CanResizeLength"))
            {
                BeginInvoke(() => UpdateAvailableManipulators());
            }
            if ((propertyName == "Radius") || (propertyName == "Length"))
            {
                // Only Radius and Length changes re-sync the handles; a Diameter change does not
                // trigger this.
                BeginInvoke(() => UpdateManipulatorProperties());
            }
        }

        private void InitializeMarkers(CylinderVisual3D cylinderElement, CylinderVisualObject cylinderVisualObject)
        {
            // The fields are set directly, because the setters would touch handles that are not
            // created yet and write back to the visual object.
            manipulatorRadius = cylinderVisualObject.Radius;
            manipulatorLength = cylinderVisualObject.Length;

            radiusManipulator = new TranslateManipulator();
            radiusManipulator.Direction = new Vector3D(0, 1, 0); // Y direction (radius)
            radiusManipulator.Color = DefaultSizeAdjustmentColor;
            radiusManipulator.Diameter = 20.0;
            radiusManipulator.Length = 120;
            // The property is named by a string, so renaming ManipulatorRadius or
            // ManipulatorLength means changing these arguments too.
            VisualizerUtils.SetBinding(radiusManipulator, Manipulator.ValueProperty, this, "ManipulatorRadius");

            lengthManipulator = new TranslateManipulator();
            lengthManipulator.Direction = new Vector3D(0, 0, 1); // Z direction
            lengthManipulator.Color = DefaultSizeAdjustmentColor;
            lengthManipulator.Diameter = 20.0;
            lengthManipulator.Length = 120;
            VisualizerUtils.SetBinding(lengthManipulator, Manipulator.ValueProperty, this, "ManipulatorLength");

            cylinderElement.Children.Add(radiusManipulator);
            cylinderElement.Children.Add(lengthManipulator);
        }

        private void UpdateManipulatorPositions(CylinderVisualObject cylinderVisualObject)
        {
            // Hidden handles keep a stale position until they are shown and this runs again.
            // Radius = 10 and Length = 50 put the radius handle at (0, 10, 25), halfway along the
            // side of the cylinder.
            if (radiusManipulator.Visibility == Visibility.Visible)
            {
                // Position the manipulator at the side of the cylinder
                radiusManipulator.Position = new Point3D(0, cylinderVisualObject.Radius, cylinderVisualObject.Length / 2.0);
            }
            // The length handle sits at z = Length, for example 50, the far end of the cylinder.
            if (lengthManipulator.Visibility == Visibility.Visible)
            {
                // Position the manipulator at the end of the cylinder's length
                lengthManipulator.Position = new Point3D(0, 0, cylinderVisualObject.Length);
            }
        }

        private void UpdateAvailableManipulators()
        {
            var cylinderVisualObject = (CylinderVisualObject)VisualObject;
            if (radiusManipulator != null)
            {
                // The handle fields are null only until InitializeMarkers has run.
                radiusManipulator.Visibility = VisualizerUtils.GetVisibility(cylinderVisualObject.CanResizeRadius);
            }
            if (lengthManipulator != null)
            {
                lengthManipulator.Visibility = VisualizerUtils.GetVisibility(cylinderVisualObject.CanResizeLength);
            }

            UpdateManipulatorPositions(cylinderVisualObject);
        }

        private void UpdateManipulatorProperties()
        {
            // This runs later through BeginInvoke. The as-cast returns without changes if
            // VisualObject is not a cylinder.
            var cylinderVisualObject = VisualObject as CylinderVisualObject;
            if (cylinderVisualObject == null)
            {
                return;
            }

            // Example: with the stored length at 30, setting Length to 0 elsewhere makes the
            // setter store 1 and write Length = 1 back.
            ManipulatorRadius = cylinderVisualObject.Radius;
            ManipulatorLength = cylinderVisualObject.Length;
        }
    }
}

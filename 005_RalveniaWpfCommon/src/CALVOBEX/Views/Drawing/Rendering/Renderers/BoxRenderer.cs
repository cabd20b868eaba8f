/*
 * Draws a BoxVisualObject as a HelixToolkit BoxVisual3D and attaches three drag handles that
 * resize it along X, Y and Z. The DX, DY and DZ values of the box are bound to the box geometry.
 * The Value of each handle is bound to ManipulatorLength, ManipulatorWidth or ManipulatorHeight;
 * their setters clamp the size to at least 1, write it into the visual object and move the
 * handles. Size changes made on the visual object are deferred with BeginInvoke and sent back
 * through the same setters. The box rests on the z = 0 plane, with X and Y centered on the origin.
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
    internal class BoxRenderer : VisualObjectRendererBase
    {
        private TranslateManipulator xSizeManipulator;
        private TranslateManipulator ySizeManipulator;
        private TranslateManipulator zSizeManipulator;

        private double manipulatorLength;
        private double manipulatorWidth;
        private double manipulatorHeight;
        public double ManipulatorLength
        {
            get
            {
                return manipulatorLength;
            }
            set
            {
                // Negative drags are mirrored and small ones are raised: -5 becomes 5, and 0.3
                // becomes 1.
                var newValue = Math.Max(Math.Abs(value), 1.0);
                // The body runs only when UpdateValue returns true, so a repeated value neither
                // writes DX nor moves the handles.
                if (UpdateValue(newValue, ref manipulatorLength))
                {
                    var boxVisualObject = (BoxVisualObject)VisualObject;
                    boxVisualObject.DX = newValue;

                    // Pushes the clamped value back to the handle, so a drag to 0.3 leaves the
                    // handle reading 1.
                    xSizeManipulator.Value = newValue;
                    UpdateManipulatorPositions(boxVisualObject);
                }
            }
        }

        public double ManipulatorWidth
        {
            get
            {
                return manipulatorWidth;
            }
            set
            {
                // Unlike ManipulatorLength, this has no Math.Abs, so a negative value is raised to
                // 1 instead of being mirrored: -5 becomes 1.
                var newValue = Math.Max(value, 1.0);
                if (UpdateValue(newValue, ref manipulatorWidth))
                {
                    var boxVisualObject = (BoxVisualObject)VisualObject;
                    boxVisualObject.DY = newValue;

                    ySizeManipulator.Value = newValue;
                    UpdateManipulatorPositions(boxVisualObject);
                }
            }
        }

        public double ManipulatorHeight
        {
            get
            {
                return manipulatorHeight;
            }
            set
            {
                var newValue = Math.Max(value, 1.0);
                if (UpdateValue(newValue, ref manipulatorHeight))
                {
                    var boxVisualObject = (BoxVisualObject)VisualObject;
                    boxVisualObject.DZ = newValue;

                    zSizeManipulator.Value = newValue;
                    UpdateManipulatorPositions(boxVisualObject);
                }
            }
        }

        public BoxRenderer(BoxVisualObject visualObject)
            : base(visualObject)
        {
        }

        protected override void OnInitialize()
        {
            var boxVisualObject = (BoxVisualObject)VisualObject;

            // Initialize the box element
            var boxElement = new BoxVisual3D();
            // BoxVisual3D takes Length along X, Width along Y and Height along Z, so DX, DY and DZ
            // map to them in that order.
            VisualizerUtils.SetBinding(boxElement, BoxVisual3D.LengthProperty, boxVisualObject, "DX");
            VisualizerUtils.SetBinding(boxElement, BoxVisual3D.WidthProperty, boxVisualObject, "DY");
            VisualizerUtils.SetBinding(boxElement, BoxVisual3D.HeightProperty, boxVisualObject, "DZ");
            // Center is not bound, so it is set here and reset in UpdateManipulatorPositions. Half
            // the height makes the box span z = 0 to DZ: DZ = 40 gives a center at 20 and a top at
            // 40.
            boxElement.Center = new Point3D(0, 0, boxVisualObject.DZ / 2);
            boxElement.Fill = new SolidColorBrush(boxVisualObject.Color.ToColor());

            IndexGeometryModelForSelection(boxElement);
            // Must run before UpdateManipulatorPositions, which reads all three handle fields
            // without a null check.
            InitializeMarkers(boxElement, boxVisualObject);
            UpdateManipulatorPositions(boxVisualObject);
            // Applies the CanResize flags to handle visibility, then repositions, because
            // positioning only touches visible handles.
            UpdateAvailableManipulators();

            Visual = boxElement;
        }

        protected override void OnVisualObjectPropertyChanged(string propertyName)
        {
            base.OnVisualObjectPropertyChanged(propertyName);

            if ((propertyName == "CanResizeX") || (propertyName == "CanResizeY") || (propertyName == "CanResizeZ"))
            {
                BeginInvoke(() => UpdateAvailableManipulators());
            }
            if ((propertyName == "DX") || (propertyName == "DY") || (propertyName == "DZ"))
            {
                // Re-reads the sizes through the clamping setters. Example: with the stored length
                // at 10, setting DX to 0.5 elsewhere makes the setter clamp to 1 and write DX = 1
                // back.
                BeginInvoke(() => UpdateManipulatorProperties());
            }
        }

        private void InitializeMarkers(BoxVisual3D boxElement, BoxVisualObject boxVisualObject)
        {
            // The backing fields are set directly, because the setters would dereference handles
            // that do not exist yet and write back to the visual object.
            manipulatorLength = boxVisualObject.DX;
            manipulatorWidth = boxVisualObject.DY;
            manipulatorHeight = boxVisualObject.DZ;

            xSizeManipulator = new TranslateManipulator();
            xSizeManipulator.Direction = new Vector3D(1, 0, 0); // X direction
            xSizeManipulator.Color = DefaultSizeAdjustmentColor;
            xSizeManipulator.Diameter = 20.0;
            xSizeManipulator.Length = 120;
            // The property is named by a string, so renaming ManipulatorLength, ManipulatorWidth
            // or ManipulatorHeight means changing these arguments too.
            VisualizerUtils.SetBinding(xSizeManipulator, Manipulator.ValueProperty, this, "ManipulatorLength");

            ySizeManipulator = new TranslateManipulator();
            ySizeManipulator.Direction = new Vector3D(0, 1, 0); // Y direction
            ySizeManipulator.Color = DefaultSizeAdjustmentColor;
            ySizeManipulator.Diameter = 20.0;
            ySizeManipulator.Length = 120;
            VisualizerUtils.SetBinding(ySizeManipulator, Manipulator.ValueProperty, this, "ManipulatorWidth");

            zSizeManipulator = new TranslateManipulator();
            zSizeManipulator.Direction = new Vector3D(0, 0, 1); // Z direction
            zSizeManipulator.Color = DefaultSizeAdjustmentColor;
            zSizeManipulator.Diameter = 20.0;
            zSizeManipulator.Length = 120;
            VisualizerUtils.SetBinding(zSizeManipulator, Manipulator.ValueProperty, this, "ManipulatorHeight");

            boxElement.Children.Add(xSizeManipulator);
            boxElement.Children.Add(ySizeManipulator);
            boxElement.Children.Add(zSizeManipulator);
        }

        private void UpdateManipulatorPositions(BoxVisualObject boxVisualObject)
        {
            // A hidden handle keeps its old position until UpdateAvailableManipulators shows it
            // and calls this method again.
            if (xSizeManipulator.Visibility == Visibility.Visible)
            {
                // Position the manipulator at the end of the X axis
                double xOffset = Math.Max(1.0, boxVisualObject.DX / 2.0);
                // The box is centered on x = 0, so half of DX is the +X face: DX = 30 puts the
                // handle at 15. The floor of 1 keeps it off the origin, so DX = 1 gives 1, not
                // 0.5.
                xSizeManipulator.Position = new Point3D(xOffset, 0, 0);
            }
            if (ySizeManipulator.Visibility == Visibility.Visible)
            {
                // Position the manipulator at the end of the Y axis
                double yOffset = Math.Max(1.0, boxVisualObject.DY / 2.0);
                ySizeManipulator.Position = new Point3D(0, yOffset, 0);
            }
            if (zSizeManipulator.Visibility == Visibility.Visible)
            {
                // Position the manipulator at the top of the Z axis
                double zOffset = Math.Max(1.0, boxVisualObject.DZ);
                // Uses the full DZ, because the base is at z = 0 and the top face is therefore at
                // DZ.
                zSizeManipulator.Position = new Point3D(0, 0, zOffset);
            }

            // Update the center of the box to keep it centered relative to the manipulators
            var boxVisual = Visual as BoxVisual3D;
            if (boxVisual != null)
            {
                boxVisual.Center = new Point3D(0, 0, boxVisualObject.DZ / 2);
            }
        }

        private void UpdateAvailableManipulators()
        {
            var boxVisualObject = (BoxVisualObject)VisualObject;
            if (xSizeManipulator != null)
            {
                // The handle fields are null only until InitializeMarkers has run.
                xSizeManipulator.Visibility = VisualizerUtils.GetVisibility(boxVisualObject.CanResizeX);
            }
            if (ySizeManipulator != null)
            {
                ySizeManipulator.Visibility = VisualizerUtils.GetVisibility(boxVisualObject.CanResizeY);
            }
            if (zSizeManipulator != null)
            {
                zSizeManipulator.Visibility = VisualizerUtils.GetVisibility(boxVisualObject.CanResizeZ);
            }

            UpdateManipulatorPositions(boxVisualObject);
        }

        private void UpdateManipulatorProperties()
        {
            // This runs later through BeginInvoke. The as-cast returns without changes if
            // VisualObject is not a box.
            var boxVisualObject = VisualObject as BoxVisualObject;
            if (boxVisualObject == null)
            {
                return;
            }

            // Each assignment goes through its clamping setter, which writes back to the visual
            // object only when UpdateValue returns true.
            ManipulatorLength = boxVisualObject.DX;
            ManipulatorWidth = boxVisualObject.DY;
            ManipulatorHeight = boxVisualObject.DZ;
        }
    }
}

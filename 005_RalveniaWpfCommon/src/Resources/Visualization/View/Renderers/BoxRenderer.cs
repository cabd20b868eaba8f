/*
 * Renders a box visual object as a Helix BoxVisual3D whose bottom face sits on z = 0, and attaches
 * three translate handles that resize it along X, Y and Z. The box dimensions are bound two-way to
 * the model's DX, DY and DZ. Each handle is bound two-way to ManipulatorLength, ManipulatorWidth
 * or ManipulatorHeight, whose setters clamp the value, write it to the model and move the handles.
 * Model size changes come in through OnVisualObjectPropertyChanged and go back through those same
 * setters. OnInitialize must run before any setter, because the setters use the manipulators it
 * creates.
 */
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers
{
    internal class BoxRenderer : VisualObjectRendererBase
    {
        /// <summary>
        /// One handle per axis, created in InitializeMarkers and added as children of the box
        /// element.
        /// </summary>
        private TranslateManipulator xSizeManipulator;
        private TranslateManipulator ySizeManipulator;
        private TranslateManipulator zSizeManipulator;
        /// <summary>
        /// Backing values for the handle-bound properties. They are seeded from DX, DY and DZ
        /// before the bindings are made, so the handles start at the model's size.
        /// </summary>
        private double manipulatorLength;
        private double manipulatorWidth;
        private double manipulatorHeight;

        public double ManipulatorLength
        {
            get => manipulatorLength;
            set
            {
                // Length takes the absolute value and raises it to at least 1, so a drag to -5
                // gives 5 and a drag to 0.3 gives 1.
                var correctedValue = Math.Max(Math.Abs(value), 1);
                // Model, handle and positions are touched only when UpdateValue returns true.
                if (UpdateValue(correctedValue, ref manipulatorLength))
                {
                    var boxVisualObject = (BoxVisualObject)VisualObject;
                    boxVisualObject.DX = correctedValue;
                    // Writing the corrected value back to the handle makes it show the clamped
                    // size rather than the raw dragged value.
                    xSizeManipulator.Value = correctedValue;
                    UpdateManipulatorPositions(boxVisualObject);
                }
            }
        }

        public double ManipulatorWidth
        {
            get => manipulatorWidth;
            set
            {
                // No absolute value is taken here, so any value below 1, negatives included,
                // becomes 1.
                var correctedValue = Math.Max(value, 1);
                if (UpdateValue(correctedValue, ref manipulatorWidth))
                {
                    var boxVisualObject = (BoxVisualObject)VisualObject;
                    boxVisualObject.DY = correctedValue;
                    ySizeManipulator.Value = correctedValue;
                    UpdateManipulatorPositions(boxVisualObject);
                }
            }
        }

        public double ManipulatorHeight
        {
            get => manipulatorHeight;
            set
            {
                // A new height also moves the box centre, through UpdateManipulatorPositions.
                var correctedValue = Math.Max(value, 1);
                if (UpdateValue(correctedValue, ref manipulatorHeight))
                {
                    var boxVisualObject = (BoxVisualObject)VisualObject;
                    boxVisualObject.DZ = correctedValue;
                    zSizeManipulator.Value = correctedValue;
                    UpdateManipulatorPositions(boxVisualObject);
                }
            }
        }

        public BoxRenderer(BoxVisualObject visualObject) : base(visualObject)
        {
        }

        /// <summary>
        /// Visual is assigned last, so UpdateManipulatorPositions cannot reach the box during this
        /// call. That is why Center is set explicitly below.
        /// </summary>
        protected override void OnInitialize()
        {
            var boxVisualObject = (BoxVisualObject)VisualObject;

            var boxElement = new BoxVisual3D();
            VisualizerUtils.SetBinding(boxElement, BoxVisual3D.LengthProperty, boxVisualObject, nameof(boxVisualObject.DX), BindingMode.TwoWay);
            VisualizerUtils.SetBinding(boxElement, BoxVisual3D.WidthProperty, boxVisualObject, nameof(boxVisualObject.DY), BindingMode.TwoWay);
            VisualizerUtils.SetBinding(boxElement, BoxVisual3D.HeightProperty, boxVisualObject, nameof(boxVisualObject.DZ), BindingMode.TwoWay);

            // A centre at half the height puts the bottom face on z = 0. For example, DZ = 10
            // gives a centre of (0, 0, 5) and a box spanning z 0 to 10.
            boxElement.Center = new Point3D(0, 0, boxVisualObject.DZ / 2);

            boxElement.Fill = new SolidColorBrush(boxVisualObject.Color.ToColor());
            IndexGeometryModelForSelection(boxElement);

            // This must run before the two calls below, which read the manipulator fields it
            // fills.
            InitializeMarkers(boxElement, boxVisualObject);

            UpdateManipulatorPositions(boxVisualObject);
            UpdateAvailableManipulators();

            Visual = boxElement;
        }

        protected override void OnVisualObjectPropertyChanged(string propertyName)
        {
            base.OnVisualObjectPropertyChanged(propertyName);

            if (propertyName == nameof(BoxVisualObject.CanResizeX) ||
                propertyName == nameof(BoxVisualObject.CanResizeY) ||
                propertyName == nameof(BoxVisualObject.CanResizeZ))
            {
                // A change to any one of the three flags refreshes the visibility of all handles.
                BeginInvoke(UpdateAvailableManipulators);
            }

            if (propertyName == nameof(BoxVisualObject.DX) ||
                propertyName == nameof(BoxVisualObject.DY) ||
                propertyName == nameof(BoxVisualObject.DZ))
            {
                // New sizes go through the Manipulator* setters, so they are clamped, synced to
                // the handles and repositioned in the same way as a drag.
                BeginInvoke(UpdateManipulatorProperties);
            }
        }

        private void InitializeMarkers(BoxVisual3D boxElement, BoxVisualObject boxVisualObject)
        {
            manipulatorLength = boxVisualObject.DX;
            manipulatorWidth = boxVisualObject.DY;
            manipulatorHeight = boxVisualObject.DZ;

            // Each handle points along its axis with diameter 20 and length 120, and its Value
            // follows the matching property in both directions.
            xSizeManipulator = new TranslateManipulator
            {
                Direction = new Vector3D(1, 0, 0),
                Color = DefaultSizeAdjustmentColor,
                Diameter = 20,
                Length = 120
            };
            VisualizerUtils.SetBinding(xSizeManipulator, Manipulator.ValueProperty, this, nameof(ManipulatorLength), BindingMode.TwoWay);

            ySizeManipulator = new TranslateManipulator
            {
                Direction = new Vector3D(0, 1, 0),
                Color = DefaultSizeAdjustmentColor,
                Diameter = 20,
                Length = 120
            };
            VisualizerUtils.SetBinding(ySizeManipulator, Manipulator.ValueProperty, this, nameof(ManipulatorWidth), BindingMode.TwoWay);

            zSizeManipulator = new TranslateManipulator
            {
                Direction = new Vector3D(0, 0, 1),
                Color = DefaultSizeAdjustmentColor,
                Diameter = 20,
                Length = 120
            };
            VisualizerUtils.SetBinding(zSizeManipulator, Manipulator.ValueProperty, this, nameof(ManipulatorHeight), BindingMode.TwoWay);

            boxElement.Children.Add(xSizeManipulator);
            boxElement.Children.Add(ySizeManipulator);
            boxElement.Children.Add(zSizeManipulator);
        }

        /// <summary>
        /// The X and Y handles sit at half the extent because the box is centred on those axes. The
        /// Z handle sits at the full height because the box rises from z = 0. Each offset is at
        /// least 1, so DX = 10 gives (5, 0, 0) and DZ = 10 gives (0, 0, 10). Hidden handles keep
        /// their old position.
        /// </summary>
        private void UpdateManipulatorPositions(BoxVisualObject boxVisualObject)
        {
            if (xSizeManipulator.Visibility == System.Windows.Visibility.Visible)
            {
                var xOffset = Math.Max(1, boxVisualObject.DX / 2);
                xSizeManipulator.Position = new Point3D(xOffset, 0, 0);
            }
            if (ySizeManipulator.Visibility == System.Windows.Visibility.Visible)
            {
                var yOffset = Math.Max(1, boxVisualObject.DY / 2); ;
                ySizeManipulator.Position = new Point3D(0, yOffset, 0);
            }
            if (zSizeManipulator.Visibility == System.Windows.Visibility.Visible)
            {
                var zOffset = Math.Max(1, boxVisualObject.DZ);
                zSizeManipulator.Position = new Point3D(0, 0, zOffset);
            }

            // This check fails until OnInitialize assigns Visual; after that the centre follows
            // half the height.
            if (Visual is BoxVisual3D box)
            {
                box.Center = new Point3D(0, 0, boxVisualObject.DZ / 2);
            }
        }

        /// <summary>
        /// Showing a handle that was hidden also moves it to the current size, because positions
        /// are recomputed after visibility changes.
        /// </summary>
        private void UpdateAvailableManipulators()
        {
            var boxVisualObject = (BoxVisualObject)VisualObject;

            if (xSizeManipulator is not null)
            {
                xSizeManipulator.Visibility = VisualizerUtils.GetVisibility(boxVisualObject.CanResizeX);
            }

            if (ySizeManipulator is not null)
            {
                ySizeManipulator.Visibility = VisualizerUtils.GetVisibility(boxVisualObject.CanResizeY);
            }

            if (zSizeManipulator is not null)
            {
                zSizeManipulator.Visibility = VisualizerUtils.GetVisibility(boxVisualObject.CanResizeZ);
            }

            UpdateManipulatorPositions(boxVisualObject);
        }

        private void UpdateManipulatorProperties()
        {
            // Returns without change when the visual object is not a box.
            if (VisualObject is not BoxVisualObject boxVisualObject)
            {
                return;
            }

            ManipulatorLength = boxVisualObject.DX;
            ManipulatorWidth = boxVisualObject.DY;
            ManipulatorHeight = boxVisualObject.DZ;
        }
    }
}

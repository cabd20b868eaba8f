/*
 * Shows three partly transparent rotation rings, one per axis, that let the user rotate a visual
 * object, and keeps the rings and the object's Location in step in both directions. Each ring
 * binds its target transform two-way to ManipulatorPosition, so a drag writes a world transform
 * there. The setter applies that transform to Visual and converts it into a Location relative to
 * the parent. A Location change on the object goes the other way and moves the rings through
 * InitializeManipulatorPosition. Equality checks on both paths stop the two directions from
 * feeding each other without end.
 */
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Visualization.View.Resources;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers
{
    internal class RotationRenderer : VisualObjectRendererBase
    {
        /// <summary>
        /// World-space transform shared by all three rings. It starts as identity until
        /// OnInitialize places it at the object's location.
        /// </summary>
        private Transform3D manipulatorPosition;

        private RotateManipulator xRotationManipulator;
        private RotateManipulator yRotationManipulator;
        private RotateManipulator zRotationManipulator;

        public RotationRenderer(RotationVisualObject visualObject)
            : base(visualObject)
        {
            manipulatorPosition = Transform3D.Identity;
        }

        /// <summary>
        ///     Gets or sets the manipulator position.
        /// </summary>
        /// <value>The manipulator position.</value>
        public Transform3D ManipulatorPosition
        {
            get => manipulatorPosition;
            set
            {
                // Only a change that UpdateValue reports is pushed on into Visual and the object's
                // Location.
                if (UpdateValue(value, ref manipulatorPosition, nameof(ManipulatorPosition)))
                    UpdateObjectPositionFromVisual(value);
            }
        }

        protected override void OnVisualObjectPropertyChanged(string propertyName)
        {
            // The base handler runs first. After that, flag changes only toggle ring visibility
            // and a Location change only moves the rings, and both are queued through BeginInvoke
            // instead of running inside the notification.
            base.OnVisualObjectPropertyChanged(propertyName);

            switch (propertyName)
            {
                case "CanRotateX":
                case "CanRotateY":
                case "CanRotateZ":
                    BeginInvoke(UpdateAvailableManipulators);
                    break;

                case "Location":
                    BeginInvoke(InitializeManipulatorPosition);
                    break;
            }
        }

        /// <summary>
        /// The wanted world position is the parent position times the object's Location. It is
        /// assigned only when it differs from the current one, so a Location just written by
        /// UpdateObjectPositionFromVisual does not bounce back into the setter.
        /// </summary>
        private void InitializeManipulatorPosition()
        {
            GplTransform currentManipulatorPosition = VisualizerUtils.FromTransformGroup(ManipulatorPosition);
            GplTransform wantedManipulatorPosition = VisualizerUtils.GetParentPosition(VisualObject) * VisualObject.Location;

            if (!GplTransform.IsEqual(currentManipulatorPosition, wantedManipulatorPosition))
                ManipulatorPosition = VisualizerUtils.CreateTransformGroup(wantedManipulatorPosition);
        }

        /// <summary>
        /// Builds the three rings, combines them into Visual, then places them and sets their
        /// visibility. Visual must exist before the placing step, because a changed position
        /// reaches UpdateObjectPositionFromVisual, which writes Visual.Transform.
        /// </summary>
        protected override void OnInitialize()
        {
            // An alpha of 100 out of 255 makes the rings partly transparent. Red marks X, green
            // marks Y and blue marks Z.
            const byte axisOpacity = 100;

            // Initialize manipulator for X axis rotation
            {
                xRotationManipulator = new RotateManipulator
                {
                    Axis = new Vector3D(1, 0, 0),
                    Color = Color.FromArgb(axisOpacity, 0xff, 0x00, 0x00),
                };
                // The ring diameters bind two-way to the visual object by property name, so
                // renaming those properties there breaks the binding with no compile error.
                VisualizerUtils.SetBinding(xRotationManipulator, RotateManipulator.DiameterProperty, VisualObject, "RotationAxisOuterDiameter",
                    BindingMode.TwoWay);
                VisualizerUtils.SetBinding(xRotationManipulator, RotateManipulator.InnerDiameterProperty, VisualObject, "RotationAxisInnerDiameter",
                    BindingMode.TwoWay);
                VisualizerUtils.SetBinding(xRotationManipulator, RotateManipulator.TargetTransformProperty, this, nameof(ManipulatorPosition),
                    BindingMode.TwoWay);
            }

            // Initialize manipulator for Y axis rotation
            {
                yRotationManipulator = new RotateManipulator
                {
                    Axis = new Vector3D(0, 1, 0),
                    Color = Color.FromArgb(axisOpacity, 0x00, 0xff, 0x00),
                };
                VisualizerUtils.SetBinding(yRotationManipulator, RotateManipulator.DiameterProperty, VisualObject, "RotationAxisOuterDiameter",
                    BindingMode.TwoWay);
                VisualizerUtils.SetBinding(yRotationManipulator, RotateManipulator.InnerDiameterProperty, VisualObject, "RotationAxisInnerDiameter",
                    BindingMode.TwoWay);
                VisualizerUtils.SetBinding(yRotationManipulator, RotateManipulator.TargetTransformProperty, this, nameof(ManipulatorPosition),
                    BindingMode.TwoWay);
            }

            // Initialize manipulator for Z axis rotation
            {
                zRotationManipulator = new RotateManipulator
                {
                    Axis = new Vector3D(0, 0, 1),
                    Color = Color.FromArgb(axisOpacity, 0x00, 0x00, 0xff),
                };
                VisualizerUtils.SetBinding(zRotationManipulator, RotateManipulator.DiameterProperty, VisualObject, "RotationAxisOuterDiameter",
                    BindingMode.TwoWay);
                VisualizerUtils.SetBinding(zRotationManipulator, RotateManipulator.InnerDiameterProperty, VisualObject, "RotationAxisInnerDiameter",
                    BindingMode.TwoWay);
                VisualizerUtils.SetBinding(zRotationManipulator, RotateManipulator.TargetTransformProperty, this, nameof(ManipulatorPosition),
                    BindingMode.TwoWay);
            }

            // Combine manipulators into visual
            Visual = new ModelVisual3D { Children = { xRotationManipulator, yRotationManipulator, zRotationManipulator } };

            // Update position and visibility
            InitializeManipulatorPosition();
            UpdateAvailableManipulators();
        }

        private void UpdateAvailableManipulators()
        {
            // Returns without changes if VisualObject is not a RotationVisualObject.
            if (!(VisualObject is RotationVisualObject visualObject))
                return;

            xRotationManipulator.Visibility = VisualizerUtils.GetVisibility(visualObject.CanRotateX);
            yRotationManipulator.Visibility = VisualizerUtils.GetVisibility(visualObject.CanRotateY);
            zRotationManipulator.Visibility = VisualizerUtils.GetVisibility(visualObject.CanRotateZ);
        }

        /// <summary>
        /// Moves the rings first, then writes the object's Location between the before and after
        /// hooks.
        /// </summary>
        private void UpdateObjectPositionFromVisual(Transform3D transform3D)
        {
            Visual.Transform = transform3D;

            OnBeforeVisualTransformUpdated();

            // Reverses the step in InitializeManipulatorPosition: the negated parent position
            // times the world transform gives the Location relative to the parent.
            GplTransform visualPosition =
                -VisualizerUtils.GetParentPosition(VisualObject) * VisualizerUtils.FromTransformGroup(transform3D);
            VisualObject.Location = visualPosition;

            // If the object keeps a Location other than the one assigned, the rings are moved back
            // to match what it actually kept.
            if (!GplTransform.IsEqual(VisualObject.Location, visualPosition))
                InitializeManipulatorPosition();

            OnAfterVisualTransformUpdated();
        }
    }
}

using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Rendering
{
    /// <summary>
    /// This class encapsulates the most common interaction and renderer graphics generation for
    /// a visual object. The end result is a gimbal object with moveable X, Y, Z manipulators and set of rotation
    /// circles. This object can be moved by dragging the object manipulators and the manipulator axis can
    /// be rotated by using the rotation circles.
    /// </summary>
    internal class VisualObjectPositionBindingHelper : PositionBindingHelper
    {
        /// <summary>
        /// Each of the six handles binds its target transform two-way to ManipulatorPosition, so
        /// dragging any one of them writes through that single property.
        /// </summary>
        private TranslateManipulator xAxisManipulator;
        private TranslateManipulator yAxisManipulator;
        private TranslateManipulator zAxisManipulator;
        private RotateManipulator xRotationManipulator;
        private RotateManipulator yRotationManipulator;
        private RotateManipulator zRotationManipulator;
        private Transform3D manipulatorPosition;

        /// <summary>
        /// Current position of the manipulator visual
        /// </summary>
        public Transform3D ManipulatorPosition
        {
            get => manipulatorPosition;
            set
            {
                // Only a real change reaches the model, which keeps the binding round trip from
                // writing the object back with the same value.
                if (UpdateValue(value, ref manipulatorPosition))
                {
                    UpdateObjectPositionFromVisual(value);
                }
            }
        }

        /// <summary>
        /// VisualObject renderer which created this instance
        /// </summary>
        public VisualObjectRendererBase VisualObjectRenderer { get; private set; }

        /// <summary>
        /// The base constructor already positions the visual through the virtual
        /// ObUpdateVisualPosition, before the fields below are set; the override checks
        /// xAxisManipulator for null to skip that early call.
        /// </summary>
        public VisualObjectPositionBindingHelper(VisualObjectBase visualObject, VisualObjectRendererBase visualObjectRenderer) : base(visualObject, visualObjectRenderer.Visual)
        {
            VisualObjectRenderer = visualObjectRenderer;

            // Create a position that doesn't affect manipulators
            manipulatorPosition = Transform3D.Identity;

            // Initialize manipulators
            InitializeManipulators();

            // Update the manipulator availability
            UpdateAvailableManipulators();
        }

        protected override void OnVisualObjectPropertyChanged(string propertyName)
        {
            base.OnVisualObjectPropertyChanged(propertyName);

            if (propertyName == nameof(VisualObjectBase.CanTranslateX) ||
                propertyName == nameof(VisualObjectBase.CanTranslateY) ||
                propertyName == nameof(VisualObjectBase.CanTranslateZ) ||
                propertyName == nameof(VisualObjectBase.CanRotateX) ||
                propertyName == nameof(VisualObjectBase.CanRotateY) ||
                propertyName == nameof(VisualObjectBase.CanRotateZ))
            {
                // Visibility is applied through the dispatcher, so the change is seen on a later
                // dispatcher turn, not inside the property notification.
                BeginInvoke(UpdateAvailableManipulators);
            }

            if (propertyName == nameof(VisualObject.Location))
            {
                // A model-side Location change re-aligns the handles as well as the visual, since
                // the handles only move when they are dragged.
                BeginInvoke(InitializeManipulatorPosition);
            }
        }


        protected override void ObUpdateVisualPosition()
        {
            base.ObUpdateVisualPosition();

            // A null xAxisManipulator means construction has not finished; InitializeManipulators
            // sets the handle position itself once the handles exist.
            if (xAxisManipulator is null)
            {
                return;
            }

            InitializeManipulatorPosition();
        }


        private void InitializeManipulatorPosition()
        {
            // The handle transform is compared in world space, parents included, against
            // ResolvedLocation, using the tolerances 0.001 and 1.
            var currentWorld = VisualizerUtils.FromTransformGroup(ManipulatorPosition);
            var wanted = ResolvedLocation;

            // The stupid manipulators only initialize their position when an XY translation happens.
            // In all other cases the manipulator will stay in its original position.
            // Check if the position differs from the one calculated for this object and if it does
            // update the manipulator position
            if (!GplTransform.IsEqual(currentWorld, wanted, 0.001, 1))
            {
                // Setting the property goes through UpdateObjectPositionFromVisual, which writes
                // the same location back to the object and moves the visual to match.
                ManipulatorPosition = VisualizerUtils.CreateTransformGroup(wanted);
            }
        }


        private void InitializeManipulators()
        {
            // Runs before the handles exist so that their first two-way binding reads a position
            // that already matches the object.
            InitializeManipulatorPosition();

            // Initialize position manipulators

            // X axis
            xAxisManipulator = new TranslateManipulator
            {
                Direction = new Vector3D(1, 0, 0),
                Color = Colors.Red,
                Diameter = 20
            };

            // Handle lengths and ring diameters are bound two-way, so a change made on the handle
            // is also stored on the object.
            xAxisManipulator.SetBinding(TranslateManipulator.LengthProperty, VisualObject,
                nameof(VisualObject.TranslationXAxesLength), BindingMode.TwoWay);
            xAxisManipulator.SetBinding(Manipulator.TargetTransformProperty, this,
                nameof(ManipulatorPosition), BindingMode.TwoWay);

            // Y axis
            yAxisManipulator = new TranslateManipulator
            {
                Direction = new Vector3D(0, 1, 0),
                Color = Colors.Green,
                Diameter = 20
            };

            yAxisManipulator.SetBinding(TranslateManipulator.LengthProperty, VisualObject,
                nameof(VisualObject.TranslationYAxesLength), BindingMode.TwoWay);
            yAxisManipulator.SetBinding(Manipulator.TargetTransformProperty, this,
                nameof(ManipulatorPosition), BindingMode.TwoWay);

            // Z axis
            zAxisManipulator = new TranslateManipulator
            {
                Direction = new Vector3D(0, 0, 1),
                Color = Colors.Blue,
                Diameter = 20
            };

            zAxisManipulator.SetBinding(TranslateManipulator.LengthProperty, VisualObject,
                nameof(VisualObject.TranslationZAxesLength), BindingMode.TwoWay);
            zAxisManipulator.SetBinding(Manipulator.TargetTransformProperty, this, nameof(ManipulatorPosition),
                BindingMode.TwoWay);

            // Initialize rotation manipulators

            // X axis
            xRotationManipulator = new RotateManipulator
            {
                Axis = new Vector3D(1, 0, 0),
                Color = Colors.Red,
            };

            xRotationManipulator.SetBinding(RotateManipulator.DiameterProperty, VisualObject,
                nameof(VisualObject.RotationAxisOuterDiameter), BindingMode.TwoWay);
            xRotationManipulator.SetBinding(RotateManipulator.InnerDiameterProperty, VisualObject,
                nameof(VisualObject.RotationAxisInnerDiameter), BindingMode.TwoWay);
            xRotationManipulator.SetBinding(Manipulator.TargetTransformProperty, this,
                nameof(ManipulatorPosition), BindingMode.TwoWay);

            // y axis
            yRotationManipulator = new RotateManipulator
            {
                Axis = new Vector3D(0, 1, 0),
                Color = Colors.Green,
            };

            yRotationManipulator.SetBinding(RotateManipulator.DiameterProperty, VisualObject,
                nameof(VisualObject.RotationAxisOuterDiameter), BindingMode.TwoWay);
            yRotationManipulator.SetBinding(RotateManipulator.InnerDiameterProperty, VisualObject,
                nameof(VisualObject.RotationAxisInnerDiameter), BindingMode.TwoWay);
            yRotationManipulator.SetBinding(Manipulator.TargetTransformProperty, this,
                nameof(ManipulatorPosition), BindingMode.TwoWay);

            // Z axis
            zRotationManipulator = new RotateManipulator
            {
                Axis = new Vector3D(0, 0, 1),
                Color = Colors.Blue,
            };

            zRotationManipulator.SetBinding(RotateManipulator.DiameterProperty, VisualObject,
                nameof(VisualObject.RotationAxisOuterDiameter), BindingMode.TwoWay);
            zRotationManipulator.SetBinding(RotateManipulator.InnerDiameterProperty, VisualObject,
                nameof(VisualObject.RotationAxisInnerDiameter), BindingMode.TwoWay);
            zRotationManipulator.SetBinding(Manipulator.TargetTransformProperty, this,
                nameof(ManipulatorPosition), BindingMode.TwoWay);

            // Rig the manipulator visuals
            var localVisual3d = VisualObjectRenderer.Visual;

            // The handles are children of the object's own visual and take the transform set on
            // it.
            localVisual3d.Children.Add(xAxisManipulator);
            localVisual3d.Children.Add(yAxisManipulator);
            localVisual3d.Children.Add(zAxisManipulator);
            localVisual3d.Children.Add(xRotationManipulator);
            localVisual3d.Children.Add(yRotationManipulator);
            localVisual3d.Children.Add(zRotationManipulator);
        }


        private void UpdateAvailableManipulators()
        {
            // The handles are created with no null check on this visual, so this guard matters
            // only if Visual is later set to null.
            if (VisualObjectRenderer.Visual == null)
            {
                return;
            }

            xAxisManipulator.Visibility = VisualObject.CanTranslateX.GetVisibility();
            yAxisManipulator.Visibility = VisualObject.CanTranslateY.GetVisibility();
            zAxisManipulator.Visibility = VisualObject.CanTranslateZ.GetVisibility();
            xRotationManipulator.Visibility = VisualObject.CanRotateX.GetVisibility();
            yRotationManipulator.Visibility = VisualObject.CanRotateY.GetVisibility();
            zRotationManipulator.Visibility = VisualObject.CanRotateZ.GetVisibility();
        }

        /// <summary>
        /// Runs whenever a handle writes a new world transform, and also when
        /// InitializeManipulatorPosition re-aligns the handles.
        /// </summary>
        private void UpdateObjectPositionFromVisual(Transform3D transform3D)
        {
            // Change the visual position to match manipulator position
            VisualObjectRenderer.Visual.Transform = transform3D;

            // Disconnect referenced property
            OnBeforeVisualTransformUpdated();

            // Apply visual change to model
            var globalLocation = -ParentPosition * VisualizerUtils.FromTransformGroup(transform3D);
            // The world transform is turned back into a location relative to the parent by
            // applying the negated ParentPosition before it is stored.
            VisualObject.Location = globalLocation;

            // If the Location didn't accept location change, update the manipulator location to prevent gimbals
            if (!GplTransform.IsEqual(VisualObject.Location, globalLocation, 0.001, 1))
            {
                // If the object rejects or limits the value, the handles snap back to where the
                // object really is, so they do not drift away from it.
                InitializeManipulatorPosition();
            }

            // Re-add the missing event
            OnAfterVisualTransformUpdated();
        }
    }
}

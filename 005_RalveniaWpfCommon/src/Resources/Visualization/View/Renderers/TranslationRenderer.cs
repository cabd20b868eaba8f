/*
 * Shows three axis arrows and an XY plane handle that let the user move a visual object, and keeps
 * the handles and the object's Location in step in both directions. Every handle binds its target
 * transform two-way to ManipulatorPosition. A drag sets that property, and the setter moves Visual
 * and writes a parent-relative Location back to the object. A Location change on the object moves
 * the handles through InitializeManipulatorPosition, and equality checks keep the two paths from
 * looping.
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
    internal class TranslationRenderer : VisualObjectRendererBase
    {
        /// <summary>
        /// World-space transform shared by all four handles, starting as identity until
        /// OnInitialize places it.
        /// </summary>
        private Transform3D manipulatorPosition;

        private TranslateManipulator xAxisManipulator;
        private TranslateManipulator yAxisManipulator;
        private TranslateManipulator zAxisManipulator;
        private PlaneManipulator xyPlaneManipulator;

        public TranslationRenderer(TranslationVisualObject visualObject)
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
                // Changes that UpdateValue reports as no change stop here and do not touch the
                // object.
                if (UpdateValue(value, ref manipulatorPosition, nameof(ManipulatorPosition)))
                    UpdateObjectPositionFromVisual(value);
            }
        }

        protected override void OnVisualObjectPropertyChanged(string propertyName)
        {
            base.OnVisualObjectPropertyChanged(propertyName);

            // The four CanTranslate flags only refresh handle visibility, and Location only
            // repositions the handles; both run later through BeginInvoke, after the base handler.
            switch (propertyName)
            {
                case "CanTranslateX":
                case "CanTranslateY":
                case "CanTranslateZ":
                case "CanTranslateXY":
                    BeginInvoke(UpdateAvailableManipulators);
                    break;

                case "Location":
                    BeginInvoke(InitializeManipulatorPosition);
                    break;
            }
        }

        /// <summary>
        /// Places the handles at the parent position times Location, but assigns only on a real
        /// difference to avoid re-entering the setter.
        /// </summary>
        private void InitializeManipulatorPosition()
        {
            GplTransform currentManipulatorPosition = VisualizerUtils.FromTransformGroup(ManipulatorPosition);
            GplTransform wantedManipulatorPosition = VisualizerUtils.GetParentPosition(VisualObject) * VisualObject.Location;

            if (!GplTransform.IsEqual(currentManipulatorPosition, wantedManipulatorPosition))
                ManipulatorPosition = VisualizerUtils.CreateTransformGroup(wantedManipulatorPosition);
        }

        /// <summary>
        /// Visual is set before the placing step because a changed position causes
        /// UpdateObjectPositionFromVisual to write Visual.Transform.
        /// </summary>
        protected override void OnInitialize()
        {
            const byte axisOpacity = 100;

            // Initialize manipulator for X axis translation
            {
                // Arrow thickness is fixed at 20, while the length follows the bound property on
                // the visual object.
                xAxisManipulator = new TranslateManipulator
                {
                    Direction = new Vector3D(1, 0, 0),
                    Color = Color.FromArgb(axisOpacity, 0xff, 0x00, 0x00),
                    Diameter = 20
                };
                // Bound two-way by name, so an arrow length changed on either side shows up on the
                // other.
                VisualizerUtils.SetBinding(xAxisManipulator, TranslateManipulator.LengthProperty, VisualObject, "TranslationXAxesLength",
                    BindingMode.TwoWay);
                VisualizerUtils.SetBinding(xAxisManipulator, TranslateManipulator.TargetTransformProperty, this, nameof(ManipulatorPosition),
                    BindingMode.TwoWay);
            }

            // Initialize manipulator for Y axis translation
            {
                yAxisManipulator = new TranslateManipulator
                {
                    Direction = new Vector3D(0, 1, 0),
                    Color = Color.FromArgb(axisOpacity, 0x00, 0xff, 0x00),
                    Diameter = 20
                };
                VisualizerUtils.SetBinding(yAxisManipulator, TranslateManipulator.LengthProperty, VisualObject, "TranslationYAxesLength",
                    BindingMode.TwoWay);
                VisualizerUtils.SetBinding(yAxisManipulator, TranslateManipulator.TargetTransformProperty, this, nameof(ManipulatorPosition),
                    BindingMode.TwoWay);
            }

            // Initialize manipulator for Z axis translation
            {
                zAxisManipulator = new TranslateManipulator
                {
                    Direction = new Vector3D(0, 0, 1),
                    Color = Color.FromArgb(axisOpacity, 0x00, 0x00, 0xff),
                    Diameter = 20
                };
                VisualizerUtils.SetBinding(zAxisManipulator, TranslateManipulator.LengthProperty, VisualObject, "TranslationZAxesLength",
                    BindingMode.TwoWay);
                VisualizerUtils.SetBinding(zAxisManipulator, TranslateManipulator.TargetTransformProperty, this, nameof(ManipulatorPosition),
                    BindingMode.TwoWay);
            }

            // Initialize manipulator for translation on XY plane
            {
                // Gray at the same transparency as the arrows, so it is told apart from the
                // colored axis handles.
                xyPlaneManipulator = new PlaneManipulator
                {
                    Color = Color.FromArgb(axisOpacity, 0x9b, 0x9b, 0x9b)
                };
                // The plane handle's extents reuse the X and Y arrow lengths, so its size follows
                // those two arrows.
                VisualizerUtils.SetBinding(xyPlaneManipulator, PlaneManipulator.DXProperty, VisualObject, "TranslationXAxesLength", BindingMode.TwoWay);
                VisualizerUtils.SetBinding(xyPlaneManipulator, PlaneManipulator.DYProperty, VisualObject, "TranslationYAxesLength", BindingMode.TwoWay);
                VisualizerUtils.SetBinding(xyPlaneManipulator, PlaneManipulator.TargetTransformProperty, this, nameof(ManipulatorPosition),
                    BindingMode.TwoWay);
            }

            // Combine manipulators into visual
            Visual = new ModelVisual3D { Children = { xAxisManipulator, yAxisManipulator, zAxisManipulator, xyPlaneManipulator } };

            // Update position and visibility
            InitializeManipulatorPosition();
            UpdateAvailableManipulators();
        }

        private void UpdateAvailableManipulators()
        {
            // Returns without changes if VisualObject is not a TranslationVisualObject.
            if (!(VisualObject is TranslationVisualObject visualObject))
                return;

            xAxisManipulator.Visibility = VisualizerUtils.GetVisibility(visualObject.CanTranslateX);
            yAxisManipulator.Visibility = VisualizerUtils.GetVisibility(visualObject.CanTranslateY);
            zAxisManipulator.Visibility = VisualizerUtils.GetVisibility(visualObject.CanTranslateZ);

            xyPlaneManipulator.Visibility = VisualizerUtils.GetVisibility(visualObject.CanTranslateXY);
        }

        /// <summary>
        /// Takes a dragged world transform, moves the handles to it, and derives the object's
        /// Location.
        /// </summary>
        private void UpdateObjectPositionFromVisual(Transform3D transform3D)
        {
            Visual.Transform = transform3D;

            OnBeforeVisualTransformUpdated();

            // The negated parent position undoes the parent factor added in
            // InitializeManipulatorPosition, leaving a Location relative to the parent.
            GplTransform visualPosition =
                -VisualizerUtils.GetParentPosition(VisualObject) * VisualizerUtils.FromTransformGroup(transform3D);
            VisualObject.Location = visualPosition;

            // When the object stores a different Location than the one just set, the handles are
            // re-placed from what was stored.
            if (!GplTransform.IsEqual(VisualObject.Location, visualPosition))
                InitializeManipulatorPosition();

            OnAfterVisualTransformUpdated();
        }
    }
}

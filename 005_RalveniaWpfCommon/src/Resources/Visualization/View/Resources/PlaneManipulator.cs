/*
 * Provides a draggable flat square manipulator for HelixToolkit. UpdateGeometry builds a DX by DY
 * quad centred on the local origin and lying in the plane through it with normal PlaneNormal.
 * OnMouseDown records where the mouse ray meets that plane in world space, stored as a local
 * point. Each captured OnMouseMove then moves the target by the local offset from that stored
 * point and stores the new hit, so every move applies only the step since the last one.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View.Resources
{
    internal class PlaneManipulator : Manipulator
    {
        /// <summary>
        /// Side length along the first in-plane axis; changing it rebuilds the quad through
        /// UpdateGeometry.
        /// </summary>
        public static readonly DependencyProperty DXProperty =
            DependencyProperty.Register(
                "DX",
                typeof(double),
                typeof(PlaneManipulator),
                new UIPropertyMetadata(20.0, UpdateGeometry));

        public static readonly DependencyProperty DYProperty =
            DependencyProperty.Register(
                "DY",
                typeof(double),
                typeof(PlaneManipulator),
                new UIPropertyMetadata(20.0, UpdateGeometry));

        /// <summary>
        /// Normal of the plane the quad lies in and is dragged within, in local coordinates.
        /// </summary>
        public static readonly DependencyProperty PlaneNormalProperty =
            DependencyProperty.Register(
                "PlaneNormal",
                typeof(Vector3D),
                typeof(PlaneManipulator),
                new UIPropertyMetadata(new Vector3D(0, 0, 1), UpdateGeometry));

        /// <summary>
        /// Local-space plane hit from the previous mouse event; it stays unchanged when the ray
        /// misses the plane.
        /// </summary>
        private Point3D lastPoint;

        public PlaneManipulator()
            : base()
        {
        }

        public double DX
        {
            get { return (double)GetValue(DXProperty); }
            set { SetValue(DXProperty, value); }
        }

        public double DY
        {
            get { return (double)GetValue(DYProperty); }
            set { SetValue(DYProperty, value); }
        }

        public Vector3D PlaneNormal
        {
            get { return (Vector3D)GetValue(PlaneNormalProperty); }
            set { SetValue(PlaneNormalProperty, value); }
        }

        protected override void UpdateGeometry()
        {
            var n = PlaneNormal;
            var dx = DX;
            var dy = DY;

            var point0 = new Point3D(0, 0, 0);
            // The first in-plane axis is the normal crossed with +Y. For a normal parallel to Y
            // that product is zero, so +X is used instead. With n = (0,0,1): u = (-1,0,0), and
            // then v = n × u = (0,-1,0).
            var u = Vector3D.CrossProduct(n, new Vector3D(0, 1, 0));
            if (u.LengthSquared == 0)
                u = Vector3D.CrossProduct(n, new Vector3D(1, 0, 0));
            u.Normalize();
            var v = Vector3D.CrossProduct(n, u);
            v.Normalize();

            // The corners are ±DX/2 along u and ±DY/2 along v, taken in turn around the square.
            // With the default 20 by 20 and n = +Z this gives a square from -10 to 10 in X and Y.
            var p1 = point0 - dx / 2 * u - dy / 2 * v;
            var p2 = point0 + dx / 2 * u - dy / 2 * v;
            var p3 = point0 + dx / 2 * u + dy / 2 * v;
            var p4 = point0 - dx / 2 * u + dy / 2 * v;

            var mb = new MeshBuilder();
            mb.AddQuad(p1, p2, p3, p4);
            Model.Geometry = mb.ToMesh();
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            // The plane is intersected in world space and the hit is converted back to local
            // coordinates, so later deltas match Position and PlaneNormal.
            var pos = ToWorld(Position);
            var n = ToWorld(PlaneNormal);
            var hitPoint = e.GetPosition(ParentViewport);
            var candidatePoint = GetHitPlanePoint(hitPoint, pos, n);

            if (candidatePoint != null)
            {
                lastPoint = ToLocal(candidatePoint.Value);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (this.IsMouseCaptured)
            {
                // position of the manipulator in world-space
                var pos = ToWorld(Position);
                var n = ToWorld(PlaneNormal);
                var hitPoint = e.GetPosition(ParentViewport);
                var candidatePoint = GetHitPlanePoint(hitPoint, pos, n);
                // When the ray does not meet the plane, the move is ignored and lastPoint stays
                // unchanged.
                if (candidatePoint == null)
                {
                    return;
                }
                var delta = ToLocal(candidatePoint.Value) - lastPoint;
                // Adds the component of the step along the plane normal to Value.
                Value += Vector3D.DotProduct(delta, PlaneNormal);
                // With a target transform the step is combined into it as a translation; otherwise
                // the manipulator's own Position moves.
                if (TargetTransform != null)
                {
                    var transform = new TranslateTransform3D(delta);
                    TargetTransform = Transform3DHelper.CombineTransform(transform, TargetTransform);
                }
                else
                {
                    Position += delta;
                }
                // Storing the new hit makes the next move relative to this one rather than to the
                // drag start.
                lastPoint = ToLocal(candidatePoint.Value);
            }
        }
    }
}

/*
 * Straight edge between Start and End. Its centroid is the midpoint, its hit test measures
 * distance from the segment, and its mesh is a single cylinder.
 */
using Ralvenia.Common.Core.Util;
using System;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers.Features
{
    public class LineEdge : EdgeBase
    {
        public GplVector Start { get; set; }
        public GplVector End { get; set; }

        /// <summary>
        /// Midpoint of the segment; for example, (0,0,0) to (10,4,2) gives (5,2,1).
        /// </summary>
        public override GplVector Centroid
        {
            get
            {
                var xCentroid = (Start.X + End.X) / 2;
                var yCentroid = (Start.Y + End.Y) / 2;
                var zCentroid = (Start.Z + End.Z) / 2;

                return new GplVector(xCentroid, yCentroid, zCentroid);
            }
        }

        public LineEdge() : base(EdgeType.Line)
        {
        }

        /// <summary>
        /// A point counts as close when it lies less than 2 units from the nearest point of the
        /// segment, not of the infinite line. For the segment (0,0,0) to (10,0,0), the point
        /// (4,1.5,0) is close and (4,3,0) is not.
        /// </summary>
        public override bool IsClose(GplVector point)
        {
            var closestPoint = ClosestPointOnLine(Start, End, point);
            var result = 2;

            return (closestPoint - point).Length < result;
        }

        public override bool TryCreateMesh(out MeshGeometry3D mesh)
        {
            var builder = new MeshBuilder();
            var start = new Point3D(Start.X, Start.Y, Start.Z);
            var end = new Point3D(End.X, End.Y, End.Z);

            // One cylinder of diameter 1 with 20 sides spans the whole segment.
            builder.AddCylinder(start, end, 1, 20);

            mesh = builder.ToMesh();
            return true;
        }

        /// <summary>
        /// Projects the point onto the segment, where projection is the distance along it from
        /// lineStart, clamped to the two ends. For (0,0,0) to (10,0,0) and the point (4,3,0), the
        /// dot product is 40, the length 10 and the projection 4, giving (4,0,0). The point
        /// (12,1,0) projects to 12 and returns lineEnd.
        /// </summary>
        private static GplVector ClosestPointOnLine(GplVector lineStart, GplVector lineEnd, GplVector point)
        {
            var v = new GplVector(lineEnd.X - lineStart.X, lineEnd.Y - lineStart.Y, lineEnd.Z - lineStart.Z);
            var w = new GplVector(point.X - lineStart.X, point.Y - lineStart.Y, point.Z - lineStart.Z);

            var dotProduct = w.X * v.X + w.Y * v.Y + w.Z * v.Z;

            // Length of the vector v
            var magnitudeV = Math.Sqrt(v.X * v.X + v.Y * v.Y + v.Z * v.Z);

            // Projection of w onto v
            var projection = dotProduct / magnitudeV;

            if (projection < 0)
            {
                return lineStart;
            }
            else if (projection > magnitudeV)
            {
                return lineEnd;
            }
            else
            {
                // projection / magnitudeV is the fraction of the way along the segment, between 0
                // and 1.
                var x = lineStart.X + (projection / magnitudeV) * v.X;
                var y = lineStart.Y + (projection / magnitudeV) * v.Y;
                var z = lineStart.Z + (projection / magnitudeV) * v.Z;

                return new GplVector(x, y, z);
            }
        }
    }
}

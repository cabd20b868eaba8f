/*
 * Circle edge that is drawn, hit-tested and centred from its sampled Points. It uses the EdgeBase
 * helpers for the centroid and the proximity test.
 */
using Ralvenia.Common.Core.Util;
using System;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers.Features
{
    public class CircleEdge : EdgeBase
    {
        public GplVector Center { get; set; }
        public double Length { get; set; }
        public double Radius { get; set; }
        public GplVector[] Points { get; set; }
        public override GplVector Centroid => CalculateCentroid(Points);

        public CircleEdge() : base(EdgeType.Circle)
        {
            // Points starts as an empty array rather than null, so the mesh and centroid code has
            // an array to read before Points is assigned.
            Points = Array.Empty<GplVector>();
        }

        public override bool IsClose(GplVector point)
        {
            return CompareWithPoints(point, Points);
        }

        /// <summary>
        /// Joins each pair of consecutive points with a cylinder of diameter 1 and 8 sides, so n
        /// points give n - 1 segments. With fewer than two points the mesh is empty, but the method
        /// still returns true.
        /// </summary>
        public override bool TryCreateMesh(out MeshGeometry3D mesh)
        {
            var builder = new MeshBuilder(false, false, false);

            for (int i = 0; i < Points.Length - 1; i++)
            {
                Point3D from = new(Points[i].X, Points[i].Y, Points[i].Z);
                Point3D to = new(Points[i + 1].X, Points[i + 1].Y, Points[i + 1].Z);

                builder.AddCylinder(from, to, 1, 8);
            }

            mesh = builder.ToMesh();
            return true;
        }
    }
}

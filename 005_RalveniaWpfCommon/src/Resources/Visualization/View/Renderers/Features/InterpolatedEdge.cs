/*
 * Edge of a caller-chosen type, given as a polyline of Points. It uses the EdgeBase helpers for
 * its centroid and proximity test and draws each segment as a thin tube.
 */
using Ralvenia.Common.Core.Util;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers.Features
{
    public class InterpolatedEdge : EdgeBase
    {
        public GplVector[] Points { get; set; }
        public override GplVector Centroid => CalculateCentroid(Points);

        public InterpolatedEdge(EdgeType edgeType) : base(edgeType) { }

        public override bool IsClose(GplVector point)
        {
            return CompareWithPoints(point, Points);
        }

        /// <summary>
        /// Each consecutive pair of points becomes a cylinder of diameter 1 with 8 sides. With
        /// fewer than two points no segment is added, and an empty mesh is returned with true.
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

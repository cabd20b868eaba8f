// Stand-in for HelixToolkit.Wpf's MeshBuilder, with only the members this product's callers use: it builds no geometry and returns empty meshes.
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    public class MeshBuilder
    {
        public MeshBuilder() { }
        public MeshBuilder(bool generateNormals, bool generateTextureCoordinates, bool freeze) { }
        public Point3DCollection Positions { get; } = new Point3DCollection();
        public void AddTriangle(Point3D p0, Point3D p1, Point3D p2) { }
        public void AddQuad(Point3D p0, Point3D p1, Point3D p2, Point3D p3) { }
        public void AddCylinder(Point3D p1, Point3D p2, double diameter, int thetaDiv) { }
        public void AddArrow(Point3D point1, Point3D point2, double diameter, double headLength = 3, int thetaDiv = 18) { }
        public void AddSphere(Point3D center, double radius, int thetaDiv = 20, int phiDiv = 10) { }
        public MeshGeometry3D ToMesh(bool freeze = false) => new MeshGeometry3D();
    }
}

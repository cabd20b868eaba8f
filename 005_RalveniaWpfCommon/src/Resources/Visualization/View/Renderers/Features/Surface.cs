/*
 * Loads triangulated surfaces from an XML file and turns them into Helix meshes and normal arrows.
 * LoadSurfaces reads surface, normal, vertex and face elements in document order and attaches each
 * one to the most recent surface. It then flips every normal that points back toward the middle of
 * the whole object. Each face stores three vertex indices, counted from 1, in a GplVector, and
 * Centroid, TryCreateMesh and DoesContain convert them to 0-based indices. Centroid drives both
 * the normal orientation and the start point of the normal arrow.
 */
using HelixToolkit.Wpf;
using Ralvenia.Common.Core.Util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Xml;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers.Features
{
    public class Surface
    {
        public const string DefaultFileExtension = ".surface";

        public GplVector Normal { get; set; }
        /// <summary>
        /// Both properties return a fresh copy on every read, so callers cannot change the stored
        /// lists through them.
        /// </summary>
        public GplVector[] Vertexes => vertexes.ToArray();
        public GplVector[] Triangles => triangles.ToArray();

        private readonly List<GplVector> vertexes;
        /// <summary>
        /// Each entry holds the T1, T2 and T3 indices of a face as X, Y and Z, counted from 1.
        /// </summary>
        private readonly List<GplVector> triangles;

        /// <summary>
        /// Elements are matched by name wherever they appear. Normal, vertex and face elements that
        /// come before the first surface element are dropped. A later normal replaces an earlier
        /// one for the same surface.
        /// </summary>
        public static Surface[] LoadSurfaces(string filePath)
        {
            var surfaces = new List<Surface>();
            Surface lastSurface = null;

            using (var xmlReader = XmlReader.Create(filePath))
            {
                while (xmlReader.Read())
                {
                    if (xmlReader.IsStartElement())
                    {
                        var currentName = xmlReader.Name;

                        switch (currentName)
                        {
                            case "surface":
                                lastSurface = new Surface();
                                surfaces.Add(lastSurface);
                                break;

                            case "normal":
                                // Parsed with the invariant culture, so the file's decimal
                                // separator is read the same on every machine.
                                var normalX = double.Parse(xmlReader.GetAttribute("X"), CultureInfo.InvariantCulture);
                                var normalY = double.Parse(xmlReader.GetAttribute("Y"), CultureInfo.InvariantCulture);
                                var normalZ = double.Parse(xmlReader.GetAttribute("Z"), CultureInfo.InvariantCulture);
                                var normal = new GplVector(normalX, normalY, normalZ);
                                if (lastSurface != null)
                                {
                                    lastSurface.Normal = normal;
                                }
                                break;

                            case "vertex":
                                var vertexX = double.Parse(xmlReader.GetAttribute("X"), CultureInfo.InvariantCulture);
                                var vertexY = double.Parse(xmlReader.GetAttribute("Y"), CultureInfo.InvariantCulture);
                                var vertexZ = double.Parse(xmlReader.GetAttribute("Z"), CultureInfo.InvariantCulture);
                                var vertex = new GplVector(vertexX, vertexY, vertexZ);
                                lastSurface?.vertexes.Add(vertex);
                                break;

                            case "face":
                                // Indices are stored as read; TryCreateMesh and Centroid check
                                // them against the vertex count.
                                var vertex1 = int.Parse(xmlReader.GetAttribute("T1"));
                                var vertex2 = int.Parse(xmlReader.GetAttribute("T2"));
                                var vertex3 = int.Parse(xmlReader.GetAttribute("T3"));
                                var triangle = new GplVector(vertex1, vertex2, vertex3);
                                lastSurface?.triangles.Add(triangle);                                
                                break;
                        }
                    }
                }
            }

            // The object centre is the middle of the bounding box of the surface centroids. With
            // no surfaces an empty array is returned.
            if (surfaces.Count == 0)
            {
                return surfaces.ToArray();
            }

            // Only reached with at least one surface, which CalculateAverageCenter needs because
            // Min and Max throw on an empty sequence.
            var objectCenter = CalculateAverageCenter(surfaces);

            foreach (var surface in surfaces)
            {
                CheckSurfaceNormal(surface, objectCenter);
            }

            return surfaces.ToArray();
        }

        /// <summary>
        /// Flips the normal when it points back toward the object centre. With the centre at
        /// (0,0,0), a centroid at (0,0,5) and the normal (0,0,-1), the dot product is -1, so the
        /// normal becomes (0,0,1). A surface whose centroid equals the centre has no direction to
        /// compare against and keeps its normal.
        /// </summary>
        private static void CheckSurfaceNormal(Surface surface, GplVector objectCenter)
        {
            var surfaceCentroid = surface.Centroid;
            var viewVectorSurface = surfaceCentroid - objectCenter;

            if (viewVectorSurface.Length == 0)
            {
                return;
            }

            var viewDirection = viewVectorSurface.Normalize();
            var normal = surface.Normal;

            var pointsInward = normal.DotProduct(viewDirection) < 0;

            if (pointsInward)
            {
                surface.Normal = normal * -1;
            }
        }

        /// <summary>
        /// Returns the midpoint of the bounding box of all surface centroids, not their mean. For
        /// example, centroids (0,0,0), (2,0,0) and (10,4,0) give (5,2,0).
        /// </summary>
        private static GplVector CalculateAverageCenter(List<Surface> list)
        {
            var centroids = new List<GplVector>();

            foreach (var surface in list)
            {
                centroids.Add(surface.Centroid);
            }

            var xMin = centroids.Min(c => c.X);
            var xMax = centroids.Max(c => c.X);

            var yMin = centroids.Min(c => c.Y);
            var yMax = centroids.Max(c => c.Y);

            var zMin = centroids.Min(c => c.Z);
            var zMax = centroids.Max(c => c.Z);

            return new GplVector((xMin + xMax) / 2, (yMin + yMax) / 2, (zMin + zMax) / 2);
        }

        /// <summary>
        /// Puts every vertex into Positions, then adds one triangle per face. Any face with an
        /// index outside 1 to the vertex count makes the whole call return false with mesh null.
        /// With three vertices, the face (1, 2, 4) gives v3 = 3, so the call fails.
        /// </summary>
        public static bool TryCreateMesh(Surface surface, out MeshGeometry3D mesh)
        {
            mesh = null;

            var builder = new MeshBuilder(false, false, false);
            var globalVetexes = new List<Point3D>();

            foreach (var vertex in surface.Vertexes)
            {
                var point = new Point3D(vertex.X, vertex.Y, vertex.Z);
                globalVetexes.Add(point);

                // Add for building feature vertexes mesh
                builder.Positions.Add(point);
            }

            var hasAllTriangles = true;

            foreach (var triangle in surface.Triangles)
            {
                var v1 = (int)triangle.X - 1;
                var v2 = (int)triangle.Y - 1;
                var v3 = (int)triangle.Z - 1;

                if (v1 < 0 || v1 > globalVetexes.Count - 1 ||
                    v2 < 0 || v2 > globalVetexes.Count - 1 ||
                    v3 < 0 || v3 > globalVetexes.Count - 1)
                {
                    hasAllTriangles = false;
                    break;
                }

                builder.AddTriangle(globalVetexes[v1], globalVetexes[v2], globalVetexes[v3]);
            }

            if (!hasAllTriangles)
            {
                return false;
            }

            mesh = builder.ToMesh();
            return true;
        }

        /// <summary>
        /// Draws an arrow from the centroid to the position of a transform built from three parts:
        /// a move to the centroid, the rotation derived from the normal, and a 100-unit step along
        /// Z. The arrow has head length 3 and 18 sides, and the method always returns true.
        /// </summary>
        public static bool TryCreateNormalVector(Surface surface, double diameter, out MeshGeometry3D mesh)
        {
            mesh = null;

            var normal = surface.Normal;
            var rotation = GplTransform.FromNormalVector(normal);

            var center = surface.Centroid;
            var transform = new GplTransform(center.X, center.Y, center.Z) * rotation * new GplTransform(0, 0, 100);

            var builder = new MeshBuilder(false, false, false);
            var start = new Point3D(center.X, center.Y, center.Z);
            var end = new Point3D(transform.X, transform.Y, transform.Z);

            builder.AddArrow(start, end, diameter, 3, 18);

            mesh = builder.ToMesh();
            return true;
        }

        /// <summary>
        /// Recomputed on each read. Only vertices used by faces with valid indices count; faces
        /// with bad indices are skipped rather than failing. The result is the middle of those
        /// vertices' bounding box, so a face on (0,0,0), (4,0,0) and (0,2,0) gives (2,1,0). With no
        /// valid face a default GplVector is returned.
        /// </summary>
        public GplVector Centroid
        {
            get
            {
                var globalVetexes = new List<Point3D>();

                foreach (var vertex in Vertexes)
                {
                    var globalVetex = new Point3D(vertex.X, vertex.Y, vertex.Z);
                    globalVetexes.Add(globalVetex);
                }

                var verteces = new List<GplVector>();

                foreach (var triangle in triangles)
                {
                    var v1 = (int)triangle.X - 1;
                    var v2 = (int)triangle.Y - 1;
                    var v3 = (int)triangle.Z - 1;

                    if (v1 >= 0 && v1 <= globalVetexes.Count - 1 &&
                        v2 >= 0 && v2 <= globalVetexes.Count - 1 &&
                        v3 >= 0 && v3 <= globalVetexes.Count - 1)
                    {
                        var p1 = globalVetexes[v1];
                        var p2 = globalVetexes[v2];
                        var p3 = globalVetexes[v3];

                        verteces.Add(new GplVector(p1.X, p1.Y, p1.Z));
                        verteces.Add(new GplVector(p2.X, p2.Y, p2.Z));
                        verteces.Add(new GplVector(p3.X, p3.Y, p3.Z));
                    }
                }
                

                if (verteces.Count == 0)
                {
                    return new GplVector();
                }

                var xMin = verteces.Min(p => p.X);
                var xMax = verteces.Max(p => p.X);

                var yMin = verteces.Min(p => p.Y);
                var yMax = verteces.Max(p => p.Y);

                var zMin = verteces.Min(p => p.Z);
                var zMax = verteces.Max(p => p.Z);

                return new GplVector((xMin + xMax) / 2, (yMin + yMax) / 2, (zMin + zMax) / 2);
            }
        }

        public Surface()
        {
            Normal = new GplVector();
            vertexes = new List<GplVector>();
            triangles = new List<GplVector>();
        }

        /// <summary>
        /// Looks for a face whose three vertices match the given points in the same order, each
        /// within 0.001 per axis, and stops at the first match. The same triangle given starting
        /// from another corner does not match.
        /// </summary>
        public bool DoesContain(Point3D vertex1, Point3D vertex2, Point3D vertex3)
        {
            var contains = false;

            for (var i = 0; i < triangles.Count; i++)
            {
                var v1 = Vertexes[(int)triangles[i].X - 1];
                var v2 = Vertexes[(int)triangles[i].Y - 1];
                var v3 = Vertexes[(int)triangles[i].Z - 1];
                
                contains = DoesMatch(v1, vertex1) && DoesMatch(v2, vertex2) && DoesMatch(v3, vertex3);

                if (contains)
                {
                    break;
                }
            }

            return contains;
        }

        /// <summary>
        /// Per-axis box test with strict comparisons, so a difference of exactly 0.001 on any axis
        /// is not a match.
        /// </summary>
        private bool DoesMatch(GplVector vector, Point3D point)
        {
            var dx = Math.Abs(vector.X - point.X);
            var dy = Math.Abs(vector.Y - point.Y);
            var dz = Math.Abs(vector.Z - point.Z);

            var delta = 0.001;
            return dx < delta && dy < delta && dz < delta;
        }
    }
}

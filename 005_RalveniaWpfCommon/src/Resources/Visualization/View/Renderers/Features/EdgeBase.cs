using Ralvenia.Common.Core.Util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Xml;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers.Features
{
    /// <summary>
    /// Base for edge outlines read from ".edge" XML files; subclasses are chosen by the numeric
    /// "type" attribute in LoadEdge.
    /// </summary>
    public abstract class EdgeBase
    {
        protected const double EdgeThickness = 1;
        /// <summary>
        /// Distance below which a point counts as near an edge point, in the same units as the
        /// points.
        /// </summary>
        protected const double HoverTolerance = 2;

        public const String DefaultFileExtension = ".edge";

        // ----- Properties
        public EdgeType Configuration { get; private set; }
        /// <summary>
        /// Subclasses supply this; the helper below gives the centre of the axis-aligned bounding
        /// box, not the mean of the points.
        /// </summary>
        public abstract GplVector Centroid { get; }

        // ----- Construction/Destruction
        public EdgeBase(EdgeType edgeType)
        {
            this.Configuration = edgeType;
        }

        // ----- Evaluation
        public virtual bool IsClose(GplVector point)
        {
            return false;
        }

        // ----- Conversion
        public virtual bool TryCreateMesh(out MeshGeometry3D mesh)
        {
            mesh = null;
            return false;
        }

        // ----- Method
        protected static bool CompareWithPoints(GplVector point, GplVector[] points)
        {
            // The loop does not stop at the first hit, so every point is always tested; an empty
            // array gives false.
            bool isClose = false;
            foreach (var p in points)
            {
                GplVector d = p - point;
                if (d.Length < HoverTolerance)
                {
                    isClose = true;
                }
            }
            return isClose;
        }
        protected static GplVector CalculateCentroid(GplVector[] points)
        {
            // Throws on an empty array. Example: points (0,0,0) and (4,2,6) give (2,1,3).
            double xmin = points.Min(p => p.X);
            double xmax = points.Max(p => p.X);
            double ymin = points.Min(p => p.Y);
            double ymax = points.Max(p => p.Y);
            double zmin = points.Min(p => p.Z);
            double zmax = points.Max(p => p.Z);
            return new GplVector((xmin + xmax) / 2, (ymin + ymax) / 2, (zmin + zmax) / 2);
        }




        /// <summary>
        /// Loads the edges from the given file.
        /// </summary>
        /// <param name="filePath">Path to the file to read the edges from.</param>
        public static EdgeBase[] LoadEdges(String filePath)
        {
            List<EdgeBase> edges = new List<EdgeBase>();

            using (XmlReader reader = XmlReader.Create(filePath))
            {
                while (reader.Read())
                {
                    // LoadEdge is called with the reader on the "edge" start element; it consumes
                    // the child nodes itself.
                    if (reader.IsStartElement() && reader.Name == "edge")
                    {
                        var edge = LoadEdge(reader);

                        // Edges whose children do not match the expected order are skipped rather
                        // than failing the whole file.
                        if (edge != null)
                        {
                            edges.Add(edge);
                        }
                    }
                }
            }

            return edges.ToArray();
        }

        /// <summary>
        /// Load a single edge from the given reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns>The edge if the read succeeded, <code>null</code> otherwise.</returns>
        public static EdgeBase LoadEdge(XmlReader reader)
        {
            EdgeBase edge = null;
            if (reader.Name == "edge")
            {
                // A missing "type" attribute or a non-integer value throws here. Any value other
                // than Line or Circle is read as an interpolated edge.
                EdgeType type = (EdgeType)Int32.Parse(reader.GetAttribute("type"));
                switch (type)
                {
                    case EdgeType.Line:
                        LineEdge line = new LineEdge();
                        if (EdgeBase.LoadEdge(reader, line))
                        {
                            edge = line;
                        }
                        break;
                    case EdgeType.Circle:
                        CircleEdge circle = new CircleEdge();
                        if (EdgeBase.LoadEdge(reader, circle))
                        {
                            edge = circle;
                        }
                        break;
                    default:
                        InterpolatedEdge interpolated = new InterpolatedEdge(type);
                        if (EdgeBase.LoadEdge(reader, interpolated))
                        {
                            edge = interpolated;
                        }
                        break;
                }
            }
            return edge;
        }

        /// <summary>
        /// Load a line edge from the given reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="edge">The line edge.</param>
        /// <returns><code>True</code> if the read succeeded, <code>False</code> otherwise.</returns>
        private static Boolean LoadEdge(XmlReader reader, LineEdge edge)
        {
            // Children must come in a fixed order: start then end. Only whitespace may sit between
            // them, so a comment or other node makes the read fail.
            if (!Advance(reader, "start"))
            {
                return false;
            }
            // Numbers are parsed with the invariant culture, so the file must use a dot as the
            // decimal separator.
            double x = Double.Parse(reader.GetAttribute("X"), CultureInfo.InvariantCulture);
            double y = Double.Parse(reader.GetAttribute("Y"), CultureInfo.InvariantCulture);
            double z = Double.Parse(reader.GetAttribute("Z"), CultureInfo.InvariantCulture);
            edge.Start = new GplVector(x, y, z);

            if (!Advance(reader, "end"))
            {
                return false;
            }
            x = Double.Parse(reader.GetAttribute("X"), CultureInfo.InvariantCulture);
            y = Double.Parse(reader.GetAttribute("Y"), CultureInfo.InvariantCulture);
            z = Double.Parse(reader.GetAttribute("Z"), CultureInfo.InvariantCulture);
            edge.End = new GplVector(x, y, z);

            return true;
        }

        /// <summary>
        /// Load a circle edge from the given reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="edge">The circle edge.</param>
        /// <returns><code>True</code> if the read succeeded, <code>False</code> otherwise.</returns>
        private static Boolean LoadEdge(XmlReader reader, CircleEdge edge)
        {
            // Circle children must come in the order center, radius, length, then at least one
            // point.
            if (!Advance(reader, "center"))
            {
                return false;
            }
            double x = Double.Parse(reader.GetAttribute("X"), CultureInfo.InvariantCulture);
            double y = Double.Parse(reader.GetAttribute("Y"), CultureInfo.InvariantCulture);
            double z = Double.Parse(reader.GetAttribute("Z"), CultureInfo.InvariantCulture);
            edge.Center = new GplVector(x, y, z);

            if (!Advance(reader, "radius"))
            {
                return false;
            }
            // Radius and length are read from a "Value" attribute, not X/Y/Z.
            edge.Radius = Double.Parse(reader.GetAttribute("Value"), CultureInfo.InvariantCulture);

            if (!Advance(reader, "length"))
            {
                return false;
            }
            edge.Length = Double.Parse(reader.GetAttribute("Value"), CultureInfo.InvariantCulture);

            GplVector[] points;
            if (!ReadInterpolatedPoints(reader, out points))
            {
                return false;
            }
            edge.Points = points;

            return true;
        }

        /// <summary>
        /// Load an interpolated edge from the given reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="edge">The interpolated edge.</param>
        /// <returns><code>True</code> if the read succeeded, <code>False</code> otherwise.</returns>
        private static Boolean LoadEdge(XmlReader reader, InterpolatedEdge edge)
        {
            GplVector[] points;
            if (!ReadInterpolatedPoints(reader, out points))
            {
                return false;
            }
            edge.Points = points;

            return true;
        }

        /// <summary>
        /// Read a list of interpolated points from the given reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="points">The read points.</param>
        /// <returns><code>True</code> if the read succeeded, <code>False</code> otherwise.</returns>
        private static Boolean ReadInterpolatedPoints(XmlReader reader, out GplVector[] points)
        {
            points = null;
            List<GplVector> pts = new List<GplVector>();
            // Reads consecutive "point" nodes until something else appears; the node that ends the
            // loop has already been consumed.
            for (var advance = Advance(reader, "point"); advance; advance = Advance(reader, "point"))
            {
                double x = Double.Parse(reader.GetAttribute("X"), CultureInfo.InvariantCulture);
                double y = Double.Parse(reader.GetAttribute("Y"), CultureInfo.InvariantCulture);
                double z = Double.Parse(reader.GetAttribute("Z"), CultureInfo.InvariantCulture);
                GplVector point = new GplVector(x, y, z);
                pts.Add(point);
            }
            // An edge with no points counts as a failed read.
            if (!pts.Any())
            {
                return false;
            }
            points = pts.ToArray();
            return true;
        }

        /// <summary>
        /// Advance the reader to the next node with the given name or fail otherwise.
        /// </summary>
        /// <param name="reader">The reader</param>
        /// <param name="name">The name of the target node.</param>
        /// <returns><code>True</code> if the read succeeded, <code>False</code> otherwise.</returns>
        private static Boolean Advance(XmlReader reader, String name)
        {
            // Always moves at least one node forward, so the current node is never matched against
            // the name.
            reader.Read();
            // End elements are not whitespace, so reaching one before the name also returns false.
            while (reader.Name != name)
            {
                if (reader.NodeType != XmlNodeType.Whitespace)
                {
                    return false;
                }
                reader.Read();
            }
            return true;
        }
    }
}

// Stand-in for Microsoft.Msagl.Drawing (graph model), with only the members this product's callers use.
// It holds nodes, edges and their looks; it lays nothing out, and it neither writes nor reads a saved layout (a read gives an empty graph).
using System.Collections.Generic;
using System.IO;
using Microsoft.Msagl.Core.Layout;
using Microsoft.Msagl.Layout.Layered;
using Point = Microsoft.Msagl.Core.Geometry.Point;

namespace Microsoft.Msagl.Drawing
{
    public struct Color
    {
        public Color(byte a, byte r, byte g, byte b) { A = a; R = r; G = g; B = b; }
        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public static Color Black => new Color(255, 0, 0, 0);
        public static Color Blue => new Color(255, 0, 0, 255);
        public static Color GreenYellow => new Color(255, 173, 255, 47);
        public static Color LightBlue => new Color(255, 173, 216, 230);
        public static Color LightGreen => new Color(255, 144, 238, 144);
        public static Color LightPink => new Color(255, 255, 182, 193);
        public static Color Orange => new Color(255, 255, 165, 0);
        public static Color PeachPuff => new Color(255, 255, 218, 185);
        public static Color Red => new Color(255, 255, 0, 0);
        public static Color Transparent => new Color(0, 255, 255, 255);
    }

    public enum Shape { Box, Mdiamond }

    public class NodeAttr
    {
        public Shape Shape { get; set; }
        public Color FillColor { get; set; }
        public Color Color { get; set; } = Color.Black;
        public double LineWidth { get; set; } = 1;
        public int LabelMargin { get; set; } = 1;
    }

    public class EdgeAttr { public Color Color { get; set; } = Color.Black; }

    public class GraphAttr { public Color BackgroundColor { get; set; } }

    public class Node
    {
        internal readonly List<Edge> edges = new List<Edge>();
        public Node(string id) { Id = id; LabelText = id; }
        public string Id { get; }
        public string LabelText { get; set; }
        public NodeAttr Attr { get; } = new NodeAttr();
        public Point Pos { get; set; }
        public IEnumerable<Edge> Edges => edges;
    }

    public class Edge
    {
        public Edge(Node source, Node target) { SourceNode = source; TargetNode = target; }
        public Node SourceNode { get; }
        public Node TargetNode { get; }
        public string Source => SourceNode.Id;
        public string Target => TargetNode.Id;
        public EdgeAttr Attr { get; } = new EdgeAttr();
    }

    public class Graph
    {
        private readonly List<Node> nodes = new List<Node>();
        private readonly List<Edge> edges = new List<Edge>();
        public GraphAttr Attr { get; } = new GraphAttr();
        public LayoutAlgorithmSettings LayoutAlgorithmSettings { get; set; } = new SugiyamaLayoutSettings();
        public GeometryGraph GeometryGraph { get; set; }
        public IEnumerable<Node> Nodes => nodes;
        public IEnumerable<Edge> Edges => edges;
        public void AddNode(Node node) { if (!nodes.Contains(node)) nodes.Add(node); }
        public void RemoveNode(Node node) { foreach (var e in node.edges.ToArray()) RemoveEdge(e); nodes.Remove(node); }
        public void RemoveEdge(Edge edge) { edges.Remove(edge); edge.SourceNode.edges.Remove(edge); edge.TargetNode.edges.Remove(edge); }
        public void WriteToStream(Stream stream) { }
        public static Graph ReadGraphFromStream(Stream stream) => new Graph();

        // Nodes are found by id and made when missing.
        public Edge AddEdge(string source, string target)
        {
            Node Get(string id) { var n = nodes.Find(x => x.Id == id); if (n == null) AddNode(n = new Node(id)); return n; }
            var edge = new Edge(Get(source), Get(target));
            edges.Add(edge); edge.SourceNode.edges.Add(edge);
            if (edge.TargetNode != edge.SourceNode) edge.TargetNode.edges.Add(edge);
            return edge;
        }
    }
}

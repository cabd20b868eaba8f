// Stand-in for Microsoft.Msagl.WpfGraphControl's GraphViewer, with only the members this product's callers use.
// It holds the graph and an empty canvas and raises the canvas's mouse events; it lays out, draws and drags nothing, so no object is ever under the mouse.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Msagl.Drawing;
using MsaglPoint = Microsoft.Msagl.Core.Geometry.Point;

namespace Microsoft.Msagl.WpfGraphControl
{
    public class GraphViewer
    {
        private sealed class ViewerNode : IViewerNode { public Node Node { get; set; } }
        private sealed class ViewerEdge : IViewerEdge { public Edge Edge { get; set; } }

        public GraphViewer()
        {
            GraphCanvas.MouseDown += (s, e) => MouseDown?.Invoke(this, Args(e));
            GraphCanvas.MouseUp += (s, e) => MouseUp?.Invoke(this, Args(e));
        }

        public event EventHandler<MsaglMouseEventArgs> MouseDown;
        public event EventHandler<MsaglMouseEventArgs> MouseUp;
        public Canvas GraphCanvas { get; } = new Canvas();
        public LayoutEditor LayoutEditor { get; } = new LayoutEditor();
        public Graph Graph { get; set; }
        public bool NeedToCalculateLayout { get; set; } = true;
        public bool LayoutEditingEnabled { get; set; } = true;
        public IViewerObject ObjectUnderMouseCursor => null;
        public IEnumerable<IViewerObject> Entities => Array.Empty<IViewerObject>();
        public void BindToPanel(Panel panel) => panel.Children.Add(GraphCanvas);
        public void SetInitialTransform() { }
        public IViewerNode CreateIViewerNode(Node node, MsaglPoint center, object visualElement) { node.Pos = center; Graph.AddNode(node); return new ViewerNode { Node = node }; }
        public IViewerEdge RouteEdge(Edge edge) => new ViewerEdge { Edge = edge };
        /// <summary>
        /// These leave the graph untouched here, while the library's viewer also adds or removes
        /// the edge or node in its graph.
        /// </summary>
        public void AddEdge(IViewerEdge edge, bool registerForUndo) { }
        public void RemoveEdge(IViewerEdge edge, bool registerForUndo) { }
        public void RemoveNode(IViewerNode node, bool registerForUndo) { }
        public void UnregisterLabelCreator(Node node) { }
        private static MsaglMouseEventArgs Args(MouseButtonEventArgs e) => new MsaglMouseEventArgs(e.LeftButton == MouseButtonState.Pressed, e.ClickCount);
    }
}

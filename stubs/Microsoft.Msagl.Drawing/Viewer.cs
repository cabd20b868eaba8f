// Stand-in for Microsoft.Msagl.Drawing's viewer interfaces, with only the members this product's callers use.
using System;

namespace Microsoft.Msagl.Drawing
{
    public interface IViewerObject { }

    public interface IViewerNode : IViewerObject { Node Node { get; } }

    public interface IViewerEdge : IViewerObject { Edge Edge { get; } }

    public class MsaglMouseEventArgs : EventArgs
    {
        public MsaglMouseEventArgs(bool leftButtonIsPressed, int clicks) { LeftButtonIsPressed = leftButtonIsPressed; Clicks = clicks; }
        public bool LeftButtonIsPressed { get; }
        public int Clicks { get; }
    }

    // No layout is edited, so no change is ever reported.
    public class LayoutEditor
    {
        public Action<IViewerObject> DecorateObjectForDragging { get; set; }
        public Action<IViewerObject> RemoveObjDraggingDecorations { get; set; }
        public void AttachLayoutChangeEvent(IViewerObject obj) { }
    }
}

namespace Ralvenia.Common.Core.Drawing.Primitives.Visuals
{
    /// <summary>
    /// A box with the extents DX, DY, DZ in mm.
    /// </summary>
    public class BoxVisualObject : VisualObjectBase
    {
        /// <summary>
        /// Extents in mm along the object's own axes.
        /// </summary>
        private double dx, dy, dz;
        private VisualColor color = VisualColor.Default;
        private bool canResizeX, canResizeY, canResizeZ;

        public BoxVisualObject(int order = 0)
            : base(order)
        {
        }

        public double DX { get => dx; set => UpdateValue(value, ref dx); }

        public double DY { get => dy; set => UpdateValue(value, ref dy); }

        public double DZ { get => dz; set => UpdateValue(value, ref dz); }

        public VisualColor Color { get => color; set => UpdateValue(value, ref color); }

        /// <summary>
        /// The CanResize flags are not checked by these setters: DX can be set whatever CanResizeX
        /// says.
        /// </summary>
        public bool CanResizeX { get => canResizeX; set => UpdateValue(value, ref canResizeX); }

        public bool CanResizeY { get => canResizeY; set => UpdateValue(value, ref canResizeY); }

        public bool CanResizeZ { get => canResizeZ; set => UpdateValue(value, ref canResizeZ); }
    }
}

namespace Ralvenia.Common.Core.Drawing.Primitives.Visuals
{
    /// <summary>
    /// A sphere around the object location, in mm.
    /// </summary>
    public class SphereVisualObject : VisualObjectBase
    {
        private double radius;
        private VisualColor color = VisualColor.Default;
        private bool canResizeRadius;

        public SphereVisualObject(int order = 0)
            : base(order)
        {
        }

        /// <summary>
        /// Radius in mm around the location; unlike the cylinder there is no Diameter alias.
        /// </summary>
        public double Radius { get => radius; set => UpdateValue(value, ref radius); }

        public VisualColor Color { get => color; set => UpdateValue(value, ref color); }

        /// <summary>
        /// Not checked by the Radius setter.
        /// </summary>
        public bool CanResizeRadius { get => canResizeRadius; set => UpdateValue(value, ref canResizeRadius); }
    }
}

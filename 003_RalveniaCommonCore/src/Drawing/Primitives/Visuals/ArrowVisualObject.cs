namespace Ralvenia.Common.Core.Drawing.Primitives.Visuals
{
    /// <summary>
    /// An arrow along the X axis of its location, in mm.
    /// </summary>
    public class ArrowVisualObject : VisualObjectBase
    {
        /// <summary>
        /// Lengths in mm along the X axis of the location.
        /// </summary>
        private double totalLength, headLength, diameter;
        private VisualColor color = VisualColor.Default;

        public ArrowVisualObject(int order = 0)
            : base(order)
        {
        }

        /// <summary>
        /// Setters go through UpdateValue, so bound views are told of the change.
        /// </summary>
        public double TotalLength { get => totalLength; set => UpdateValue(value, ref totalLength); }

        public double HeadLength { get => headLength; set => UpdateValue(value, ref headLength); }

        public double Diameter { get => diameter; set => UpdateValue(value, ref diameter); }

        public VisualColor Color { get => color; set => UpdateValue(value, ref color); }
    }
}

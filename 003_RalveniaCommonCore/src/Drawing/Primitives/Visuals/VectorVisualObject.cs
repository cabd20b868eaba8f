using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Core.Drawing.Primitives.Visuals
{
    /// <summary>
    /// An arrow from StartPoint to EndPoint, in mm. Diameter is twice Radius.
    /// </summary>
    public class VectorVisualObject : VisualObjectBase
    {
        /// <summary>
        /// Both points start as zero vectors so neither is ever null by default.
        /// </summary>
        private GplVector startPoint = new GplVector(), endPoint = new GplVector();
        private double headLength, radius;
        private VisualColor color = VisualColor.Default;

        public VectorVisualObject(int order = 0)
            : base(order)
        {
        }

        /// <summary>
        /// GplVector is mutable: changing X on the held instance bypasses this setter and raises
        /// nothing, so assign a new vector.
        /// </summary>
        public GplVector StartPoint { get => startPoint; set => UpdateValue(value, ref startPoint); }

        public GplVector EndPoint { get => endPoint; set => UpdateValue(value, ref endPoint); }

        public double HeadLength { get => headLength; set => UpdateValue(value, ref headLength); }

        public double Radius
        {
            get => radius;
            set
            {
                if (UpdateValue(value, ref radius))
                {
                    // Diameter is derived from Radius, so its change is raised here, only when
                    // Radius actually changed.
                    OnPropertyChanged(nameof(Diameter));
                }
            }
        }

        /// <summary>
        /// Setting Diameter to 4 stores Radius 2.
        /// </summary>
        public double Diameter { get => 2 * Radius; set => Radius = value / 2; }

        public VisualColor Color { get => color; set => UpdateValue(value, ref color); }
    }
}

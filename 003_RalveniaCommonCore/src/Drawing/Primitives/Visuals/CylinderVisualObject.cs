namespace Ralvenia.Common.Core.Drawing.Primitives.Visuals
{
    /// <summary>
    /// A cylinder of the given Length along its Z axis, in mm. Diameter is twice Radius.
    /// </summary>
    public class CylinderVisualObject : VisualObjectBase
    {
        private double length, radius;
        private VisualColor color = VisualColor.Default;
        private bool canResizeLength, canResizeRadius;

        public CylinderVisualObject(int order = 0)
            : base(order)
        {
        }

        public double Length { get => length; set => UpdateValue(value, ref length); }

        public double Radius
        {
            get => radius;
            set
            {
                // Diameter has no field of its own, so its change is raised here, only when
                // UpdateValue reports that Radius changed.
                if (UpdateValue(value, ref radius))
                {
                    OnPropertyChanged(nameof(Diameter));
                }
            }
        }

        /// <summary>
        /// Setting Diameter to 10 stores Radius 5 and raises both notifications through the Radius
        /// setter.
        /// </summary>
        public double Diameter { get => 2 * Radius; set => Radius = value / 2; }

        public VisualColor Color { get => color; set => UpdateValue(value, ref color); }

        /// <summary>
        /// Flags only; the Length and Radius setters do not consult them.
        /// </summary>
        public bool CanResizeLength { get => canResizeLength; set => UpdateValue(value, ref canResizeLength); }

        public bool CanResizeRadius { get => canResizeRadius; set => UpdateValue(value, ref canResizeRadius); }
    }
}

namespace Ralvenia.Common.Core.Drawing.Primitives.Visuals
{
    /// <summary>
    /// The X, Y and Z arrows of a frame at its location, in mm. Diameter is twice Radius.
    /// </summary>
    public class AxisVisualObject : VisualObjectBase
    {
        private double totalLength, headLength, radius;

        public AxisVisualObject(int order = 0)
            : base(order)
        {
        }

        public double TotalLength { get => totalLength; set => UpdateValue(value, ref totalLength); }

        public double HeadLength { get => headLength; set => UpdateValue(value, ref headLength); }

        public double Radius
        {
            get => radius;
            set
            {
                if (UpdateValue(value, ref radius))
                {
                    OnPropertyChanged(nameof(Diameter));
                }
            }
        }

        public double Diameter => 2 * Radius;
    }
}

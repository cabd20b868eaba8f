namespace Ralvenia.Common.Core.Drawing.Primitives.Visuals
{
    /// <summary>
    /// The ring handles that turn a selected object about the axes that may be used. The
    /// diameters are in mm.
    /// </summary>
    public class RotationVisualObject : VisualObjectBase
    {
        private bool canRotateX, canRotateY, canRotateZ;
        private double rotationAxisInnerDiameter, rotationAxisOuterDiameter;

        public RotationVisualObject(int order = 0)
            : base(order)
        {
        }

        public bool CanRotateX { get => canRotateX; set => UpdateValue(value, ref canRotateX); }

        public bool CanRotateY { get => canRotateY; set => UpdateValue(value, ref canRotateY); }

        public bool CanRotateZ { get => canRotateZ; set => UpdateValue(value, ref canRotateZ); }

        public double RotationAxisInnerDiameter { get => rotationAxisInnerDiameter; set => UpdateValue(value, ref rotationAxisInnerDiameter); }

        public double RotationAxisOuterDiameter { get => rotationAxisOuterDiameter; set => UpdateValue(value, ref rotationAxisOuterDiameter); }
    }
}

namespace Ralvenia.Common.Core.Drawing.Primitives.Visuals
{
    /// <summary>
    /// The handles that move a selected object: one arrow per axis that may be used, and a
    /// square for moving in the XY plane. The lengths are in mm.
    /// </summary>
    public class TranslationVisualObject : VisualObjectBase
    {
        private bool canTranslateX, canTranslateY, canTranslateZ, canTranslateXY;
        private double translationXAxesLength, translationYAxesLength, translationZAxesLength;

        public TranslationVisualObject(int order = 0)
            : base(order)
        {
        }

        public bool CanTranslateX { get => canTranslateX; set => UpdateValue(value, ref canTranslateX); }

        public bool CanTranslateY { get => canTranslateY; set => UpdateValue(value, ref canTranslateY); }

        public bool CanTranslateZ { get => canTranslateZ; set => UpdateValue(value, ref canTranslateZ); }

        public bool CanTranslateXY { get => canTranslateXY; set => UpdateValue(value, ref canTranslateXY); }

        public double TranslationXAxesLength { get => translationXAxesLength; set => UpdateValue(value, ref translationXAxesLength); }

        public double TranslationYAxesLength { get => translationYAxesLength; set => UpdateValue(value, ref translationYAxesLength); }

        public double TranslationZAxesLength { get => translationZAxesLength; set => UpdateValue(value, ref translationZAxesLength); }
    }
}

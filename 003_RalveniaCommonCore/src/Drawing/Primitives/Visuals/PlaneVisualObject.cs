using System;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Core.Drawing.Primitives.Visuals
{
    /// <summary>
    /// A DX by DY rectangle in the XY plane of its location, in mm, filled with PlaneColor and
    /// outlined with Color. Points are marks drawn on the plane, relative to its location.
    /// </summary>
    public class PlaneVisualObject : VisualObjectBase
    {
        private double dx, dy;
        private VisualColor color = VisualColor.Default, planeColor = VisualColor.Default;
        private GplTransform[] points = Array.Empty<GplTransform>();

        public PlaneVisualObject(int order = 0)
            : base(order)
        {
        }

        public double DX { get => dx; set => UpdateValue(value, ref dx); }

        public double DY { get => dy; set => UpdateValue(value, ref dy); }

        public VisualColor Color { get => color; set => UpdateValue(value, ref color); }

        public VisualColor PlaneColor { get => planeColor; set => UpdateValue(value, ref planeColor); }

        public GplTransform[] Points { get => points; set => UpdateValue(value, ref points); }
    }
}

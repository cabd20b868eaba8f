/*
 * Supplies two WPF pieces for drawing vision markers: a one-way converter that turns a
 * DisplayColor value into a stock brush, and a Shape that draws a circular arc from a center,
 * radius, orientation angle and search angle. The Arc's five dependency properties are all
 * registered to affect measure and render, so changing any of them triggers a redraw. Each time
 * WPF reads DefiningGeometry, the one PathGeometry the Arc owns is rebuilt from the current
 * property values, with its end points computed by MarkerBase.CalculateEndPoint.
 */
using Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Ralvenia.Wpf.Common.Vision.Views.ImageDisplay
{
    class DisplayColorToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing assumes the bound value is a DisplayColor; a null or other type throws here
            // rather than falling back to a colour.
            DisplayColor color = (DisplayColor)value;
            Brush brush = Brushes.Gold;

            switch ( color )
            {
                // Values with no case of their own share the Gold branch, so any unlisted
                // DisplayColor still renders visibly.
                default:
                case DisplayColor.Gold:
                    brush = Brushes.Gold;
                    break;

                case DisplayColor.Blue:
                    brush = Brushes.Blue;
                    break;

                case DisplayColor.Violet:
                    brush = Brushes.Violet;
                    break;

                case DisplayColor.Red:
                    brush = Brushes.Red;
                    break;

                case DisplayColor.Black:
                    brush = Brushes.Black;
                    break;

                case DisplayColor.White:
                    brush = Brushes.White;
                    break;
            }
            return brush;
        }

        /// <summary>
        /// Only source-to-target conversion exists, so bindings using this converter must be
        /// one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    class Arc : Shape
    {
        /// <summary>
        /// Each property defaults to 0.0, so an unconfigured Arc has zero radius and draws nothing
        /// visible.
        /// </summary>
        public static readonly DependencyProperty CenterXProperty = DependencyProperty.Register(
            "CenterX", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(0.0,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty CenterYProperty = DependencyProperty.Register(
            "CenterY", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(0.0,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register(
            "Radius", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(0.0,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register(
            "Angle", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(0.0,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty SearchAngleProperty = DependencyProperty.Register(
            "SearchAngle", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(0.0,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsRender));
        

        [TypeConverter(typeof(LengthConverter))]
        public double CenterX
        {
            get
            {
                return (double)GetValue(CenterXProperty);
            }
            set
            {
                SetValue(CenterXProperty, value);
            }
        }

        [TypeConverter(typeof(LengthConverter))]
        public double CenterY
        {
            get
            {
                return (double)GetValue(CenterYProperty);
            }
            set
            {
                SetValue(CenterYProperty, value);
            }
        }
        
        [TypeConverter(typeof(LengthConverter))]
        public double Radius
        {
            get
            {
                return (double)GetValue(RadiusProperty);
            }
            set
            {
                SetValue(RadiusProperty, value);
                // Width and Height follow the diameter only when Radius is assigned through this
                // CLR setter, e.g. Radius 10 gives a 20 by 20 element.
                Height = Radius * 2;
                Width = Radius * 2;
            }
        }

        [TypeConverter(typeof(LengthConverter))]
        public double Angle
        {
            get
            {
                return (double)GetValue(AngleProperty);
            }
            set
            {
                SetValue(AngleProperty, value);
            }
        }

        [TypeConverter(typeof(LengthConverter))]
        public double SearchAngle
        {
            get
            {
                return (double)GetValue(SearchAngleProperty);
            }
            set
            {
                SetValue(SearchAngleProperty, value);
            }
        }


        /// <summary>
        /// A single PathGeometry instance is kept for the Arc's lifetime and refilled in place
        /// rather than replaced.
        /// </summary>
        private readonly PathGeometry geometry;

        protected override Geometry DefiningGeometry
        {
            get
            {
                // Rebuilding on every read keeps the returned geometry in step with whatever
                // CenterX, CenterY, Radius, Angle and SearchAngle hold at that moment.
                UpdateGeometry();
                return geometry;
            }
        }

        public Arc()
        {
            geometry = new PathGeometry();
            // A bevel join avoids long spiky corners where the stroke meets itself at the arc
            // ends.
            StrokeLineJoin = PenLineJoin.Bevel;
        }

        private void UpdateGeometry()
        {
            // BeginInit and EndInit bracket the rebuild so the geometry changes are made as one
            // batch.
            BeginInit();

            // Clearing first ensures the geometry holds exactly one figure, not one per read.
            geometry.Figures.Clear();

            var figure = new PathFigure();
            double radius = Radius;
            // Equal X and Y radii make the segment a circular arc, not an elliptical one.
            Size size = new Size(radius, radius);   //no slant or rotation

            double arcSearchAngle = SearchAngle;
            if ( arcSearchAngle == 360 ) arcSearchAngle = 359.99;  // Designed angles in range [0, 360), setting to 360 degrees would result in no arc being drawn

            // The two end directions sit arcSpan either side of 180 minus Angle; e.g. SearchAngle
            // 90 and Angle 0 give arcSpan 135, endAngle 45 and startAngle 315, which are 90
            // degrees apart across the 180 side.
            var arcSpan = ( 360 - arcSearchAngle ) / 2;
            var endAngle = -Angle + 180 - arcSpan;
            var startAngle = -Angle + 180 + arcSpan;

            //image space has Y flipped and the arc is drawn counterclockwise, so start and end are swapped
            double x0, y0;
            MarkerBase.CalculateEndPoint(CenterX, CenterY, endAngle, radius, out x0, out y0);
            double x1, y1;
            MarkerBase.CalculateEndPoint(CenterX, CenterY, startAngle, radius, out x1, out y1);

            var startPoint = new Point(x0, y0);
            var endPoint = new Point(x1, y1);


            figure.StartPoint = startPoint;
            // With the sweep direction fixed, this flag picks the longer of the two arcs joining
            // the points, so a SearchAngle of 180 or more draws the long way round.
            var largeArc = ( arcSearchAngle >= 180 );
            // A rotation of 360 has no effect on a circle, and the final true makes the segment
            // stroked.
            var arcSegment = new ArcSegment(endPoint, size, 360, largeArc, SweepDirection.Counterclockwise, true);
            figure.Segments.Add(arcSegment);

            geometry.Figures.Add(figure);

            EndInit();
        }
    }
}

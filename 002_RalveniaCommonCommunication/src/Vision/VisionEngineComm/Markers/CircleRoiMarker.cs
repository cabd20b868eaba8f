/*
 * Keeps an on-screen circle marker in step with a vision tool's "xpos", "ypos", "width" (used as
 * the radius) and optional "relativetoolname" properties. The radius is carried as a second point,
 * SearchPosition, placed SearchRadius away from Origin along angle 0. After conversion to pixels,
 * the image radius is simply the distance between ImageOrigin and ImageSearchPosition. Tool
 * property changes reach the vision and image values through the change handler. Moves and drags
 * edit image points, are converted back to vision units, and reach the tool only in UpdateRoi,
 * which suspends the event subscriptions while it writes.
 */
namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;

    public class CircleRoiMarker : RoiMarkerBase
    {
        private readonly VisionToolInstanceProperty xProperty;
        private readonly VisionToolInstanceProperty yProperty;
        private readonly VisionToolInstanceProperty radiusProperty;
        private readonly VisionToolInstanceProperty relativeToProperty;

        /// <summary>
        /// Returns true only when x, y and the "width" property exist; a null relative-tool
        /// property does not fail the check.
        /// </summary>
        public static bool GetCircleRoiProperties(VisionToolInstance visionToolInstance, out VisionToolInstanceProperty x, out VisionToolInstanceProperty y, out VisionToolInstanceProperty radius, out VisionToolInstanceProperty relativeTo)
        {
            var props = visionToolInstance.Properties;
            x = props.FirstOrDefault(p => p.PropertyName == "xpos");
            y = props.FirstOrDefault(p => p.PropertyName == "ypos");
            radius = props.FirstOrDefault(p => p.PropertyName == "width");
            relativeTo = props.FirstOrDefault(p => p.PropertyName == "relativetoolname");
            return x != null && y != null && radius != null;
        }

        /// <summary>
        /// Valid unless a relative tool is named and found and its world position at (0, 0) comes
        /// back null.
        /// </summary>
        public override bool IsRoiValid
        {
            get
            {
                if (relativeToProperty == null)
                    return true;
                var relVisionTool = GetVisionTool(relativeToProperty.CurrentValueAsString);
                if (relVisionTool == null)
                    return true;
                return vsGetWorldPosition(relVisionTool, 0, 0) != null;
            }
        }

        public MarkerPoint ImageCoordinateOrigin { get; set; }
        public double ImageCoordinateOriginAngle { get; set; }
        public MarkerPoint CoordinateOrigin { get; set; }
        public double CoordinateOriginAngle { get; set; }
        public MarkerPoint ImageOrigin { get; set; }
        public MarkerPoint Origin { get; set; }

        /// <summary>
        /// The pixel radius is measured between the converted centre and edge points, not scaled
        /// directly.
        /// </summary>
        public double ImageSearchRadius { get; set; }
        public MarkerPoint ImageSearchPosition { get; set; }

        public double SearchRadius { get; set; }
        /// <summary>
        /// The edge point in vision units, rebuilt from Origin and SearchRadius on every
        /// vision-to-pixel pass so that the radius can travel through ConvertToPixel.
        /// </summary>
        public MarkerPoint SearchPosition { get; set; }

        public CircleRoiMarker(ILanguageService languageService, ILogService logService, Func<VisionToolInstance[]> visionToolInstanceFinder, VisionToolInstance visionToolInstance)
            : base(languageService, logService, visionToolInstanceFinder, visionToolInstance)
        {
            // setup based around properties
            GetCircleRoiProperties(visionToolInstance, out xProperty, out yProperty, out radiusProperty, out relativeToProperty);

            // listen to changes in the vision tool instance
            UpdatePropertyEventMonitoring(true);

            // calculate initial position
            GetVisionPosition(relativeToProperty, xProperty.CurrentValueAsSingle, yProperty.CurrentValueAsSingle, 0.0f, out var xPos, out var yPos, out var angle);

            // calculate coordinate origin
            InitializeCoordinateOrigin();

            // default values
            Origin = new MarkerPoint(xPos, yPos);
            SearchPosition = new MarkerPoint();
            // The radius comes straight from the property value, with no relative-tool conversion,
            // unlike the centre.
            SearchRadius = radiusProperty.CurrentValueAsSingle;
            ImageOrigin = new MarkerPoint();
            ImageCoordinateOrigin = new MarkerPoint();
            ImageCoordinateOriginAngle = 0.0;
            ImageSearchPosition = new MarkerPoint();
            ImageSearchRadius = 0.0;
        }

        /// <summary>
        /// Runs while CoordinateOrigin is still null, so a missing property, tool or world position
        /// falls back to (0, 0) with angle 0. Otherwise the angle comes from the relative tool's
        /// first result.
        /// </summary>
        private void InitializeCoordinateOrigin()
        {
            // calculate coordinate origin based on relativeTo
            if (relativeToProperty != null)
            {
                var relativeToVisionTool = GetVisionTool(relativeToProperty.CurrentValueAsString);
                if (relativeToVisionTool != null)
                {
                    var coordinateOrigin = vsGetWorldPosition(relativeToVisionTool, 0, 0);
                    if (coordinateOrigin != null)
                    {
                        CoordinateOrigin = new MarkerPoint(coordinateOrigin.X, coordinateOrigin.Y);
                        CoordinateOriginAngle = relativeToVisionTool.Results.First().ThetaPosition;
                    }
                }
            }

            // fall back to origin
            if (CoordinateOrigin == null)
            {
                CoordinateOrigin = new MarkerPoint(0.0, 0.0);
                CoordinateOriginAngle = 0.0;
            }
        }

        public override void AssociateCamera(RemoteCamera camera)
        {
            base.AssociateCamera(camera);
            ConvertFromVisionToPixel();
        }

        /// <summary>
        /// Image-side values are written into the existing instances. For example, with Origin (10,
        /// 5) and SearchRadius 3 the edge point lies 3 units from the centre along angle 0. If the
        /// conversion maps 1 mm to 20 pixels, ImageSearchRadius comes out as 60.
        /// </summary>
        private void ConvertFromVisionToPixel()
        {
            ConvertToPixel(CoordinateOrigin, ImageCoordinateOrigin);
            ImageCoordinateOriginAngle = CoordinateOriginAngle;

            ConvertToPixel(Origin, ImageOrigin);

            CalculateEndPoint(Origin, 0.0, SearchRadius, out var outerPoint);
            SearchPosition.X = outerPoint.X;
            SearchPosition.Y = outerPoint.Y;
            ConvertToPixel(SearchPosition, ImageSearchPosition);

            ImageSearchRadius = MarkerPoint.DistanceBetween(ImageSearchPosition, ImageOrigin);
        }

        /// <summary>
        /// The radius is recovered from point distances. A dragged edge point therefore changes
        /// SearchRadius, while a move that shifts both points leaves it unchanged.
        /// </summary>
        private void ConvertFromPixelToVision()
        {
            ConvertToMM(ImageCoordinateOrigin, CoordinateOrigin);
            CoordinateOriginAngle = ImageCoordinateOriginAngle;

            ConvertToMM(ImageOrigin, Origin);
            ConvertToMM(ImageSearchPosition, SearchPosition);
            SearchRadius = MarkerPoint.DistanceBetween(Origin, SearchPosition);
            ImageSearchRadius = MarkerPoint.DistanceBetween(ImageOrigin, ImageSearchPosition);
        }

        /// <summary>
        /// Adds or removes the handler on x, y and radius. Calls must be paired, or the handler is
        /// attached more than once.
        /// </summary>
        private void UpdatePropertyEventMonitoring(bool enable)
        {
            if (enable)
            {
                xProperty.PropertyChanged += VisionToolInstance_PropertyChanged;
                yProperty.PropertyChanged += VisionToolInstance_PropertyChanged;
                radiusProperty.PropertyChanged += VisionToolInstance_PropertyChanged;
            }
            else
            {
                xProperty.PropertyChanged -= VisionToolInstance_PropertyChanged;
                yProperty.PropertyChanged -= VisionToolInstance_PropertyChanged;
                radiusProperty.PropertyChanged -= VisionToolInstance_PropertyChanged;
            }
        }

        private void NotifyPropertyChanged()
        {
            OnPropertyChanged(nameof(ImageOrigin));
            OnPropertyChanged(nameof(ImageSearchPosition));
            OnPropertyChanged(nameof(ImageSearchRadius));
            OnPropertyChanged(nameof(ImageCoordinateOrigin));
        }

        /// <summary>
        /// The current Origin is converted back to tool coordinates at angle 0, and only the
        /// changed property replaces its component. A radius change sets SearchRadius directly and
        /// leaves the centre where it is. The vision-to-pixel pass then rebuilds the edge point
        /// from the new radius.
        /// </summary>
        private void VisionToolInstance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // start with current vision tool position
            var xPos = Origin.X;
            var yPos = Origin.Y;
            GetToolPosition(relativeToProperty, (float)xPos, (float)yPos, 0.0f, out var xTool, out var yTool, out var angleTool);

            // update that value that changed
            if (sender == xProperty)
                xTool = xProperty.CurrentValueAsSingle;
            if (sender == yProperty)
                yTool = yProperty.CurrentValueAsSingle;
            if (sender == radiusProperty)
                SearchRadius = radiusProperty.CurrentValueAsSingle;

            // compute roi position
            GetVisionPosition(relativeToProperty, xTool, yTool, angleTool, out var xVision, out var yVision, out var _);
            Origin.X = xVision;
            Origin.Y = yVision;

            ConvertFromVisionToPixel();
            NotifyPropertyChanged();
        }

        protected override void Dispose(bool disposing)
        {
            UpdatePropertyEventMonitoring(false);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only Center mode moves anything, shifting centre and edge together so the radius is
        /// kept. Other modes still convert back and notify.
        /// </summary>
        public override void Move(MoveMode mode, double dx, double dy)
        {
            if (mode == MoveMode.Center)
            {
                ImageOrigin.Shift(dx, dy);
                ImageSearchPosition.Shift(dx, dy);
            }
            ConvertFromPixelToVision();
            NotifyPropertyChanged();
        }

        /// <summary>
        /// Only the TopLeft handle resizes; any other mode just re-runs the conversion and
        /// notification.
        /// </summary>
        public override void Resize(ResizeMode mode, double dx, double dy)
        {
            if (mode == ResizeMode.TopLeft)
                UpdateRadiusViaDrag(dx, dy);
            ConvertFromPixelToVision();
            NotifyPropertyChanged();
        }

        /// <summary>
        /// Projects the dragged edge point onto the line from ImageOrigin through a point 10000
        /// pixels away along angle 0. The edge stays on that axis and only its distance from the
        /// centre, the radius, changes. For example, with the edge on that line, a drag moves it
        /// along the line by the part of the drag that points in the line's direction.
        /// </summary>
        private void UpdateRadiusViaDrag(double dx, double dy)
        {
            MarkerBase.CalculateEndPoint(ImageOrigin, 0.0, 10000.0, out var farPoint);

            // shift outer point
            var newPoint = new MarkerPoint(ImageSearchPosition.X + dx, ImageSearchPosition.Y + dy);

            // calculate closest point on line between origin and far point
            MarkerBase.CalculateClosestPointOnLine(ImageOrigin.X, ImageOrigin.Y, farPoint.X, farPoint.Y, newPoint.X, newPoint.Y, out var a, out var b);
            ImageSearchPosition.X = a;
            ImageSearchPosition.Y = b;
        }

        /// <summary>
        /// The centre is the rotation origin and the angle is always 0, which matches Rotate doing
        /// nothing.
        /// </summary>
        public override void GetRotationOrigin(RotationMode mode, out MarkerPoint origin, out double angle)
        {
            origin = ImageOrigin;
            angle = 0.0;
        }

        public override void Rotate(RotationMode mode, double angle)
        {
            // nothing to rotate
        }

        /// <summary>
        /// Monitoring is off while x, y and radius are written, so those writes do not re-enter the
        /// change handler. After the float write, the radius is re-read and converted again, so
        /// that ImageSearchRadius matches the value the tool now holds.
        /// </summary>
        public override void UpdateRoi(VisionToolInstance visionToolInstance)
        {
            UpdatePropertyEventMonitoring(false);
            ConvertFromPixelToVision();
            ConvertFromVisionToPixel();

            // convert coordinate
            var xPos = Origin.X;
            var yPos = Origin.Y;
            GetToolPosition(relativeToProperty, (float)xPos, (float)yPos, 0.0f, out var xTool, out var yTool, out var angleTool);

            // write values back to property
            xProperty.CurrentValueAsSingle = xTool;
            yProperty.CurrentValueAsSingle = yTool;
            radiusProperty.CurrentValueAsSingle = (float)SearchRadius;
            UpdatePropertyEventMonitoring(true);

            // refresh single value precision write
            SearchRadius = radiusProperty.CurrentValueAsSingle;
            ConvertFromVisionToPixel();
            NotifyPropertyChanged();
        }
    }
}

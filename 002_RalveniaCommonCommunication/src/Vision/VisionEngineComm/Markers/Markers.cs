/*
 * Provides on-screen markers that mirror vision tool settings: an arc-shaped annular search region
 * that can be dragged and rotated, and point and axis markers that only show a position. The arc
 * marker reads its geometry from named properties of a vision tool instance. It keeps a copy in
 * vision units (Origin, Angle, radii) and a pixel copy (the Image members), and converts between
 * them with the ConvertToPixel and ConvertToMM helpers once a camera is associated. Edits flow
 * both ways. A tool property change recomputes the vision values and then the pixel values, while
 * a drag or rotation changes pixel values and converts them back; UpdateRoi then writes the result
 * into the tool properties. Point and axis markers share a Scale value that starts at 1, and they
 * compute their pixel geometry in AssociateCamera.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers
{
    #region Region

    #region ArcAnnularRegion

    /// <summary>
    /// 
    /// </summary>
    public class ArcRoiMarker : RoiMarkerBase
    {
        #region Fields

        /// <summary>
        /// 
        /// </summary>
        private readonly VisionToolInstanceProperty xProperty;

        /// <summary>
        /// 
        /// </summary>
        private readonly VisionToolInstanceProperty yProperty;

        /// <summary>
        /// 
        /// </summary>
        private readonly VisionToolInstanceProperty angleProperty;

        /// <summary>
        /// 
        /// </summary>
        private readonly VisionToolInstanceProperty radiusProperty;

        /// <summary>
        /// 
        /// </summary>
        private readonly VisionToolInstanceProperty searchRadiusProperty;

        /// <summary>
        /// 
        /// </summary>
        private readonly VisionToolInstanceProperty angularSizeProperty;

        /// <summary>
        /// 
        /// </summary>
        private readonly VisionToolInstanceProperty relativeToProperty;

        #endregion Fields

        #region Methods

        /// <summary>
        /// 
        /// </summary>
        /// <param name="visionToolInstance"></param>
        /// <returns></returns>
        public static bool IsArcRoi(VisionToolInstance visionToolInstance)
        {
            // A tool counts as an arc region only when all six geometry properties exist; the
            // relative-tool property is optional, so a tool without it still qualifies.
            return GetArcRoiProperties(visionToolInstance, out _, out _, out _, out _, out _, out _, out _);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="visionToolInstance"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="angle"></param>
        /// <param name="radius"></param>
        /// <param name="searchRadius"></param>
        /// <param name="angularSize"></param>
        /// <param name="relativeTo"></param>
        /// <returns></returns>
        public static bool GetArcRoiProperties(VisionToolInstance visionToolInstance, out VisionToolInstanceProperty x, out VisionToolInstanceProperty y, out VisionToolInstanceProperty angle, out VisionToolInstanceProperty radius, out VisionToolInstanceProperty searchRadius, out VisionToolInstanceProperty angularSize, out VisionToolInstanceProperty relativeTo)
        {
            // Each lookup takes the first property whose name matches exactly and
            // case-sensitively, and yields null when none does; any later property with the same
            // name is ignored.
            ExtendedObservableCollection<VisionToolInstanceProperty> properties = visionToolInstance.Properties;
            x = properties.FirstOrDefault(p => p.PropertyName == "xpos");
            y = properties.FirstOrDefault(p => p.PropertyName == "ypos");
            angle = properties.FirstOrDefault(p => p.PropertyName == "angle");
            radius = properties.FirstOrDefault(p => p.PropertyName == "radius");
            searchRadius = properties.FirstOrDefault(p => p.PropertyName == "searchradiusrange");
            angularSize = properties.FirstOrDefault(p => p.PropertyName == "angularsize");
            // This may be null; every caller that uses relativeTo checks it or passes it on to
            // GetVisionPosition and GetToolPosition.
            relativeTo = properties.FirstOrDefault(p => p.PropertyName == "relativetoolname");

            // relativeTo is deliberately left out of the check, so a missing relative tool does
            // not stop a tool from being treated as an arc region.
            return x != null && y != null && angle != null && radius != null && searchRadius != null && angularSize != null;
        }

        #endregion Methods

        #region Constructors

        /// <summary>
        /// 
        /// </summary>
        public ArcRoiMarker(ILanguageService languageService, ILogService logService, Func<VisionToolInstance[]> visionToolInstanceFinder, VisionToolInstance visionToolInstance) : base(languageService, logService, visionToolInstanceFinder, visionToolInstance)
        {
            // The return value is not checked here, yet later lines dereference every geometry
            // property except relativeTo, so the instance is expected to have passed IsArcRoi
            // first.
            GetArcRoiProperties(visionToolInstance, out xProperty, out yProperty, out angleProperty, out radiusProperty, out searchRadiusProperty, out angularSizeProperty, out relativeToProperty);

            // Subscribing here routes later edits of the tool's properties to
            // VisionToolInstance_PropertyChanged; Dispose removes the same handlers again.
            UpdatePropertyEventMonitoring(true);

            // Turns the tool's stored x, y and angle into vision coordinates, going through the
            // relative tool when one is named; an absent angle property counts as 0.
            GetVisionPosition(relativeToProperty, xProperty.CurrentValueAsSingle, yProperty.CurrentValueAsSingle, angleProperty?.CurrentValueAsSingle ?? 0, out float x, out float y, out float a);

            // This must run before the first ConvertFromVisionToPixel, because that method
            // converts CoordinateOrigin as well.
            InitializeCoordinateOrigin();

            Origin = new MarkerPoint(x, y);
            Angle = a;

            // These points start empty, and ConvertFromVisionToPixel writes into these same
            // objects rather than replacing them, so references held elsewhere stay current.
            SearchCenterPosition = new MarkerPoint();
            SearchCenterRadius = radiusProperty.CurrentValueAsSingle;
            SearchMinPosition = new MarkerPoint();
            // The search range is split evenly around the center radius: for example, radius 50
            // and range 20 give a minimum of 40 and a maximum of 60.
            SearchMinRadius = SearchCenterRadius - searchRadiusProperty.CurrentValueAsSingle / 2;
            SearchMaxPosition = new MarkerPoint();
            SearchMaxRadius = SearchCenterRadius + searchRadiusProperty.CurrentValueAsSingle / 2;
            OpeningEnd1Position = new MarkerPoint();
            OpeningEnd2Position = new MarkerPoint();
            OpeningAngle = angularSizeProperty.CurrentValueAsSingle;

            // All pixel-side values start at zero and stay there until AssociateCamera supplies
            // the camera needed for the conversion.
            ImageOrigin = new MarkerPoint();
            ImageAngle = 0;
            ImageCoordinateOrigin = new MarkerPoint();
            ImageCoordinateOriginAngle = 0;
            ImageSearchCenterPosition = new MarkerPoint();
            ImageSearchCenterRadius = 0;
            ImageSearchMinPosition = new MarkerPoint();
            ImageSearchMinRadius = 0;
            ImageSearchMaxPosition = new MarkerPoint();
            ImageSearchMaxRadius = 0;
            ImageOpeningEnd1Position = new MarkerPoint();
            ImageOpeningEnd2Position = new MarkerPoint();
        }

        /// <summary>
        /// 
        /// </summary>
        private void InitializeCoordinateOrigin()
        {
            // Uses the world position of the relative tool's (0, 0) point as this marker's
            // coordinate origin, and the theta of that tool's first result as its angle.
            if (relativeToProperty != null)
            {
                VisionToolInstance relativeToTool = this.GetVisionTool(relativeToProperty.CurrentValueAsString);
                if (relativeToTool != null)
                {
                    MarkerPoint origin = vsGetWorldPosition(relativeToTool, 0, 0);
                    if (origin != null)
                    {
                        CoordinateOrigin = new MarkerPoint(origin.X, origin.Y);
                        // First() needs at least one result; this line is reached only when the
                        // world position lookup for the tool returned a point.
                        CoordinateOriginAngle = relativeToTool.Results.First().ThetaPosition;
                    }
                }
            }

            // Falls back to (0, 0) with angle 0 when there is no relative property, the named tool
            // is not found, or its world position is null.
            if (CoordinateOrigin == null)
            {
                CoordinateOrigin = new MarkerPoint(0, 0);
                CoordinateOriginAngle = 0;
            }
        }

        #endregion Constructors

        #region Markers

        /// <summary>
        /// 
        /// </summary>
        public override bool IsRoiValid
        {
            // Only a relative tool that exists but has no world position makes the region invalid;
            // a missing relative property and an unknown tool name both count as valid.
            get
            {
                if (relativeToProperty == null)
                {
                    return true;
                }

                VisionToolInstance relativeToTool = this.GetVisionTool(relativeToProperty.CurrentValueAsString);
                if (relativeToTool == null)
                {
                    return true;
                }

                MarkerPoint world = vsGetWorldPosition(relativeToTool, 0, 0);
                return world != null;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public MarkerPoint ImageCoordinateOrigin
        {
            // Pixel copy of CoordinateOrigin, filled by ConvertFromVisionToPixel and read back by
            // ConvertFromPixelToVision.
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public double ImageCoordinateOriginAngle
        {
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public MarkerPoint CoordinateOrigin
        {
            // Origin of the relative tool's frame in vision units, or (0, 0) when there is none;
            // InitializeCoordinateOrigin sets it once.
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public double CoordinateOriginAngle
        {
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public MarkerPoint ImageOrigin
        {
            // Arc center in pixels; Move shifts it in place for a center drag.
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public double ImageAngle
        {
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public MarkerPoint Origin
        {
            // Arc center in vision units; the property change handler and ConvertFromPixelToVision
            // update its X and Y in place.
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public double Angle
        {
            // Direction of the arc's middle radial line; the three radial points and both opening
            // ends are placed relative to it.
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public double ImageSearchCenterRadius
        {
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public MarkerPoint ImageSearchCenterPosition
        {
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public double SearchCenterRadius
        {
            // Radius of the middle of the search band, taken from the tool's radius property.
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public MarkerPoint SearchCenterPosition
        {
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public double ImageSearchMinRadius
        {
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public MarkerPoint ImageSearchMinPosition
        {
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public double SearchMinRadius
        {
            // Inner edge of the search band, equal to the center radius minus half the search
            // range.
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public MarkerPoint SearchMinPosition
        {
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public double ImageSearchMaxRadius
        {
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public MarkerPoint ImageSearchMaxPosition
        {
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public double SearchMaxRadius
        {
            // Outer edge of the search band, equal to the center radius plus half the search
            // range; the opening ends are placed at this radius.
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public MarkerPoint SearchMaxPosition
        {
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public double OpeningAngle
        {
            // Full angular width of the arc; the two opening ends lie at Angle plus and minus half
            // of it.
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public MarkerPoint ImageOpeningEnd1Position
        {
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public MarkerPoint OpeningEnd1Position
        {
            // Point at the outer radius on the side of Angle plus half the opening angle;
            // OpeningEnd2Position mirrors it on the minus side.
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public MarkerPoint ImageOpeningEnd2Position
        {
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public MarkerPoint OpeningEnd2Position
        {
            get; set;
        }

        #endregion Markers

        #region AssociateCamera

        /// <summary>
        /// 
        /// </summary>
        /// <param name="camera"></param>
        public override void AssociateCamera(RemoteCamera camera)
        {
            // The base call has to come first so the camera is in place when the vision values are
            // converted to pixels.
            base.AssociateCamera(camera);

            ConvertFromVisionToPixel();
        }

        #endregion AssociateCamera

        #region ConvertFromVisionToPixel

        /// <summary>
        /// 
        /// </summary>
        private void ConvertFromVisionToPixel()
        {
            // Each radial point is first built in vision units along Angle from Origin and then
            // converted, so the pixel radii come out as distances after conversion rather than as
            // scaled numbers.
            ConvertToPixel(CoordinateOrigin, ImageCoordinateOrigin);
            ImageCoordinateOriginAngle = CoordinateOriginAngle;
            ConvertToPixel(Origin, ImageOrigin);

            CalculateEndPoint(Origin, Angle, SearchCenterRadius, out MarkerPoint end);
            SearchCenterPosition.X = end.X;
            SearchCenterPosition.Y = end.Y;

            ConvertToPixel(SearchCenterPosition, ImageSearchCenterPosition);
            // For example, if the origin maps to (100, 100) and the center point to (100, 600),
            // the pixel center radius is 500.
            ImageSearchCenterRadius = MarkerPoint.DistanceBetween(ImageSearchCenterPosition, ImageOrigin);

            CalculateEndPoint(Origin, Angle, SearchMinRadius, out MarkerPoint end2);
            SearchMinPosition.X = end2.X;
            SearchMinPosition.Y = end2.Y;

            ConvertToPixel(SearchMinPosition, ImageSearchMinPosition);
            ImageSearchMinRadius = MarkerPoint.DistanceBetween(ImageSearchMinPosition, ImageOrigin);

            CalculateEndPoint(Origin, Angle, SearchMaxRadius, out MarkerPoint end3);
            SearchMaxPosition.X = end3.X;
            SearchMaxPosition.Y = end3.Y;

            ConvertToPixel(SearchMaxPosition, ImageSearchMaxPosition);
            ImageSearchMaxRadius = MarkerPoint.DistanceBetween(ImageSearchMaxPosition, ImageOrigin);

            // For Angle 90 and OpeningAngle 60, the first end lies at 120 and the second at 60,
            // both at the outer radius.
            double endPointAngle = Angle + OpeningAngle / 2;

            CalculateEndPoint(Origin, endPointAngle, SearchMaxRadius, out MarkerPoint end4);
            OpeningEnd1Position.X = end4.X;
            OpeningEnd1Position.Y = end4.Y;

            ConvertToPixel(OpeningEnd1Position, ImageOpeningEnd1Position);

            endPointAngle = Angle - OpeningAngle / 2;

            CalculateEndPoint(Origin, endPointAngle, SearchMaxRadius, out MarkerPoint end5);
            OpeningEnd2Position.X = end5.X;
            OpeningEnd2Position.Y = end5.Y;

            ConvertToPixel(OpeningEnd2Position, ImageOpeningEnd2Position);

            // The image angle is copied unchanged; the Move helpers negate ImageAngle when they
            // lay points out in pixel space.
            ImageAngle = Angle;
        }

        #endregion ConvertFromVisionToPixel

        #region ConvertFromPixelToVision

        /// <summary>
        /// 
        /// </summary>
        private void ConvertFromPixelToVision()
        {
            // Reverses the vision-to-pixel step for the origin and the three radial points, and
            // recomputes each radius as a distance from Origin in vision units; the opening ends
            // and OpeningAngle are left as they are.
            ConvertToMM(ImageCoordinateOrigin, CoordinateOrigin);
            CoordinateOriginAngle = ImageCoordinateOriginAngle;

            ConvertToMM(ImageOrigin, Origin);

            ConvertToMM(ImageSearchCenterPosition, SearchCenterPosition);
            SearchCenterRadius = MarkerPoint.DistanceBetween(Origin, SearchCenterPosition);

            ConvertToMM(ImageSearchMinPosition, SearchMinPosition);
            SearchMinRadius = MarkerPoint.DistanceBetween(Origin, SearchMinPosition);

            ConvertToMM(ImageSearchMaxPosition, SearchMaxPosition);
            SearchMaxRadius = MarkerPoint.DistanceBetween(Origin, SearchMaxPosition);

            // Carries a rotation made in pixel space over to the vision-side angle.
            Angle = ImageAngle;
        }

        #endregion ConvertFromPixelToVision

        #region UpdatePropertyEventMonitoring

        /// <summary>
        /// 
        /// </summary>
        /// <param name="enable"></param>
        private void UpdatePropertyEventMonitoring(bool enable)
        {
            // Both branches cover the same six properties, so calls with true and false have to
            // alternate to avoid doubled handlers; relativeTo is not watched.
            if (enable)
            {
                xProperty.PropertyChanged += VisionToolInstance_PropertyChanged;
                yProperty.PropertyChanged += VisionToolInstance_PropertyChanged;
                radiusProperty.PropertyChanged += VisionToolInstance_PropertyChanged;
                searchRadiusProperty.PropertyChanged += VisionToolInstance_PropertyChanged;
                angularSizeProperty.PropertyChanged += VisionToolInstance_PropertyChanged;
                angleProperty.PropertyChanged += VisionToolInstance_PropertyChanged;
            }
            else
            {
                xProperty.PropertyChanged -= VisionToolInstance_PropertyChanged;
                yProperty.PropertyChanged -= VisionToolInstance_PropertyChanged;
                radiusProperty.PropertyChanged -= VisionToolInstance_PropertyChanged;
                searchRadiusProperty.PropertyChanged -= VisionToolInstance_PropertyChanged;
                angularSizeProperty.PropertyChanged -= VisionToolInstance_PropertyChanged;
                angleProperty.PropertyChanged -= VisionToolInstance_PropertyChanged;
            }
        }

        #endregion UpdatePropertyEventMonitoring

        #region NotifyPropertyChanged

        /// <summary>
        /// 
        /// </summary>
        private void NotifyPropertyChanged()
        {
            // Raises change notices for every pixel-side value and OpeningAngle so bound listeners
            // redraw; the vision-unit values get no notice.
            OnPropertyChanged("ImageOrigin");
            OnPropertyChanged("ImageSearchCenterPosition");
            OnPropertyChanged("ImageSearchCenterRadius");
            OnPropertyChanged("ImageSearchMinPosition");
            OnPropertyChanged("ImageSearchMinRadius");
            OnPropertyChanged("ImageSearchMaxPosition");
            OnPropertyChanged("ImageSearchMaxRadius");
            OnPropertyChanged("ImageCoordinateOrigin");
            OnPropertyChanged("ImageOpeningEnd1Position");
            OnPropertyChanged("ImageOpeningEnd2Position");
            OnPropertyChanged("ImageAngle");
            OnPropertyChanged("OpeningAngle");
        }

        #endregion NotifyPropertyChanged

        #region VisionToolInstance_PropertyChanged

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VisionToolInstance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Rebuilds the geometry from the one property that changed. The current origin and
            // angle are turned into tool coordinates, the changed value replaces its counterpart,
            // and the result is turned back into vision coordinates.
            double x = Origin.X;
            double y = Origin.Y;

            // Starting from the marker's current position keeps the x, y and angle that did not
            // change, since the handler does not read those other properties.
            GetToolPosition(relativeToProperty, (float)x, (float)y, (float)Angle, out float ft_x, out float ft_y, out float ft_a);

            if (sender == xProperty)
            {
                ft_x = xProperty.CurrentValueAsSingle;
            }

            if (sender == yProperty)
            {
                ft_y = yProperty.CurrentValueAsSingle;
            }

            if (sender == angleProperty)
            {
                ft_a = angleProperty.CurrentValueAsSingle;
            }

            // A change to either radius property recomputes all three radii: for example, radius
            // 50 and range 10 give 45, 50 and 55.
            if (sender == radiusProperty || sender == searchRadiusProperty)
            {
                SearchCenterRadius = radiusProperty.CurrentValueAsSingle;
                SearchMinRadius = radiusProperty.CurrentValueAsSingle - searchRadiusProperty.CurrentValueAsSingle / 2;
                SearchMaxRadius = radiusProperty.CurrentValueAsSingle + searchRadiusProperty.CurrentValueAsSingle / 2;
            }

            if (sender == angularSizeProperty)
            {
                OpeningAngle = angularSizeProperty.CurrentValueAsSingle;
            }

            // Origin is updated in place, so objects already holding it see the new X and Y.
            GetVisionPosition(relativeToProperty, ft_x, ft_y, ft_a, out float x1, out float y1, out float ang1);
            Origin.X = x1;
            Origin.Y = y1;
            Angle = ang1;

            // Pixel values are refreshed only after Origin, Angle and the radii are final, and
            // listeners are notified last.
            ConvertFromVisionToPixel();
            NotifyPropertyChanged();
        }

        #endregion VisionToolInstance_PropertyChanged

        #region Dispose

        /// <summary>
        /// 
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Handlers are removed before the base dispose, so the tool properties no longer call
            // into this marker.
            UpdatePropertyEventMonitoring(false);
            base.Dispose(disposing);
        }

        #endregion Dispose

        #region Move

        /// <summary>
        /// 
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        public override void Move(MoveMode mode, double dx, double dy)
        {
            // The delta is in pixels. Every mode ends with a conversion back to vision units and a
            // notification, so the tool properties themselves change only when UpdateRoi runs.
            switch (mode)
            {
                // Shifting all six pixel points by the same delta moves the shape without changing
                // its size or angle.
                case MoveMode.Center:
                    ImageOrigin.Shift(dx, dy);
                    ImageSearchCenterPosition.Shift(dx, dy);
                    ImageSearchMinPosition.Shift(dx, dy);
                    ImageSearchMaxPosition.Shift(dx, dy);
                    ImageOpeningEnd1Position.Shift(dx, dy);
                    ImageOpeningEnd2Position.Shift(dx, dy);
                    break;

                // Moves the whole band in or out along the radial line while keeping its width.
                case MoveMode.Radius:
                    UpdateRadiusViaDrag(dx, dy);
                    break;

                // Widens or narrows the band symmetrically around its middle.
                case MoveMode.OuterRadius:
                    UpdateOuterRadiusViaDrag(dx, dy);
                    break;
            }

            // Any other mode changes no pixel values, but the conversion and notification still
            // run.
            ConvertFromPixelToVision();
            NotifyPropertyChanged();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        private void UpdateRadiusViaDrag(double dx, double dy)
        {
            // A long line from the pixel origin along the negated image angle serves as the radial
            // track; each dragged point is projected onto it, so the points slide only along that
            // line.
            CalculateEndPoint(ImageOrigin, -ImageAngle, length: 10000, out MarkerPoint radialLineEnd);
            // All three points get the same delta before projection, so the band width is kept: a
            // drag of 10 pixels along the line adds 10 to each pixel radius.
            double x = ImageSearchCenterPosition.X + dx;
            double y = ImageSearchCenterPosition.Y + dy;

            CalculateClosestPointOnLine(ImageOrigin.X, ImageOrigin.Y, radialLineEnd.X, radialLineEnd.Y, x, y, out double x1, out double y1);
            ImageSearchCenterPosition.X = x1;
            ImageSearchCenterPosition.Y = y1;
            ImageSearchCenterRadius = MarkerPoint.DistanceBetween(ImageSearchCenterPosition, ImageOrigin);

            x = ImageSearchMinPosition.X + dx;
            y = ImageSearchMinPosition.Y + dy;
            CalculateClosestPointOnLine(ImageOrigin.X, ImageOrigin.Y, radialLineEnd.X, radialLineEnd.Y, x, y, out x1, out y1);
            ImageSearchMinPosition.X = x1;
            ImageSearchMinPosition.Y = y1;
            ImageSearchMinRadius = MarkerPoint.DistanceBetween(ImageSearchMinPosition, ImageOrigin);

            x = ImageSearchMaxPosition.X + dx;
            y = ImageSearchMaxPosition.Y + dy;
            CalculateClosestPointOnLine(ImageOrigin.X, ImageOrigin.Y, radialLineEnd.X, radialLineEnd.Y, x, y, out x1, out y1);
            ImageSearchMaxPosition.X = x1;
            ImageSearchMaxPosition.Y = y1;
            ImageSearchMaxRadius = MarkerPoint.DistanceBetween(ImageSearchMaxPosition, ImageOrigin);

            // The opening ends follow the new outer radius.
            UpdateOpeningLinePosition();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        private void UpdateOuterRadiusViaDrag(double dx, double dy)
        {
            // The outer point moves by the delta and the inner point by the opposite delta, so the
            // band changes width around its middle; the center point stays where it is.
            CalculateEndPoint(ImageOrigin, -ImageAngle, length: 10000, out MarkerPoint radialLineEnd);
            double x = ImageSearchMaxPosition.X + dx;
            double y = ImageSearchMaxPosition.Y + dy;
            CalculateClosestPointOnLine(ImageOrigin.X, ImageOrigin.Y, radialLineEnd.X, radialLineEnd.Y, x, y, out double x1, out double y1);
            ImageSearchMaxPosition.X = x1;
            ImageSearchMaxPosition.Y = y1;
            ImageSearchMaxRadius = MarkerPoint.DistanceBetween(ImageSearchMaxPosition, ImageOrigin);

            // For example, a 5-pixel drag outward along the line raises the outer pixel radius by
            // 5 and lowers the inner one by 5.
            x = ImageSearchMinPosition.X - dx;
            y = ImageSearchMinPosition.Y - dy;
            CalculateClosestPointOnLine(ImageOrigin.X, ImageOrigin.Y, radialLineEnd.X, radialLineEnd.Y, x, y, out x1, out y1);
            ImageSearchMinPosition.X = x1;
            ImageSearchMinPosition.Y = y1;
            ImageSearchMinRadius = MarkerPoint.DistanceBetween(ImageSearchMinPosition, ImageOrigin);

            UpdateOpeningLinePosition();
        }

        /// <summary>
        /// 
        /// </summary>
        private void UpdateOpeningLinePosition()
        {
            // Places both opening ends at the outer pixel radius, half the opening angle to each
            // side of ImageAngle, with the angle negated as in the drag helpers.
            double ang = ImageAngle + OpeningAngle / 2;
            CalculateEndPoint(ImageOrigin, -ang, ImageSearchMaxRadius, out MarkerPoint end);
            ImageOpeningEnd1Position.X = end.X;
            ImageOpeningEnd1Position.Y = end.Y;

            ang = ImageAngle - OpeningAngle / 2;
            CalculateEndPoint(ImageOrigin, -ang, ImageSearchMaxRadius, out MarkerPoint end1);
            ImageOpeningEnd2Position.X = end1.X;
            ImageOpeningEnd2Position.Y = end1.Y;
        }

        #endregion Move

        #region Resize

        /// <summary>
        /// 
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        public override void Resize(ResizeMode mode, double dx, double dy)
        {
            // jumping out empty. in general we can not resize this kind of roi
        }

        #endregion Resize

        #region Rotate

        /// <summary>
        /// 
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="origin"></param>
        /// <param name="angle"></param>
        public override void GetRotationOrigin(RotationMode mode, out MarkerPoint origin, out double angle)
        {
            // Rotation turns about the pixel origin. The angle is given negated, the inverse of
            // Rotate, so passing this value straight back to Rotate leaves ImageAngle unchanged.
            origin = ImageOrigin;
            angle = -ImageAngle;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="angle"></param>
        public override void Rotate(RotationMode mode, double angle)
        {
            // Only ImageAngle is set directly; the round trip below lays every radial and opening
            // point out along the new direction.
            ImageAngle = -angle;

            // Converting to vision units first copies the new angle into Angle, which
            // ConvertFromVisionToPixel then uses to rebuild the pixel points.
            ConvertFromPixelToVision();
            ConvertFromVisionToPixel();
            NotifyPropertyChanged();
        }

        #endregion Rotate

        #region UpdateRoi

        /// <summary>
        /// 
        /// </summary>
        /// <param name="visionToolInstance"></param>
        public override void UpdateRoi(VisionToolInstance visionToolInstance)
        {
            // Handlers are detached while values are written to the tool, so these writes do not
            // re-enter VisionToolInstance_PropertyChanged; they are attached again afterwards.
            UpdatePropertyEventMonitoring(false);

            // The round trip puts the pixel points back onto the geometry implied by the current
            // vision values before anything is written out.
            ConvertFromPixelToVision();
            ConvertFromVisionToPixel();

            double x = Origin.X;
            double y = Origin.Y;

            // Turns vision coordinates back into tool coordinates, relative to the named tool when
            // there is one.
            GetToolPosition(relativeToProperty, (float)x, (float)y, (float)Angle, out float ft_x, out float ft_y, out float ft_a);

            xProperty.CurrentValueAsSingle = ft_x;
            yProperty.CurrentValueAsSingle = ft_y;
            radiusProperty.CurrentValueAsSingle = (float)SearchCenterRadius;
            // The tool stores the full band width: for example, inner 45 and outer 55 store 10.
            searchRadiusProperty.CurrentValueAsSingle = (float)(SearchMaxRadius - SearchMinRadius);
            angleProperty.CurrentValueAsSingle = ft_a;

            UpdatePropertyEventMonitoring(true);

            // Reading the written values back centers the band on the center radius again. For
            // example, radius 50 with inner 42 and outer 56 stores a range of 14 and becomes 43 to
            // 57.
            SearchCenterRadius = radiusProperty.CurrentValueAsSingle;
            SearchMinRadius = SearchCenterRadius - searchRadiusProperty.CurrentValueAsSingle / 2;
            SearchMaxRadius = SearchCenterRadius + searchRadiusProperty.CurrentValueAsSingle / 2;
            OpeningAngle = angularSizeProperty.CurrentValueAsSingle;

            // Pixel values and listeners are brought in line with what the tool now holds.
            ConvertFromVisionToPixel();
            NotifyPropertyChanged();
        }

        #endregion UpdateRoi
    }

    #endregion ArcAnnularRegion

    #endregion Region
}

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers
{
    #region ScalableMarker

    /// <summary>
    /// 
    /// </summary>
    public abstract class ScalableMarker : MarkerBase
    {
        #region Constructors

        /// <summary>
        /// 
        /// </summary>
        /// <param name="languageService"></param>
        /// <param name="logService"></param>
        /// <param name="visionToolName"></param>
        /// <param name="associatedResult"></param>
        public ScalableMarker(ILanguageService languageService, ILogService logService, string visionToolName, VisionExecutionResult associatedResult) : base(languageService, logService, visionToolName, associatedResult)
        {
            // Scale starts at 1; this class only stores it and does not use it.
            Scale = 1;
        }

        #endregion Constructors

        #region Scale

        /// <summary>
        /// 
        /// </summary>
        public double Scale
        {
            get; set;
        }

        #endregion Scale
    }

    #endregion ScalableMarker
}

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers
{
    #region PointMarker

    /// <summary>
    /// 
    /// </summary>
    public class PointMarker : ScalableMarker
    {
        #region Constructors

        /// <summary>
        /// 
        /// </summary>
        /// <param name="languageService"></param>
        /// <param name="visionToolName"></param>
        /// <param name="xOrigin"></param>
        /// <param name="yOrigin"></param>
        /// <param name="associatedResult"></param>
        /// <param name="color"></param>
        public PointMarker(ILanguageService languageService, ILogService logService, string visionToolName, double xOrigin, double yOrigin, VisionExecutionResult associatedResult, DisplayColor color) : base(languageService, logService, visionToolName, associatedResult)
        {
            // Color can be set only here, since its setter is private.
            Color = color;
            // The position is kept in vision units; its pixel copy stays at its default until
            // AssociateCamera runs.
            Origin = new MarkerPoint(xOrigin, yOrigin);
            ImageOrigin = new MarkerPoint();
        }

        #endregion Constructors

        #region Color

        /// <summary>
        /// 
        /// </summary>
        public DisplayColor Color
        {
            get; private set;
        }

        #endregion Color

        #region ImageOrigin

        /// <summary>
        /// 
        /// </summary>
        public MarkerPoint ImageOrigin
        {
            get; set;
        }

        #endregion ImageOrigin

        #region AssociateCamera

        /// <summary>
        /// 
        /// </summary>
        /// <param name="camera"></param>
        public override void AssociateCamera(RemoteCamera camera)
        {
            // The base call comes first so the camera is in place for the conversion.
            base.AssociateCamera(camera);

            ConvertFromVisionToPixel();
        }

        #endregion AssociateCamera

        #region ConvertFromVisionToPixel

        /// <summary>
        /// 
        /// </summary>
        private void ConvertFromVisionToPixel()
        {
            // Writes into the existing ImageOrigin object rather than replacing it.
            ConvertToPixel(Origin, ImageOrigin);
        }

        #endregion ConvertFromVisionToPixel

        #region Origin

        /// <summary>
        /// 
        /// </summary>
        public MarkerPoint Origin
        {
            get; set;
        }

        #endregion Origin
    }

    #endregion PointMarker
}

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers
{
    #region AxisMarker

    /// <summary>
    /// 
    /// </summary>
    public class AxisMarker : ScalableMarker
    {
        #region Constructors

        /// <summary>
        /// 
        /// </summary>
        /// <param name="languageService"></param>
        /// <param name="visionToolName"></param>
        /// <param name="xOrigin"></param>
        /// <param name="yOrigin"></param>
        /// <param name="angle"></param>
        /// <param name="length"></param>
        /// <param name="associatedResult"></param>
        /// <param name="color"></param>
        public AxisMarker(ILanguageService languageService, ILogService logService, string visionToolName, double xOrigin, double yOrigin, double angle, double length, VisionExecutionResult associatedResult, DisplayColor color) : base(languageService, logService, visionToolName, associatedResult)
        {
            // Only the vision-unit values come from the arguments; every pixel value starts empty
            // or zero until AssociateCamera.
            Color = color;
            Origin = new MarkerPoint(xOrigin, yOrigin);
            Angle = angle;
            Length = length;
            ImageOrigin = new MarkerPoint();
            ImageAngle = 0;
            ImageLength = 0;
            ImageLine1End = new MarkerPoint();
            ImageLine2End = new MarkerPoint();
        }

        #endregion Constructors

        #region Color

        /// <summary>
        /// 
        /// </summary>
        public DisplayColor Color
        {
            get; private set;
        }

        #endregion Color

        #region ImageOrigin

        /// <summary>
        /// 
        /// </summary>
        public MarkerPoint ImageOrigin
        {
            get; set;
        }

        #endregion ImageOrigin

        #region ImageAngle

        /// <summary>
        /// 
        /// </summary>
        public double ImageAngle
        {
            get; set;
        }

        #endregion ImageAngle

        #region ImageLength

        /// <summary>
        /// 
        /// </summary>
        public double ImageLength
        {
            get; set;
        }

        #endregion ImageLength

        #region ImageLine1End

        /// <summary>
        /// 
        /// </summary>
        public MarkerPoint ImageLine1End
        {
            get; set;
        }

        #endregion ImageLine1End

        #region ImageLine2End

        /// <summary>
        /// 
        /// </summary>
        public MarkerPoint ImageLine2End
        {
            get; set;
        }

        #endregion ImageLine2End

        #region Origin

        /// <summary>
        /// 
        /// </summary>
        public MarkerPoint Origin
        {
            get; set;
        }

        #endregion Origin

        #region Angle

        /// <summary>
        /// 
        /// </summary>
        public double Angle
        {
            get; set;
        }

        #endregion Angle

        #region Length

        /// <summary>
        /// 
        /// </summary>
        public double Length
        {
            get; set;
        }

        #endregion Length

        #region AssociateCamera

        /// <summary>
        /// 
        /// </summary>
        /// <param name="camera"></param>
        public override void AssociateCamera(RemoteCamera camera)
        {
            base.AssociateCamera(camera);

            // The pixel geometry is computed once per camera association; later changes to Origin,
            // Angle or Length are not converted again by this class.
            ConvertFromVisionToPixel();
        }

        #endregion AssociateCamera

        #region ConvertFromVisionToPixel

        /// <summary>
        /// 
        /// </summary>
        private void ConvertFromVisionToPixel()
        {
            ConvertToPixel(Origin, ImageOrigin);
            // The pixel angle is the vision angle negated.
            ImageAngle = -Angle;
            // The first arm ends at Length along Angle and the second at Length along Angle + 90,
            // both measured from Origin in vision units before conversion.
            CalculateEndPoint(Origin, Angle, Length, out MarkerPoint end);
            ConvertToPixel(end, ImageLine1End);
            CalculateEndPoint(Origin, Angle + 90, Length, out MarkerPoint end2);
            ConvertToPixel(end2, ImageLine2End);
            // ImageLength is the pixel distance between the two arm ends, not from the origin: for
            // example, ends at (110, 100) and (100, 90) give about 14.14.
            ImageLength = MarkerPoint.DistanceBetween(ImageLine1End, ImageLine2End);
        }

        #endregion ConvertFromVisionToPixel
    }

    #endregion AxisMarker
}

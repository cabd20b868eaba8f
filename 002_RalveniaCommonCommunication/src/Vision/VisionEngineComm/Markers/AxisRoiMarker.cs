/*
 * Keeps an on-screen axis marker, an origin point plus an angle, in step with a vision tool's
 * "xpos", "ypos", optional "angle" and optional "relativetoolname" properties. Each position is
 * held twice. Origin, Angle and CoordinateOrigin hold the vision values, and ImageOrigin,
 * ImageAngle and ImageCoordinateOrigin are filled from them once a camera is associated. Tool
 * property changes flow from tool to vision to image through the change handler. User edits flow
 * from image to vision and reach the tool only when UpdateRoi writes them back, with the event
 * subscriptions dropped during that write and on Dispose.
 */
namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;

    public class AxisRoiMarker : RoiMarkerBase
    {
        private readonly VisionToolInstanceProperty xProperty;
        private readonly VisionToolInstanceProperty yProperty;
        private readonly VisionToolInstanceProperty angleProperty;
        private readonly VisionToolInstanceProperty relativeToProperty;

        /// <summary>
        /// Matches properties by exact name and returns true only when x, y and angle all exist, so
        /// a missing relative-tool property does not fail the check; each absent property comes
        /// back as null.
        /// </summary>
        public static bool GetAxisRoiProperties(VisionToolInstance visionToolInstance, out VisionToolInstanceProperty x, out VisionToolInstanceProperty y, out VisionToolInstanceProperty angle, out VisionToolInstanceProperty relativeTo)
        {
            var props = visionToolInstance.Properties;
            x = props.FirstOrDefault(p => p.PropertyName == "xpos");
            y = props.FirstOrDefault(p => p.PropertyName == "ypos");
            angle = props.FirstOrDefault(p => p.PropertyName == "angle");
            relativeTo = props.FirstOrDefault(p => p.PropertyName == "relativetoolname");
            return x != null && y != null && angle != null;
        }

        /// <summary>
        /// The ROI counts as valid when there is no relative-tool property or the named tool cannot
        /// be found; it is invalid only when a found relative tool's world position at (0, 0) comes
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

        /// <summary>
        /// The constructor creates these image-side values empty and ConvertFromVisionToPixel fills
        /// them in place, so the instances must exist before AssociateCamera runs.
        /// </summary>
        public MarkerPoint ImageCoordinateOrigin { get; set; }
        public double ImageCoordinateOriginAngle { get; set; }
        public MarkerPoint ImageOrigin { get; set; }
        public double ImageAngle { get; set; }

        public MarkerPoint CoordinateOrigin { get; set; }
        public double CoordinateOriginAngle { get; set; }
        public MarkerPoint Origin { get; set; }
        public double Angle { get; set; }
        /// <summary>
        /// True only when the tool has an "angle" property; it gates both the angle subscription
        /// and the angle write-back.
        /// </summary>
        public bool CanRotate { get; set; }

        public AxisRoiMarker(ILanguageService languageService, ILogService logService, Func<VisionToolInstance[]> visionToolInstanceFinder, VisionToolInstance visionToolInstance)
            : base(languageService, logService, visionToolInstanceFinder, visionToolInstance)
        {
            // setup based around properties
            GetAxisRoiProperties(visionToolInstance, out xProperty, out yProperty, out angleProperty, out relativeToProperty);
            CanRotate = angleProperty != null;

            // listen to changes in the vision tool instance
            UpdatePropertyEventMonitoring(true);

            // calculate initial position
            GetVisionPosition(relativeToProperty, xProperty.CurrentValueAsSingle, yProperty.CurrentValueAsSingle, angleProperty?.CurrentValueAsSingle ?? 0.0f, out var xPos, out var yPos, out var angle);

            // calculate coordinate origin
            InitializeCoordinateOrigin();

            // default values
            Origin = new MarkerPoint(xPos, yPos);
            // Without an angle property the marker is held at 0, whatever angle GetVisionPosition
            // derived.
            Angle = CanRotate ? angle : 0.0f;
            ImageOrigin = new MarkerPoint();
            ImageAngle = 0.0;
            ImageCoordinateOrigin = new MarkerPoint();
            ImageCoordinateOriginAngle = 0.0;
        }

        /// <summary>
        /// Runs while CoordinateOrigin is still null, so every path that finds no property, no tool
        /// or no world position ends in the fallback at (0, 0) with angle 0.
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
                        // An empty result list leaves the angle at 0.
                        CoordinateOriginAngle = relativeToVisionTool.Results.Any() ? relativeToVisionTool.Results.First().ThetaPosition : 0.0;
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
        /// Angles are copied unchanged and only points go through ConvertToPixel, which writes into
        /// the existing image-side instances, so references handed out earlier by GetRotationOrigin
        /// stay live.
        /// </summary>
        private void ConvertFromVisionToPixel()
        {
            ConvertToPixel(CoordinateOrigin, ImageCoordinateOrigin);
            ImageCoordinateOriginAngle = CoordinateOriginAngle;
            ConvertToPixel(Origin, ImageOrigin);
            ImageAngle = Angle;
        }

        private void ConvertFromPixelToVision()
        {
            ConvertToMM(ImageCoordinateOrigin, CoordinateOrigin);
            CoordinateOriginAngle = ImageCoordinateOriginAngle;
            ConvertToMM(ImageOrigin, Origin);
            Angle = ImageAngle;
        }

        /// <summary>
        /// Adds or removes the same handler on x, y and, when CanRotate, angle. Calls must be
        /// paired, because enabling twice attaches the handler twice.
        /// </summary>
        private void UpdatePropertyEventMonitoring(bool enable)
        {
            if (enable)
            {
                xProperty.PropertyChanged += VisionToolInstance_PropertyChanged;
                yProperty.PropertyChanged += VisionToolInstance_PropertyChanged;
                if (CanRotate)
                    angleProperty.PropertyChanged += VisionToolInstance_PropertyChanged;
            }
            else
            {
                xProperty.PropertyChanged -= VisionToolInstance_PropertyChanged;
                yProperty.PropertyChanged -= VisionToolInstance_PropertyChanged;
                if (CanRotate)
                    angleProperty.PropertyChanged -= VisionToolInstance_PropertyChanged;
            }
        }

        private void NotifyPropertyChanged()
        {
            OnPropertyChanged(nameof(ImageOrigin));
            OnPropertyChanged(nameof(ImageCoordinateOrigin));
        }

        /// <summary>
        /// The current Origin and Angle are first turned back into tool coordinates, and then only
        /// the changed component is taken from its property. For example, a new xpos of 12 sets
        /// xTool to 12, while yTool and angleTool keep the marker's present position. The result is
        /// converted to vision and image values and listeners are notified.
        /// </summary>
        private void VisionToolInstance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // start with current vision tool position
            var xPos = Origin.X;
            var yPos = Origin.Y;
            GetToolPosition(relativeToProperty, (float)xPos, (float)yPos, (float)Angle, out var xTool, out var yTool, out var angleTool);

            // update that value that changed
            if (sender == xProperty)
                xTool = xProperty.CurrentValueAsSingle;
            if (sender == yProperty)
                yTool = yProperty.CurrentValueAsSingle;
            if (sender == angleProperty)
                angleTool = angleProperty.CurrentValueAsSingle;

            // compute roi position
            GetVisionPosition(relativeToProperty, xTool, yTool, angleTool, out var xVision, out var yVision, out var angleVision);
            Origin.X = xVision;
            Origin.Y = yVision;
            Angle = angleVision;

            ConvertFromVisionToPixel();
            NotifyPropertyChanged();
        }

        protected override void Dispose(bool disposing)
        {
            UpdatePropertyEventMonitoring(false);
            base.Dispose(disposing);
        }

        /// <summary>
        /// The mode is ignored: every move shifts the single origin point in pixels and recomputes
        /// all vision values from the image side.
        /// </summary>
        public override void Move(MoveMode mode, double dx, double dy)
        {
            ImageOrigin.Shift(dx, dy);
            ConvertFromPixelToVision();
            NotifyPropertyChanged();
        }

        public override void Resize(ResizeMode mode, double dx, double dy)
        {
            // nothing to size
        }

        /// <summary>
        /// Returns the live ImageOrigin instance and the angle with its sign flipped, and Rotate
        /// flips it back. An ImageAngle of 30 is reported as -30, and Rotate(-30) restores 30.
        /// </summary>
        public override void GetRotationOrigin(RotationMode mode, out MarkerPoint origin, out double angle)
        {
            origin = ImageOrigin;
            angle = -ImageAngle;
        }

        public override void Rotate(RotationMode mode, double angle)
        {
            ImageAngle = -angle;
            ConvertFromPixelToVision();
            // The round trip recomputes every image-side value from the converted vision values
            // before listeners are told.
            ConvertFromVisionToPixel();
            NotifyPropertyChanged();
        }

        /// <summary>
        /// Monitoring is off while the properties are written, so each write does not re-enter the
        /// change handler and recompute Origin from a partly written set. Image state is pushed to
        /// vision and back before Origin and Angle are converted to tool coordinates.
        /// </summary>
        public override void UpdateRoi(VisionToolInstance visionToolInstance)
        {
            UpdatePropertyEventMonitoring(false);
            ConvertFromPixelToVision();
            ConvertFromVisionToPixel();

            // convert coordinate
            var xPos = Origin.X;
            var yPos = Origin.Y;
            GetToolPosition(relativeToProperty, (float)xPos, (float)yPos, (float)Angle, out var xTool, out var yTool, out var angleTool);

            // write values back to property
            xProperty.CurrentValueAsSingle = xTool;
            yProperty.CurrentValueAsSingle = yTool;
            if (CanRotate)
                angleProperty.CurrentValueAsSingle = angleTool;
            UpdatePropertyEventMonitoring(true);
        }
    }
}

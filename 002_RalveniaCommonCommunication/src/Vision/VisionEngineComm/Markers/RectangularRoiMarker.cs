/*
 * Keeps a rotatable rectangular region of interest in step between a vision tool's properties and
 * a pixel drawing of it. Values live in three layers. Tool properties hold the center, size and
 * angle, possibly relative to another tool. Origin, Angle, Width and Height hold world units. The
 * Image* members hold pixels. GetVisionPosition and GetToolPosition bridge the first two layers,
 * and ConvertFromVisionToPixel and ConvertFromPixelToVision bridge the last two. Tool property
 * changes flow down to pixels through the PropertyChanged handler. Move, Resize and Rotate edit
 * pixels and convert up, and UpdateRoi writes the result back to the tool while event monitoring
 * is paused.
 */
namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers
{
    using System;
    using System.ComponentModel;
    using System.Linq;

    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;

    public class RectangularRoiMarker : RoiMarkerBase
    {
        #region Members

        /// <summary>
        /// These fields are filled once by GetRectangularRoiProperties in the constructor. x, y,
        /// width and height are non-null whenever the marker is created through FindMarker.
        /// </summary>
        private readonly VisionToolInstanceProperty xProperty;

        private readonly VisionToolInstanceProperty yProperty;

        private readonly VisionToolInstanceProperty angleProperty;

        private readonly VisionToolInstanceProperty widthProperty;

        private readonly VisionToolInstanceProperty heightProperty;

        /// <summary>
        /// Either of these may be null. Without an angle the marker cannot rotate; without
        /// relativeTo all positions are taken as absolute.
        /// </summary>
        private readonly VisionToolInstanceProperty relativeToProperty;

        #endregion

        #region Public static methods

        /// <summary>
        /// Passes discards to GetRectangularRoiProperties and keeps only its yes/no answer.
        /// </summary>
        public static bool IsRectangularRoi(VisionToolInstance visionToolInstance)
        {
            return GetRectangularRoiProperties(visionToolInstance, out _, out _, out _, out _, out _, out _);
        }

        /// <summary>
        /// Matches properties by exact, case-sensitive name and takes the first of each. Missing
        /// ones come back as null.
        /// </summary>
        public static bool GetRectangularRoiProperties(VisionToolInstance visionToolInstance, out VisionToolInstanceProperty x, out VisionToolInstanceProperty y, out VisionToolInstanceProperty angle, out VisionToolInstanceProperty width, out VisionToolInstanceProperty height, out VisionToolInstanceProperty relativeTo)
        {
            var props = visionToolInstance.Properties;
            height = props.FirstOrDefault(p => p.PropertyName == "height");
            width = props.FirstOrDefault(p => p.PropertyName == "width");
            x = props.FirstOrDefault(p => p.PropertyName == "xpos");
            y = props.FirstOrDefault(p => p.PropertyName == "ypos");
            angle = props.FirstOrDefault(p => p.PropertyName == "angle");
            relativeTo = props.FirstOrDefault(p => p.PropertyName == "relativetoolname");

            // Only the center and size are required. A tool with xpos, ypos, width and height but
            // no angle still counts as rectangular.
            return height != null && width != null && x != null && y != null;
        }

        #endregion

        #region Overrides of RoiMarkerBase

        public override bool IsRoiValid
        {
            get
            {
                // Without a relative-tool property there is nothing to resolve, so the ROI is
                // always valid.
                if (this.relativeToProperty == null)
                {
                    return true;
                }

                var relativeToTool = this.GetVisionTool(this.relativeToProperty.CurrentValueAsString);
                // An unmatched tool name also counts as valid. The ROI is invalid only when the
                // named tool exists but the world position of its (0,0) cannot be obtained.
                return relativeToTool == null || vsGetWorldPosition(relativeToTool, 0, 0) != null;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the image coordinate origin of this tool (in world units).
        /// </summary>
        public MarkerPoint ImageCoordinateOrigin { get; set; }

        /// <summary>
        /// Gets or sets the image coordinate origin angle of this tool (in world units).
        /// </summary>
        public double ImageCoordinateOriginAngle { get; set; }

        /// <summary>
        /// Gets or sets the image origin of this tool (in pixels).
        /// </summary>
        public MarkerPoint ImageOrigin { get; set; }

        /// <summary>
        /// Gets or sets the top left corner of this tool (in pixels).
        /// </summary>
        public MarkerPoint ImageTopLeft { get; set; }

        /// <summary>
        /// Gets or sets the top right corner of this tool (in pixels).
        /// </summary>
        public MarkerPoint ImageTopRight { get; set; }

        /// <summary>
        /// Gets or sets the bottom left corner of this tool (in pixels).
        /// </summary>
        public MarkerPoint ImageBottomLeft { get; set; }

        /// <summary>
        /// Gets or sets the bottom right corner of this tool (in pixels).
        /// </summary>
        public MarkerPoint ImageBottomRight { get; set; }

        /// <summary>
        /// Gets or sets the middle left corner of this tool (in pixels).
        /// </summary>
        public MarkerPoint ImageMiddleLeft { get; set; }

        /// <summary>
        /// Gets or sets the middle right corner of this tool (in pixels).
        /// </summary>
        public MarkerPoint ImageMiddleRight { get; set; }

        /// <summary>
        /// Gets or sets the height of this tool (in pixels).
        /// </summary>
        public double ImageHeight { get; set; }

        /// <summary>
        /// Gets or sets the width of this tool (in pixels).
        /// </summary>
        public double ImageWidth { get; set; }

        /// <summary>
        /// Gets or sets the angle of this tool (in pixels).
        /// </summary>
        public double ImageAngle { get; set; }

        /// <summary>
        /// Gets or sets the world coordinate origin of this tool (in world units).
        /// </summary>
        public MarkerPoint CoordinateOrigin { get; set; }

        /// <summary>
        /// Gets or sets the world coordinate origin angle of this tool (in world units).
        /// </summary>
        public double CoordinateOriginAngle { get; set; }

        /// <summary>
        /// Gets or sets the origin of this tool (in world units).
        /// </summary>
        public MarkerPoint Origin { get; set; }

        /// <summary>
        /// Gets or sets the angle of this tool (in world units).
        /// </summary>
        public double Angle { get; set; }

        /// <summary>
        /// Gets or sets the height of this tool (in world units).
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// Gets or sets the width of this tool (in world units).
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the marker can rotate with the vision offset
        /// </summary>
        public bool CanRotate { get; set; }

        #endregion

        public RectangularRoiMarker(ILanguageService languageService, ILogService logService, Func<VisionToolInstance[]> visionToolInstanceFinder, VisionToolInstance visionToolInstance)
            : base(languageService, logService, visionToolInstanceFinder, visionToolInstance)
        {
            // This must run first, since every later step reads the property fields it fills.
            GetRectangularRoiProperties(visionToolInstance, out this.xProperty, out this.yProperty, out this.angleProperty, out this.widthProperty, out this.heightProperty, out this.relativeToProperty);
            // CanRotate has to be set before UpdatePropertyEventMonitoring, which uses it to
            // decide whether to subscribe to the angle property.
            this.CanRotate = this.angleProperty != null;

            this.UpdatePropertyEventMonitoring(true);

            // The tool's x, y and angle may be relative to another tool, so they are converted to
            // world units first. A missing angle property is treated as 0.
            this.GetVisionPosition(this.relativeToProperty, this.xProperty.CurrentValueAsSingle, this.yProperty.CurrentValueAsSingle, this.angleProperty?.CurrentValueAsSingle ?? 0.0f, out var xVision, out var yVision, out var angleVision);

            // Must run before ConvertFromVisionToPixel, which reads CoordinateOrigin.
            // AssociateCamera calls that conversion later.
            this.InitializeCoordinateOrigin();

            this.Origin = new MarkerPoint(xVision, yVision);
            // A non-rotatable marker is always kept at angle 0, whatever the relative tool's angle
            // adds.
            this.Angle = this.CanRotate ? angleVision : 0.0f;

            // Width and height are read as-is; unlike position, they are never transformed by the
            // relative tool.
            this.Height = this.heightProperty.CurrentValueAsSingle;
            this.Width = this.widthProperty.CurrentValueAsSingle;

            // These pixel values stay at zero until AssociateCamera supplies a camera. They are
            // created here because the conversion calls are given these existing instances as
            // targets.
            this.ImageOrigin = new MarkerPoint();
            this.ImageAngle = 0.0;
            this.ImageHeight = 0.0;
            this.ImageWidth = 0.0;
            this.ImageTopLeft = new MarkerPoint();
            this.ImageMiddleLeft = new MarkerPoint();
            this.ImageMiddleRight = new MarkerPoint();
            this.ImageTopRight = new MarkerPoint();
            this.ImageBottomLeft = new MarkerPoint();
            this.ImageBottomRight = new MarkerPoint();

            this.ImageCoordinateOrigin = new MarkerPoint();
            this.ImageCoordinateOriginAngle = 0.0;
        }

        /// <summary>
        /// Tries to place the coordinate origin at the world position of the relative tool's (0,0),
        /// with that tool's first result angle. If there is no property, no matching tool or no
        /// position, it falls back to (0,0) with angle 0.
        /// </summary>
        private void InitializeCoordinateOrigin()
        {
            if (this.relativeToProperty != null)
            {
                var relativeToTool = this.GetVisionTool(this.relativeToProperty.CurrentValueAsString);
                if (relativeToTool != null)
                {
                    var result = vsGetWorldPosition(relativeToTool, 0, 0);
                    if (result != null)
                    {
                        this.CoordinateOrigin = new MarkerPoint(result.X, result.Y);
                        this.CoordinateOriginAngle = relativeToTool.Results.First().ThetaPosition;
                    }
                }
            }

            // CoordinateOrigin is still null here exactly when no relative origin was found above,
            // so this is the single fallback for all three failure cases.
            if (this.CoordinateOrigin == null)
            {
                this.CoordinateOrigin = new MarkerPoint(0.0, 0.0);
                this.CoordinateOriginAngle = 0.0;
            }
        }

        public override void AssociateCamera(RemoteCamera camera)
        {
            base.AssociateCamera(camera);
            // Pixel geometry needs the camera's scale, so it is rebuilt only once a camera is
            // attached.
            this.ConvertFromVisionToPixel();
        }

        /// <summary>
        /// Origin is the rectangle's center. The middle-left and middle-right points lie half the
        /// width along Angle. Each corner then lies half the height along Angle + 90 from its
        /// middle point.
        /// </summary>
        private void ConvertFromVisionToPixel()
        {
            this.ConvertToPixel(this.CoordinateOrigin, this.ImageCoordinateOrigin);
            this.ImageCoordinateOriginAngle = this.CoordinateOriginAngle;

            this.ConvertToPixel(this.Origin, this.ImageOrigin);

            // For example, Width 8 and Height 4 give halves of 4 and 2. The middle points are ±4
            // from Origin along Angle, and the corners are ±2 from those along the perpendicular.
            var halfWidth = this.Width / 2.0;
            var halfHeight = this.Height / 2.0;

            CalculateEndPoint(this.Origin, this.Angle, halfWidth, out var mr);
            CalculateEndPoint(mr, this.Angle + 90.0, halfHeight, out var tr);
            CalculateEndPoint(mr, this.Angle + 90.0, -halfHeight, out var br);
            CalculateEndPoint(this.Origin, this.Angle, -halfWidth, out var ml);
            CalculateEndPoint(ml, this.Angle + 90.0, halfHeight, out var tl);
            CalculateEndPoint(ml, this.Angle + 90.0, -halfHeight, out var bl);

            this.ConvertToPixel(bl, this.ImageBottomLeft);
            this.ConvertToPixel(br, this.ImageBottomRight);
            this.ConvertToPixel(tr, this.ImageTopRight);
            this.ConvertToPixel(tl, this.ImageTopLeft);
            this.ConvertToPixel(ml, this.ImageMiddleLeft);
            this.ConvertToPixel(mr, this.ImageMiddleRight);

            // Sizes are scaled per axis. For example, Width 8 with MMPerPixelX 0.5 gives
            // ImageWidth 16. ConvertFromPixelToVision multiplies back to 8.
            this.ImageWidth = this.Width / this.MMPerPixelX;
            this.ImageHeight = this.Height / this.MMPerPixelY;
            this.ImageAngle = this.Angle;
        }

        /// <summary>
        /// Converts only the center, coordinate origin, size and angle back to world units. Corner
        /// points are not read, so callers that changed size or angle run ConvertFromVisionToPixel
        /// afterwards to rebuild the corners.
        /// </summary>
        private void ConvertFromPixelToVision()
        {
            this.ConvertToMM(this.ImageCoordinateOrigin, this.CoordinateOrigin);
            this.CoordinateOriginAngle = this.ImageCoordinateOriginAngle;

            this.ConvertToMM(this.ImageOrigin, this.Origin);

            this.Width = this.ImageWidth * this.MMPerPixelX;
            this.Height = this.ImageHeight * this.MMPerPixelY;
            this.Angle = this.ImageAngle;
        }

        /// <summary>
        /// Subscribing and unsubscribing use the same CanRotate test, so the angle handler is
        /// removed exactly when it was added.
        /// </summary>
        private void UpdatePropertyEventMonitoring(bool enable)
        {
            if (enable)
            {
                this.xProperty.PropertyChanged += this.VisionToolInstance_PropertyChanged;
                this.yProperty.PropertyChanged += this.VisionToolInstance_PropertyChanged;
                this.widthProperty.PropertyChanged += this.VisionToolInstance_PropertyChanged;
                this.heightProperty.PropertyChanged += this.VisionToolInstance_PropertyChanged;
                if (this.CanRotate)
                {
                    this.angleProperty.PropertyChanged += this.VisionToolInstance_PropertyChanged;
                }
            }
            else
            {
                this.xProperty.PropertyChanged -= this.VisionToolInstance_PropertyChanged;
                this.yProperty.PropertyChanged -= this.VisionToolInstance_PropertyChanged;
                this.widthProperty.PropertyChanged -= this.VisionToolInstance_PropertyChanged;
                this.heightProperty.PropertyChanged -= this.VisionToolInstance_PropertyChanged;
                if (this.CanRotate)
                {
                    this.angleProperty.PropertyChanged -= this.VisionToolInstance_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Only the pixel points are announced. Listeners that redraw from ImageWidth, ImageHeight
        /// or ImageAngle are not notified by this method.
        /// </summary>
        private void NotifyPropertyChanged()
        {
            this.OnPropertyChanged(nameof(ImageOrigin));
            this.OnPropertyChanged(nameof(ImageCoordinateOrigin));
            this.OnPropertyChanged(nameof(ImageBottomLeft));
            this.OnPropertyChanged(nameof(ImageBottomRight));
            this.OnPropertyChanged(nameof(ImageTopRight));
            this.OnPropertyChanged(nameof(ImageTopLeft));
            this.OnPropertyChanged(nameof(ImageMiddleLeft));
            this.OnPropertyChanged(nameof(ImageMiddleRight));
        }

        /// <summary>
        /// Handles a change to one tool property. It first turns the current world center and angle
        /// back into tool coordinates. It then overrides only the component that changed, and
        /// converts the result back. This way the other components keep the marker's current values
        /// instead of being reread from the tool.
        /// </summary>
        private void VisionToolInstance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var orgXVision = this.Origin.X;
            var orgYVision = this.Origin.Y;

            // The tool-space values from this call are the defaults for the components that did
            // not change.
            this.GetToolPosition(this.relativeToProperty, (float)orgXVision, (float)orgYVision, (float)this.Angle, out var xTool, out var yTool, out var angleTool);

            if (sender == this.xProperty)
            {
                xTool = this.xProperty.CurrentValueAsSingle;
            }

            if (sender == this.yProperty)
            {
                yTool = this.yProperty.CurrentValueAsSingle;
            }

            if (sender == this.angleProperty)
            {
                angleTool = this.angleProperty.CurrentValueAsSingle;
            }

            // Size changes go straight into the world-unit fields, since size is never transformed
            // by the relative tool.
            if (sender == this.heightProperty)
            {
                this.Height = this.heightProperty.CurrentValueAsSingle;
            }

            if (sender == this.widthProperty)
            {
                this.Width = this.widthProperty.CurrentValueAsSingle;
            }

            // The center and angle are recomputed from tool coordinates even when only the size
            // changed, so any change in the relative tool's position is picked up as well.
            this.GetVisionPosition(this.relativeToProperty, xTool, yTool, angleTool, out var xVision, out var yVision, out var angleVision);

            this.Origin.X = xVision;
            this.Origin.Y = yVision;
            this.Angle = angleVision;

            // The pixel geometry is rebuilt from the updated world values, then listeners are told
            // that the points moved.
            this.ConvertFromVisionToPixel();
            this.NotifyPropertyChanged();
        }

        #region IDisposable support

        protected override void Dispose(bool disposing)
        {
            // Removes the handlers from the tool properties so those properties stop calling into
            // a disposed marker.
            this.UpdatePropertyEventMonitoring(false);

            base.Dispose(disposing);
        }

        #endregion

        #region Overrides of RoiMarkerBase

        /// <summary>
        /// Shifts the center and every outline point by the same pixel delta, so the shape is kept
        /// without rebuilding the corners. The new center is then carried into world units.
        /// </summary>
        public override void Move(MoveMode mode, double dx, double dy)
        {
            this.ImageOrigin.Shift(dx, dy);
            this.ImageBottomLeft.Shift(dx, dy);
            this.ImageBottomRight.Shift(dx, dy);
            this.ImageTopRight.Shift(dx, dy);
            this.ImageTopLeft.Shift(dx, dy);
            this.ImageMiddleLeft.Shift(dx, dy);
            this.ImageMiddleRight.Shift(dx, dy);

            this.ConvertFromPixelToVision();

            this.NotifyPropertyChanged();
        }

        /// <summary>
        /// Resizes by dragging a corner. The drag is turned into the marker's own axes to change
        /// width and height. The center moves by half of the raw, unturned drag. A round trip
        /// through world units then rebuilds all the corners.
        /// </summary>
        public override void Resize(ResizeMode mode, double dx, double dy)
        {
            // The halves are taken before dx and dy are overwritten, so the center shift uses the
            // drag as seen on screen.
            var halfDx = dx / 2.0;
            var halfDy = dy / 2.0;

            // If the rotated offset equals the drag, then dx 10 and dy 6 on BottomRight grow the
            // width by 10 and the height by 6, and the center moves by 5 and 3.
            RotatePoint(new MarkerPoint(dx, dy), this.ImageAngle, out var offset);
            dx = offset.X;
            dy = offset.Y;

            // The signs follow the dragged corner: left corners shrink the width as dx grows, and
            // top corners shrink the height as dy grows. Any other mode changes nothing, but the
            // round trip below still runs.
            switch (mode)
            {
                case ResizeMode.TopLeft:
                    this.ImageWidth -= dx;
                    this.ImageHeight -= dy;
                    this.ImageOrigin.Shift(halfDx, halfDy);
                    break;
                case ResizeMode.TopRight:
                    this.ImageWidth += dx;
                    this.ImageHeight -= dy;
                    this.ImageOrigin.Shift(halfDx, halfDy);
                    break;
                case ResizeMode.BottomLeft:
                    this.ImageWidth -= dx;
                    this.ImageHeight += dy;
                    this.ImageOrigin.Shift(halfDx, halfDy);
                    break;
                case ResizeMode.BottomRight:
                    this.ImageWidth += dx;
                    this.ImageHeight += dy;
                    this.ImageOrigin.Shift(halfDx, halfDy);
                    break;
            }

            // This round trip applies the new size in world units and then rebuilds the corners
            // from it.
            this.ConvertFromPixelToVision();
            this.ConvertFromVisionToPixel();
            this.NotifyPropertyChanged();
        }

        /// <summary>
        /// The ImageOrigin instance itself is handed out, not a copy. The angle is negated, so the
        /// rotation caller's sign convention is the opposite of ImageAngle. For example, ImageAngle
        /// 30 is reported as -30.
        /// </summary>
        public override void GetRotationOrigin(RotationMode mode, out MarkerPoint origin, out double angle)
        {
            origin = this.ImageOrigin;
            angle = -this.ImageAngle;
        }

        /// <summary>
        /// The sign is undone from GetRotationOrigin, so an incoming -45 stores ImageAngle 45. The
        /// round trip then rebuilds the corners at the new angle.
        /// </summary>
        public override void Rotate(RotationMode mode, double angle)
        {
            this.ImageAngle = -angle;

            this.ConvertFromPixelToVision();
            this.ConvertFromVisionToPixel();

            this.NotifyPropertyChanged();
        }

        /// <summary>
        /// Writes the marker's current geometry back to the tool properties, converting the center
        /// and angle into tool coordinates.
        /// </summary>
        public override void UpdateRoi(VisionToolInstance visionToolInstance)
        {
            // Monitoring is paused so these writes do not trigger
            // VisionToolInstance_PropertyChanged. Otherwise that handler would rebuild the marker
            // from a half-written set of properties.
            this.UpdatePropertyEventMonitoring(false);

            // This round trip brings the world values in line with the latest pixel edits and
            // rebuilds the corners before anything is written.
            this.ConvertFromPixelToVision();
            this.ConvertFromVisionToPixel();

            var xVision = this.Origin.X;
            var yVision = this.Origin.Y;

            this.GetToolPosition(this.relativeToProperty, (float)xVision, (float)yVision, (float)this.Angle, out var xTool, out var yTool, out var angleTool);

            this.xProperty.CurrentValueAsSingle = xTool;
            this.yProperty.CurrentValueAsSingle = yTool;

            // The size is written in world units without any relative-tool transform, matching how
            // it is read in the constructor and in the handler.
            this.widthProperty.CurrentValueAsSingle = (float)this.Width;
            this.heightProperty.CurrentValueAsSingle = (float)this.Height;
            if (this.CanRotate)
            {
                this.angleProperty.CurrentValueAsSingle = angleTool;
            }

            // Monitoring is switched back on, so later changes made directly on the tool update
            // the marker again.
            this.UpdatePropertyEventMonitoring(true);
        }

        #endregion
    }
}

using static System.Math;
using System;
using System.Linq;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers
{
    /// <summary>
    /// Represents the base class for a marker that would appear as an overlay in the VisionEngineUserControl display.
    /// </summary>
    public abstract class MarkerBase : PropertyNotifierBase, IDisposable
    {
        #region Constructor

        protected MarkerBase(ILanguageService languageService, ILogService logService, string ownerName, VisionExecutionResult associatedResult) : base(languageService, logService)
        {
            OwnerName = ownerName;
            AssociatedResult = associatedResult;
            SummaryDescription = string.Empty;
            // A null result is allowed. IsSelected then reads false and ignores writes. Otherwise,
            // change notifications from the result are re-raised under the same property name, so
            // anything bound to the marker refreshes.
            if(associatedResult != null)
                associatedResult.PropertyChanged += (sender, args) => { OnPropertyChanged(args.PropertyName); };
        }
        
        #endregion

        #region Properties

        /// <summary>
        /// Indicates whether the marker has been disposed.
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// The name of the tool that the marker refers to.
        /// </summary>
        public string OwnerName { get; private set; }

        /// <summary>
        /// The execution result associated with the marker.
        /// </summary>
        public VisionExecutionResult AssociatedResult
        {
            get { return associatedResult; }
            private set { associatedResult = value; }
        }

        /// <summary>
        /// Optional description to quickly indicate any useful information.
        /// </summary>
        public string SummaryDescription
        {
            get { return summaryDescription; }
            set { summaryDescription = value; }
        }

        /// <summary>
        /// The selection state of the associated execution result. Returns true if the result is selected, false otherwise. 
        /// </summary>
        public bool IsSelected
        {
            get { return AssociatedResult?.IsSelected ?? false; }
            set { if(AssociatedResult != null) AssociatedResult.IsSelected = value; }
        }

        /// <summary>
        /// The vision camera that the marker refers to.
        /// </summary>
        public RemoteCamera Camera { get; private set; }

        /// <summary>
        /// Conversion helper. The camera's MM per pixel in the H direction
        /// </summary>        
        protected double MMPerPixelX => Camera.MMPerPixelX;

        /// <summary>
        /// Conversion helper. The camera's MM per pixel in the V direction
        /// </summary>        
        protected double MMPerPixelY => Camera.MMPerPixelY;

        #endregion

        #region Public Methods

        /// <summary>
        /// Associates a camera with the marker.
        /// </summary>
        /// <param name="camera"> The camera to associate. </param>
        public virtual void AssociateCamera(RemoteCamera camera)
        {
            Camera = camera;
        }

        /// <summary>
        /// Calculates the end point of a vector.
        /// </summary>
        /// <param name="origin"> The origin of the vector. </param>
        /// <param name="angle"> The angle of the vector in degrees. </param>
        /// <param name="length"> The length of the vector. </param>
        /// <param name="end"> Returns the end point of the vector. </param>
        public static void CalculateEndPoint(MarkerPoint origin, double angle, double length, out MarkerPoint end)
        {
            double xEnd, yEnd;
            CalculateEndPoint(origin.X, origin.Y, angle, length, out xEnd, out yEnd);
            end = new MarkerPoint(xEnd, yEnd);
        }

        /// <summary>
        /// Calculates the end point of a vector.
        /// </summary>
        /// <param name="x"> The x-coordinate of the origin. </param>
        /// <param name="y"> The y-coordinate of the origin. </param>
        /// <param name="angle"> The angle of the vector in degrees. </param>
        /// <param name="length"> The length of the vector. </param>
        /// <param name="xEnd"> Returns the x-coordinate of the end point. </param>
        /// <param name="yEnd"> Returns the y-coordinate of the end point. </param>
        public static void CalculateEndPoint(double x, double y, double angle, double length, out double xEnd, out double yEnd)
        {
            // 0 degrees points along +X and 90 degrees along +Y. Origin (0,0), 90 degrees and
            // length 5 give about (0,5).
            double radAngle = ToRadians(angle);
            xEnd = x + (Cos(radAngle) * length);
            yEnd = y + (Sin(radAngle) * length);
        }

        /// <summary>
        /// Rotates a given point by a given angle.
        /// </summary>
        /// <param name="origin"> The original point. </param>
        /// <param name="angle"> The angle, in degrees, to rotate the point by. </param>
        /// <param name="rotatedPoint"> The output rotated point. </param>
        public static void RotatePoint(MarkerPoint origin, double angle, out MarkerPoint rotatedPoint)
        {
            // The rotation is about (0,0), not about any marker centre. (1,0) rotated by 90
            // degrees gives roughly (0,1).
            double theta = ToRadians(angle);
            double sin = Math.Sin(theta);
            double cos = Math.Cos(theta);
            double rotatedX = (origin.X * cos) - (origin.Y * sin);
            double rotatedY = (origin.X * sin) + (origin.Y * cos);
            rotatedPoint = new MarkerPoint(rotatedX, rotatedY);
        }

        /// <summary>
        /// Finds the closest point on a given line to another point.
        /// </summary>
        /// <param name="x1"> The x-coordinate of the start point of the line. </param>
        /// <param name="y1"> The y-coordinate of the start point of the line. </param>
        /// <param name="x2"> The x-coordinate of the end point of the line. </param>
        /// <param name="y2"> The y-coordinate of the end point of the line. </param>
        /// <param name="pX"> The x-coordinate of the other point. </param>
        /// <param name="pY"> The y-coordinate of the other point. </param>
        /// <param name="resultX"> The x-coordinate of the resultant point on the line. </param>
        /// <param name="resultY"> The y-coordinate of the resultant point on the line. </param>
        public static void CalculateClosestPointOnLine(double x1, double y1, double x2, double y2, double pX, double pY, out double resultX, out double resultY)
        {
            var point = new GplVector(pX - x1, pY - y1, 0);
            var line = new GplVector(x2 - x1, y2 - y1, 0);

            double lineMagSqrd = (line.X * line.X) + (line.Y * line.Y);

            // A zero-length segment would divide by zero, so the start point is returned as the
            // only point.
            if (lineMagSqrd == 0)
            {
                resultX = x1;
                resultY = y1;
                return;
            }

            // u is where P projects onto the line: 0 at the start point, 1 at the end point. For
            // segment (0,0)-(10,0) and point (4,3), u = 40 / 100 = 0.4, which gives (4,0).
            double u = ((line.X * point.X) + (line.Y * point.Y)) / lineMagSqrd;

            // Projections outside 0..1 snap to the nearer end, so the result always lies on the
            // segment, not on the infinite line. For example, (-2,5) on (0,0)-(10,0) gives u =
            // -0.2 and returns (0,0).
            if (u < 0)
            {
                resultX = x1;
                resultY = y1;
                return;
            }

            if (u > 1)
            {
                resultX = x2;
                resultY = y2;
                return;
            }

            resultX = x1 + (line.X * u);
            resultY = y1 + (line.Y * u);
        }

        /// <summary>
        /// Calculates the angle between two points.
        /// </summary>
        /// <param name="start"> The first point. </param>
        /// <param name="end"> The second point. </param>
        /// <returns> The angle in degrees. </returns>
        public double CalculateAngle(MarkerPoint start, MarkerPoint end)
        {
            return CalculateAngle(start.X, start.Y, end.X, end.Y);
        }

        /// <summary>
        /// Calculates the angle between two points.
        /// </summary>
        /// <param name="x1"> The x-coordinate of the first point. </param>
        /// <param name="y1"> The y-coordinate of the first point. </param>
        /// <param name="x2"> The x-coordinate of the second point. </param>
        /// <param name="y2"> The y-coordinate of the second point. </param>
        public double CalculateAngle(double x1, double y1, double x2, double y2)
        {
            // The Y difference is reversed (y1 - y2), so an end point with a smaller Y gives a
            // positive angle. For example, (0,0) to (10,-10) gives +45 degrees. CalculateEndPoint
            // adds Sin to Y instead, so feeding its output back here flips the sign: 45 degrees
            // from (0,0) lands at about (10,10), which reads back as -45 degrees.
            return Atan2(y1 - y2, x2 - x1) * RadiansToDegrees;
        }

        /// <summary>
        /// Converts a given angle in degrees to radians.
        /// </summary>
        /// <param name="angle"> The angle to convert. </param>
        public static double ToRadians(double angle)
        {
            // 180 degrees gives PI.
            return (Math.PI / 180) * angle;
        }

        /// <summary>
        /// Finds the world position of a point at a given offset from a given tool.
        /// </summary>
        /// <param name="vsBaseTool"> The tool to the get the world point from. </param>
        /// <param name="xOff"> The X offset of the given point. </param>
        /// <param name="yOff"> The Y offset of the given point. </param>
        /// <returns> The marker point in the vision space. </returns>
        public static MarkerPoint vsGetWorldPosition(VisionToolInstance vsBaseTool, double xOff, double yOff)
        {
            if (vsBaseTool == null)
                return null;

            try
            {
                // A tool with no results, or whose Results throws while being enumerated, yields
                // null instead of an exception. Callers must handle null.
                if (!vsBaseTool.Results.Any())
                    return null;
            }
            catch
            {
                return null;
            }

            // Only the first result's pose is used, even when the tool has several results.
            VisionExecutionResult vsResult = vsBaseTool.Results.First();

            // The result pose keeps only X, Y and the theta rotation. Z and the other two
            // rotations are zero, so the offset is composed in the plane.
            GplTransform home = new GplTransform(vsResult.XPosition, vsResult.YPosition, 0.0, 0.0, 0.0, vsResult.ThetaPosition);
            GplTransform offset = new GplTransform(xOff, yOff, 0.0, 0.0, 0.0, 0.0);

            GplTransform markerPointPosition = (home * offset);

            return new MarkerPoint(markerPointPosition.X, markerPointPosition.Y);
        }

        /// <summary>
        /// Finds the relative position of a point in the vision space.
        /// </summary>
        /// <param name="vsBaseTool"> The tool to the get the relative point from. </param>
        /// <param name="xOff"> The X offset of the given point. </param>
        /// <param name="yOff"> The Y offset of the given point. </param>
        /// <returns> The marker point found from the transformation. </returns>
        public static MarkerPoint vsGetRelativePosition(VisionToolInstance vsBaseTool, float xOff, float yOff)
        {            
            if (vsBaseTool == null)
                return null;

            try
            {
                if (!vsBaseTool.Results.Any())
                    return null;
            }
            catch
            {
                return null;
            }

            VisionExecutionResult resToolLocation = vsBaseTool.Results.First();
            GplTransform tlocation = new GplTransform(xOff, yOff, 0.0, 0.0, 0.0, 0.0);
            GplTransform home = new GplTransform(resToolLocation.XPosition, resToolLocation.YPosition, 0.0, 0.0, 0.0, resToolLocation.ThetaPosition);
            
            // The same offset is composed with the negated home transform, unlike the home *
            // offset order used in vsGetWorldPosition.
            GplTransform markerPointPosition = -home * tlocation;

            return new MarkerPoint(markerPointPosition.X, markerPointPosition.Y);
        }

        #endregion

        #region Protected Methods

        protected virtual void Dispose(bool disposing)
        {
            // This is the only place IsDisposed is set, so overrides need to call this base method
            // for the flag to change.
            IsDisposed = true;
        }

        /// <summary>
        /// The result is written into the caller's pointPixel object rather than returned, so the
        /// caller must pass an existing instance.
        /// </summary>
        protected void ConvertToPixel(MarkerPoint point, MarkerPoint pointPixel)
        {
            double x, y;

            Camera.ConvertToPixel(point.X, point.Y, out x, out y);

            pointPixel.X = x;
            pointPixel.Y = y;
        }

        /// <summary>
        /// The result is written into the caller's point object, which must already exist.
        /// </summary>
        protected void ConvertToMM(MarkerPoint pointPixel, MarkerPoint point)
        {
            double x, y;

            Camera.ConvertToMM(pointPixel.X, pointPixel.Y, out x, out y);

            point.X = x;
            point.Y = y;
        }

        #endregion

        #region Interface Implementations - IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Backing Fields + Constants

        /// <summary>
        /// Conversion helper.
        /// </summary>
        private const double RadiansToDegrees = 180.0 / PI;

        private VisionExecutionResult associatedResult;
        private string summaryDescription;
        #endregion
    }
}

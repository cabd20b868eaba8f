/*
 * Holds an arc or circle marker defined in vision units (center and radius) and works out its
 * pixel geometry once a camera is associated. The constructor sets the pixel origin and radius to
 * zero, a full 360 opening angle and a thickness of 3. AssociateCamera calls the base first and
 * then converts, so the image values stay at zero until a camera is attached.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers
{
    public class ArcMarker : ScalableMarker
    {
        #region Constructor 
        public ArcMarker(ILanguageService languageService,
            ILogService logService,
            string visionToolName, 
            double x, double y, double radius,
            VisionExecutionResult associatedResult,
            DisplayColor color) : 
            base(languageService, logService, visionToolName, associatedResult)
        {
            this.Color = color;
            this.Origin = new MarkerPoint(x, y);
            this.Radius = radius;
            this.ImageOrigin = new MarkerPoint();
            this.ImageRadius = 0;
            this.LineThickness = 3;
            this.OpeningAngle = 360;
        }
        #endregion
        #region Convert coordinates
        public override void AssociateCamera(RemoteCamera camera)
        {
            base.AssociateCamera(camera);
            ConvertFromVisionToPixel();
        }

        /// <summary>
        /// The pixel radius divides by the mean of the two axis scales. For example, 10 mm with
        /// MMPerPixelX 0.1 and MMPerPixelY 0.3 gives 10 / 0.2 = 50 pixels. The thickness is the
        /// default 3 multiplied by the inherited Scale.
        /// </summary>
        private void ConvertFromVisionToPixel()
        {
            // Convert origin
            ConvertToPixel(this.Origin, this.ImageOrigin);

            // Convert radius to pixel : average of vertical and horizontal scale
            ImageRadius = Radius / ((MMPerPixelY + MMPerPixelX) / 2);

            // Adjust thickness
            LineThickness = 3 * Scale;
        }
        #endregion

        public DisplayColor Color { get; private set; }
        public MarkerPoint ImageOrigin { get; set; }
        public MarkerPoint Origin { get; set; }
        public double ImageRadius { get; set; }
        public double Radius { get; set; }
        public double OpeningAngle { get; set; }
        public double LineThickness { get; set; }
    }
}

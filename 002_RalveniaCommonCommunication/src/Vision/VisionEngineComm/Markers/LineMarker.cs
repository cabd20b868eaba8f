/*
 * Shows a line from StartPoint to EndPoint, given in vision units. Both ends are converted to
 * pixels when a camera is associated, and the stroke width is set from the marker's Scale.
 */
namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers
{
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;

    public class LineMarker : ScalableMarker
    {
        /// <summary>
        /// Set once in the constructor; only this class can change it.
        /// </summary>
        public DisplayColor Color { get; private set; }

        public MarkerPoint ImageStartPoint { get; set; }
        public MarkerPoint StartPoint { get; set; }

        public MarkerPoint ImageEndPoint { get; set; }
        public MarkerPoint EndPoint { get; set; }

        public double LineThickness { get; set; }

        public LineMarker(ILanguageService languageService, ILogService logService, string visionToolName, double xStart, double yStart, double xEnd, double yEnd, VisionExecutionResult associatedResult, DisplayColor color) : base(languageService, logService, visionToolName, associatedResult)
        {
            Color = color;
            StartPoint = new MarkerPoint(xStart, yStart);
            EndPoint = new MarkerPoint(xEnd, yEnd);
            // Created empty here and filled in place by ConvertFromVisionToPixel.
            ImageStartPoint = new MarkerPoint();
            ImageEndPoint = new MarkerPoint();
        }

        public override void AssociateCamera(RemoteCamera camera)
        {
            base.AssociateCamera(camera);

            ConvertFromVisionToPixel();
            // Thickness follows the inherited Scale after association, so a Scale of 1.5 gives
            // 3.0; until AssociateCamera runs it stays 0.
            LineThickness = 2.0 * Scale;
        }

        private void ConvertFromVisionToPixel()
        {
            ConvertToPixel(StartPoint, ImageStartPoint);
            ConvertToPixel(EndPoint, ImageEndPoint);
        }
    }

}

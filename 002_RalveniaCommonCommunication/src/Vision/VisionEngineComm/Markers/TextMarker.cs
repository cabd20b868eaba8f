namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers
{
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;

    /// <summary>
    /// A text label placed at a world position. It has no interactive editing.
    /// </summary>
    public class TextMarker : MarkerBase
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the origin of this text marker after being converted to pixels.
        /// </summary>
        public MarkerPoint ImageOrigin { get; set; }

        /// <summary>
        /// Gets or sets the origin of this text marker (in world units).
        /// </summary>
        public MarkerPoint Origin { get; set; }

        /// <summary>
        /// Gets or sets the text that is displayed in this marker.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the background color of this text marker
        /// </summary>
        public TextMarkerBackgroundColor BackgroundColor { get; set; }

        /// <summary>
        /// Gets or sets the font size of this text marker
        /// </summary>
        public int FontSize { get; set; }

        /// <summary>
        /// Gets or sets the background opacity
        /// </summary>
        public double Opacity { get; set; }

        #endregion

        /// <summary>
        /// Defaults are size 50 text on a transparent background with 0.35 opacity.
        /// </summary>
        public TextMarker(ILanguageService languageService, ILogService logService, string visionToolName, double xOrigin, double yOrigin, string text, VisionExecutionResult associatedResult)
            : base(languageService, logService, visionToolName, associatedResult)
        {
            this.Origin = new MarkerPoint(xOrigin, yOrigin);
            this.Text = text;
            this.BackgroundColor = TextMarkerBackgroundColor.Transparent;
            this.FontSize = 50;
            this.Opacity = 0.35;
            // Stays at zero until AssociateCamera converts Origin into pixels.
            this.ImageOrigin = new MarkerPoint();
        }

        /// <summary>
        /// Pixel placement needs the camera's scale, so the conversion runs only once a camera is
        /// known.
        /// </summary>
        public override void AssociateCamera(RemoteCamera camera)
        {
            base.AssociateCamera(camera);
            this.ConvertFromVisionToPixel();
        }

        private void ConvertFromVisionToPixel()
        {
            this.ConvertToPixel(this.Origin, this.ImageOrigin);
        }
    }
}

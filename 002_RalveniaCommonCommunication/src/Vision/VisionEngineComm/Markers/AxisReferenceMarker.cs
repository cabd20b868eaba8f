/*
 * Draws a pair of perpendicular reference axes and keeps the vision-space origin, angle and length
 * next to the pixel-space origin, the two arm end points, the angle and the length. Associating a
 * camera projects the vision values to pixels. Move and Rotate change the pixel origin or the
 * angle. ConvertFromPixelToVision then recomputes the mm origin and the pixel end points, and
 * NotifyPropertyChanged informs bindings. After each conversion the image angle is the negated
 * vision angle.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers
{
    public class AxisReferenceMarker : MarkerBase, ITranslatableMarker, IRotatableMarker
    {
        public DisplayColor Color { get; private set; }
        public MarkerPoint ImageOrigin { get; set; }
        public double ImageAngle { get; set; }
        public double ImageLength { get; set; }
        public MarkerPoint ImageLine1End { get; set; }
        public MarkerPoint ImageLine2End { get; set; }

        public MarkerPoint Origin { get; set; }
        public double Angle { get; set; }
        public double Length { get; set; }

        /// <summary>
        /// Passes null as the associated result to the base. All image values start empty or zero
        /// until AssociateCamera runs the first conversion.
        /// </summary>
        public AxisReferenceMarker(ILanguageService languageService, 
            ILogService logService,
            string visionToolName, 
            double xOrigin, double yOrigin, double angle, double length, DisplayColor color) : base(languageService, logService, visionToolName, null)
        {
            this.Color = color;
            this.Origin = new MarkerPoint(xOrigin, yOrigin);
            this.Angle = angle;
            this.Length = length;

            this.ImageOrigin = new MarkerPoint();
            this.ImageAngle = 0;
            this.ImageLength = 0;
            this.ImageLine1End = new MarkerPoint();
            this.ImageLine2End = new MarkerPoint();
        }

        #region Convert coordinates
        public override void AssociateCamera(RemoteCamera camera)
        {
            base.AssociateCamera(camera);
            ConvertFromVisionToPixel();
        }

        private void ConvertFromVisionToPixel()
        {
            // Convert origin
            ConvertToPixel(this.Origin, this.ImageOrigin);

            // Convert angle
            this.ImageAngle = Angle;

            // Convert line 1 end point
            MarkerPoint line1End;
            // The first arm points along Angle and the second along Angle + 90, so the second arm
            // is the perpendicular axis. Both start at the same vision origin.
            MarkerBase.CalculateEndPoint(this.Origin, this.Angle, this.Length, out line1End);
            ConvertToPixel(line1End, this.ImageLine1End);

            // Convert line 2 end point
            MarkerPoint line2End;
            // Both axes are built from the vision origin; both end points then go through
            // ConvertToPixel.
            MarkerBase.CalculateEndPoint(this.Origin, this.Angle + 90, this.Length, out line2End);
            ConvertToPixel(line2End, this.ImageLine2End);

            // ImageLength is the pixel distance between the two arm tips, not the length of one
            // arm. With equal scales and Length 10 mm, the tips are 10·√2 ≈ 14.14 mm apart before
            // scaling.
            this.ImageLength = MarkerPoint.DistanceBetween(this.ImageLine1End, this.ImageLine2End);
            // The pixel angle uses the opposite sign, so Angle 30 gives ImageAngle -30.
            this.ImageAngle = -Angle;

            NotifyPropertyChanged();
        }

        /// <summary>
        /// Runs after the pixel origin or Angle has changed. It converts ImageOrigin back to mm and
        /// then rebuilds both pixel end points from the updated Origin, so the arms follow the
        /// moved origin. It raises no change notification itself; Move and Rotate do that
        /// afterwards.
        /// </summary>
        private void ConvertFromPixelToVision()
        {
            // Convert origin
            ConvertToMM(this.ImageOrigin, this.Origin);

            // Convert line 1 end point
            MarkerPoint line1End;
            MarkerBase.CalculateEndPoint(Origin, Angle, Length, out line1End);
            ConvertToPixel(line1End, ImageLine1End);

            // Convert line 2 end point
            MarkerPoint line2End;
            MarkerBase.CalculateEndPoint(Origin, Angle + 90, Length, out line2End);
            ConvertToPixel(line2End, ImageLine2End);

            this.ImageLength = MarkerPoint.DistanceBetween(this.ImageLine1End, this.ImageLine2End);
            this.ImageAngle = -Angle;
        }

        #endregion

        #region IRotatableMarker members

        public void Move(MoveMode mode, double dx, double dy)
        {
            // The mode argument is not used. dx and dy are pixel offsets applied to ImageOrigin,
            // and the vision origin is then derived from it.
            this.ImageOrigin.Shift(dx, dy);
            ConvertFromPixelToVision();
            NotifyPropertyChanged();
        }

        public void GetRotationOrigin(RotationMode mode, out MarkerPoint origin, out double angle)
        {
            // Returns the ImageOrigin object itself as the pivot, together with the angle in image
            // convention (-Angle).
            origin = this.ImageOrigin;
            angle = -Angle;
        }

        public void Rotate(RotationMode mode, double angle)
        {
            // The incoming angle is in image convention, so it is stored negated. Rotate(30) sets
            // Angle to -30, and the next conversion makes ImageAngle 30. The mode argument is
            // ignored.
            this.Angle = -angle;

            ConvertFromPixelToVision();
            NotifyPropertyChanged();
        }

        private void NotifyPropertyChanged()
        {
            // Origin and Length are not announced here; only the pixel values and Angle are.
            base.OnPropertyChanged(nameof(ImageOrigin));
            base.OnPropertyChanged(nameof(ImageAngle));
            base.OnPropertyChanged(nameof(Angle));
            base.OnPropertyChanged(nameof(ImageLine1End));
            base.OnPropertyChanged(nameof(ImageLine2End));
            base.OnPropertyChanged(nameof(ImageLength));
        }
        #endregion
    }
}

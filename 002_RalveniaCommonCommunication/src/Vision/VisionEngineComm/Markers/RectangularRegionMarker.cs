/*
 * Shows a rectangle, optionally with an outer padding rectangle, built from the centre, size and
 * angle given at construction, and keeps one copy in vision coordinates and one in pixels.
 * AssociateCamera and Update derive the pixel corners and edge midpoints from the vision values.
 * Move, Resize and Rotate edit pixel values and convert them back to vision values; Resize and
 * Rotate then regenerate every pixel point through Update. Each edit ends by raising change
 * notifications for the pixel points.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers
{
	public class RectangularRegionMarker : MarkerBase, ITranslatableMarker, IResizableMarker, IRotatableMarker
	{
		public MarkerPoint ImageOrigin { get; set; }
		public MarkerPoint ImageTopLeft { get; set; }
		public MarkerPoint ImageTopRight { get; set; }
		public MarkerPoint ImageBottomLeft { get; set; }
		public MarkerPoint ImageBottomRight { get; set; }
		public MarkerPoint ImagePaddingTopLeft { get; set; }
		public MarkerPoint ImagePaddingTopRight { get; set; }
		public MarkerPoint ImagePaddingBottomLeft { get; set; }
		public MarkerPoint ImagePaddingBottomRight { get; set; }
		public MarkerPoint ImageMiddleLeft { get; set; }
		public MarkerPoint ImageMiddleRight { get; set; }
		public double ImageHeight { get; set; }
		public double ImageWidth { get; set; }
		public double ImageAngle { get; set; }

		public MarkerPoint Origin { get; set; }
		public double Height { get; set; }
		public double Width { get; set; }
		public double Angle { get; set; }
		public bool UsePadding { get; private set; }
		public double PaddingHeight { get; set; }
		public double PaddingWidth { get; set; }
		public bool CanRotate { get; set; }

		public RectangularRegionMarker(
			ILanguageService languageService,
			ILogService logService,
			double x,
			double y,
			double width,
			double height,
			double angle,
			double paddingX,
			double paddingY,
			bool canRotate,
			string ownerName) : base(languageService, logService, ownerName, null)
		{
			Origin = new MarkerPoint(x, y);
			Height = height;
			Width = width;
			// Without rotation the angle is forced to 0, whatever was passed.
			Angle = canRotate ? angle : 0;
			CanRotate = canRotate;
			PaddingWidth = paddingX;
			PaddingHeight = paddingY;
			// Padding is drawn only when both paddings are non-zero; a single zero value disables
			// both.
			UsePadding = paddingX != 0 && paddingY != 0;

			ImageOrigin = new MarkerPoint();
			ImageHeight = 0;
			ImageWidth = 0;
			ImageAngle = 0;

			ImageTopLeft = new MarkerPoint();
			ImageMiddleLeft = new MarkerPoint();
			ImageMiddleRight = new MarkerPoint();
			ImageTopRight = new MarkerPoint();
			ImageBottomLeft = new MarkerPoint();
			ImageBottomRight = new MarkerPoint();
			ImagePaddingTopLeft = new MarkerPoint();
			ImagePaddingTopRight = new MarkerPoint();
			ImagePaddingBottomLeft = new MarkerPoint();
			ImagePaddingBottomRight = new MarkerPoint();
		}

		public override void AssociateCamera(RemoteCamera camera)
		{
			base.AssociateCamera(camera);
			ConvertFromVisionToPixel();
		}

		/// <summary>
		/// Corners are built from the edge midpoints. With Width 4 and Height 2, mr and ml lie 2 on
		/// either side of Origin along Angle, and each corner lies 1 on either side of its midpoint
		/// along Angle + 90.
		/// </summary>
		void ConvertFromVisionToPixel()
		{
			ConvertToPixel(Origin, ImageOrigin);
			var w = Width / 2;
			var h = Height / 2;
			var a = Angle;

			MarkerPoint mr;
			CalculateEndPoint(Origin, a, w, out mr);

			MarkerPoint tr;
			CalculateEndPoint(mr, a + 90, h, out tr);

			MarkerPoint br;
			CalculateEndPoint(mr, a + 90, -h, out br);

			MarkerPoint ml;
			CalculateEndPoint(Origin, a, -w, out ml);

			MarkerPoint tl;
			CalculateEndPoint(ml, a + 90, h, out tl);

			MarkerPoint bl;
			CalculateEndPoint(ml, a + 90, -h, out bl);

			ConvertToPixel(bl, ImageBottomLeft);
			ConvertToPixel(br, ImageBottomRight);
			ConvertToPixel(tr, ImageTopRight);
			ConvertToPixel(tl, ImageTopLeft);
			ConvertToPixel(ml, ImageMiddleLeft);
			ConvertToPixel(mr, ImageMiddleRight);

			// Padding adds its full value to each half extent, so Width 4 with PaddingWidth 1
			// gives a padded box 6 wide; when padding is off, the padding points keep their
			// previous values.
			if (UsePadding)
			{
				w += PaddingWidth;
				h += PaddingHeight;
				CalculateEndPoint(Origin, a, w, out mr);
				CalculateEndPoint(mr, a + 90, h, out tr);
				CalculateEndPoint(mr, a + 90, -h, out br);
				CalculateEndPoint(Origin, a, -w, out ml);
				CalculateEndPoint(ml, a + 90, h, out tl);
				CalculateEndPoint(ml, a + 90, -h, out bl);

				ConvertToPixel(bl, ImagePaddingBottomLeft);
				ConvertToPixel(br, ImagePaddingBottomRight);
				ConvertToPixel(tr, ImagePaddingTopRight);
				ConvertToPixel(tl, ImagePaddingTopLeft);
			}

			ImageWidth = MarkerPoint.DistanceBetween(ImageTopRight, ImageTopLeft);
			ImageHeight = MarkerPoint.DistanceBetween(ImageTopRight, ImageBottomRight);
			ImageAngle = Angle;
		}

		/// <summary>
		/// Rebuilds an unrotated box around ImageOrigin from the pixel width and height, with a at
		/// 0 whatever ImageAngle is. It converts the right midpoint and the right corners to
		/// millimetres, then measures Width as twice the origin-to-midpoint distance and Height
		/// between the right corners.
		/// </summary>
		void ConvertFromPixelToVision()
		{
			ConvertToMM(ImageOrigin, Origin);
			var w = ImageWidth / 2;
			var h = ImageHeight / 2;
			var a = 0;
			MarkerPoint mr;
			CalculateEndPoint(ImageOrigin, a, w, out mr);

			MarkerPoint tr;
			CalculateEndPoint(mr, a + 90, h, out tr);

			MarkerPoint br;
			CalculateEndPoint(mr, a + 90, -h, out br);

			MarkerPoint ml;
			CalculateEndPoint(ImageOrigin, a, -w, out ml);

			MarkerPoint tl;
			CalculateEndPoint(ml, a + 90, h, out tl);

			MarkerPoint bl;
			CalculateEndPoint(ml, a + 90, -h, out bl);

			var mmMr = new MarkerPoint();
			var mmTr = new MarkerPoint();
			var mmBr = new MarkerPoint();
			ConvertToMM(mr, mmMr);
			ConvertToMM(tr, mmTr);
			ConvertToMM(br, mmBr);
			Width = MarkerPoint.DistanceBetween(Origin, mmMr) * 2;
			Height = MarkerPoint.DistanceBetween(mmTr, mmBr);
			Angle = ImageAngle;
		}

		void NotifyPropertyChanged()
		{
			OnPropertyChanged("ImageOrigin");
			OnPropertyChanged("ImageBottomLeft");
			OnPropertyChanged("ImageBottomRight");
			OnPropertyChanged("ImageTopRight");
			OnPropertyChanged("ImageTopLeft");
			OnPropertyChanged("ImageMiddleLeft");
			OnPropertyChanged("ImageMiddleRight");
			OnPropertyChanged("ImagePaddingBottomLeft");
			OnPropertyChanged("ImagePaddingBottomRight");
			OnPropertyChanged("ImagePaddingTopRight");
			OnPropertyChanged("ImagePaddingTopLeft");
		}

		/// <summary>
		/// Every pixel point, padding points included, shifts by the same amount, so ImageWidth and
		/// ImageHeight stay valid; mode is not used.
		/// </summary>
		public void Move(MoveMode mode, double dx, double dy)
		{
			ImageOrigin.Shift(dx, dy);
			ImageBottomLeft.Shift(dx, dy);
			ImageBottomRight.Shift(dx, dy);
			ImageTopRight.Shift(dx, dy);
			ImageTopLeft.Shift(dx, dy);
			ImageMiddleLeft.Shift(dx, dy);
			ImageMiddleRight.Shift(dx, dy);

			ImagePaddingBottomLeft.Shift(dx, dy);
			ImagePaddingBottomRight.Shift(dx, dy);
			ImagePaddingTopRight.Shift(dx, dy);
			ImagePaddingTopLeft.Shift(dx, dy);

			ConvertFromPixelToVision();
			NotifyPropertyChanged();
		}

		/// <summary>
		/// The size changes by the full drag and the centre moves by half of it, so on an unrotated
		/// box the opposite corner stays put. For example, BottomRight with dx 10 and dy 6 adds 10
		/// to the width and 6 to the height and shifts the centre by (5, 3).
		/// </summary>
		public void Resize(ResizeMode mode, double dx, double dy)
		{
			var shiftX = dx / 2;
			var shiftY = dy / 2;

			switch (mode)
			{
				case ResizeMode.TopLeft:
					ImageWidth -= dx;
					ImageHeight -= dy;
					ImageOrigin.Shift(shiftX, shiftY);
					break;
				case ResizeMode.TopRight:
					ImageWidth += dx;
					ImageHeight -= dy;
					ImageOrigin.Shift(shiftX, shiftY);
					break;
				case ResizeMode.BottomLeft:
					ImageWidth -= dx;
					ImageHeight += dy;
					ImageOrigin.Shift(shiftX, shiftY);
					break;
				case ResizeMode.BottomRight:
					ImageWidth += dx;
					ImageHeight += dy;
					ImageOrigin.Shift(shiftX, shiftY);
					break;
			}

			ConvertFromPixelToVision();
			// Pixel corners are regenerated from the new vision values instead of being shifted
			// one by one.
			Update();
		}

		/// <summary>
		/// Returns the ImageOrigin object itself, not a copy, and the negated ImageAngle; Rotate
		/// stores the negation of what it receives, so passing this angle back leaves ImageAngle
		/// unchanged.
		/// </summary>
		public void GetRotationOrigin(RotationMode mode, out MarkerPoint origin, out double angle)
		{
			origin = ImageOrigin;
			angle = -ImageAngle;
		}

		public void Rotate(RotationMode mode, double angle)
		{
			ImageAngle = -angle;
			ConvertFromPixelToVision();
			Update();
		}

		/// <summary>
		/// Shared by Resize and Rotate, this recomputes all pixel points from the vision values and
		/// announces them.
		/// </summary>
		public void Update()
		{
			ConvertFromVisionToPixel();
			NotifyPropertyChanged();
		}
	}
}

/*
 * Shows a vision tool instance's line region of interest as an editable marker and keeps its
 * geometry twice: once in vision coordinates (Origin, Angle, Length, Start, End) and once in
 * pixels (the Image members). The constructor reads the tool's xpos, ypos, angle and length
 * properties, placed relative to another tool when a reference tool is named, and AssociateCamera
 * then derives the pixel geometry. Edits flow in both directions. Move changes the pixel end
 * points and converts them back to vision values, tool property changes are merged into the vision
 * values and turned into pixels again, and UpdateRoi writes the vision values back to the tool.
 */
using System.ComponentModel;
using System.Linq;
using Ralvenia.Common.Communication.Vision;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers
{
	public class LineRoiMarker : RoiMarkerBase
	{
		/// <summary>
		/// Property handles found once by GetLineRoiProperties; relativeToProperty is null when the
		/// tool has no relativetoolname property.
		/// </summary>
		readonly VisionToolInstanceProperty xProperty;
		readonly VisionToolInstanceProperty yProperty;
		readonly VisionToolInstanceProperty angleProperty;
		readonly VisionToolInstanceProperty lengthProperty;
		readonly VisionToolInstanceProperty relativeToProperty;

		public static bool IsLineRoi(VisionToolInstance visionToolInstance)
		{
			VisionToolInstanceProperty x;
			VisionToolInstanceProperty y;
			VisionToolInstanceProperty angle;
			VisionToolInstanceProperty length;
			VisionToolInstanceProperty relativeTo;

			return GetLineRoiProperties(
				visionToolInstance: visionToolInstance,
				x: out x,
				y: out y,
				angle: out angle,
				length: out length,
				relativeTo: out relativeTo);
		}

		/// <summary>
		/// Each name must match exactly, and only the first match is taken, so later duplicates are
		/// ignored; relativeTo is optional and does not affect the result.
		/// </summary>
		public static bool GetLineRoiProperties(VisionToolInstance visionToolInstance, out VisionToolInstanceProperty x, out VisionToolInstanceProperty y, out VisionToolInstanceProperty angle, out VisionToolInstanceProperty length, out VisionToolInstanceProperty relativeTo)
		{
			var properties = visionToolInstance.Properties;
			length = properties.FirstOrDefault(p => p.PropertyName == "length");
			x = properties.FirstOrDefault(p => p.PropertyName == "xpos");
			y = properties.FirstOrDefault(p => p.PropertyName == "ypos");
			angle = properties.FirstOrDefault(p => p.PropertyName == "angle");
			relativeTo = properties.FirstOrDefault(p => p.PropertyName == "relativetoolname");

			return length != null && x != null && y != null && angle != null;
		}

		public override bool IsRoiValid
		{
			// Invalid only when the named reference tool exists but has no world position; a
			// missing relativetoolname property or an unknown tool name both count as valid.
			get
			{
				if (relativeToProperty == null)
					return true;
				
				var relativeToTool = GetVisionTool(relativeToProperty.CurrentValueAsString);
				if (relativeToTool == null)
					return true;
				
				var pos = vsGetWorldPosition(relativeToTool, 0, 0);
				return pos != null;
			}
		}

		/// <summary>
		/// Pixel copies of the geometry; they stay empty until AssociateCamera fills them, and Move
		/// edits ImageStart and ImageEnd directly.
		/// </summary>
		public MarkerPoint ImageCoordinateOrigin { get; set; }
		public double ImageCoordinateOriginAngle { get; set; }
		public MarkerPoint ImageOrigin { get; set; }
		public MarkerPoint ImageStart { get; set; }
		public MarkerPoint ImageEnd { get; set; }
		public double ImageLength { get; set; }
		public double ImageAngle { get; set; }

		public MarkerPoint CoordinateOrigin { get; set; }
		public double CoordinateOriginAngle { get; set; }
		public MarkerPoint Origin { get; set; }
		public MarkerPoint Start { get; set; }
		public MarkerPoint End { get; set; }
		public double Angle { get; set; }
		public double Length { get; set; }

		public LineRoiMarker(
			ILanguageService languageService,
			ILogService logService,
			System.Func<VisionToolInstance[]> visionToolInstanceFinder,
			VisionToolInstance visionToolInstance) : base(
				languageService: languageService,
				logService: logService,
				visionToolInstanceFinder: visionToolInstanceFinder,
				visionToolInstance: visionToolInstance)
		{
			// The result is not checked, so the instance should pass IsLineRoi, because the four
			// required handles are used right after.
			GetLineRoiProperties(
				visionToolInstance: visionToolInstance,
				x: out xProperty,
				y: out yProperty,
				angle: out angleProperty,
				length: out lengthProperty,
				relativeTo: out relativeToProperty
			);

			UpdatePropertyEventMonitoring(true);

			float x;
			float y;
			float a;
			// Tool values are mapped into vision coordinates through the reference tool, if any;
			// pixel values come later, once a camera is associated.
			GetVisionPosition(
				relativeToProperty: relativeToProperty,
				xTool: xProperty.CurrentValueAsSingle,
				yTool: yProperty.CurrentValueAsSingle,
				angleTool: angleProperty?.CurrentValueAsSingle ?? 0.0f,
				xVision: out x,
				yVision: out y,
				angleVision: out a);

			InitializeCoordinateOrigin();
			Origin = new MarkerPoint(x, y);
			Angle = a;
			Length = lengthProperty.CurrentValueAsSingle;
			// These objects must exist before AssociateCamera, because the conversions write into
			// them rather than assigning new points.
			End = new MarkerPoint();
			Start = new MarkerPoint();
			ImageOrigin = new MarkerPoint();
			ImageAngle = 0.0;
			ImageLength = 0.0;
			ImageEnd = new MarkerPoint();
			ImageStart = new MarkerPoint();
			ImageCoordinateOrigin = new MarkerPoint();
			ImageCoordinateOriginAngle = 0.0;
		}

		/// <summary>
		/// Takes the reference tool's world position at (0, 0) and the theta of its first result;
		/// if the property, the tool or the position is missing, the origin stays at (0, 0) with
		/// angle 0.
		/// </summary>
		void InitializeCoordinateOrigin()
		{
			if (relativeToProperty != null)
			{
				var relativeToTool = GetVisionTool(relativeToProperty.CurrentValueAsString);
				if (relativeToTool != null)
				{
					var pos = vsGetWorldPosition(relativeToTool, 0, 0);
					if (pos != null)
					{
						CoordinateOrigin = new MarkerPoint(pos.X, pos.Y);
						// First throws InvalidOperationException if the tool has no results.
						CoordinateOriginAngle = relativeToTool.Results.First().ThetaPosition;
					}
				}
			}

			if (CoordinateOrigin == null)
			{
				CoordinateOrigin = new MarkerPoint(0, 0);
				CoordinateOriginAngle = 0.0;
			}
		}

		public override void AssociateCamera(RemoteCamera camera)
		{
			base.AssociateCamera(camera);
			ConvertFromVisionToPixel();
		}

		/// <summary>
		/// Start and End lie half the length on either side of Origin along Angle, so Length 10
		/// puts them 5 and -5 away; the angle is copied to pixel space unchanged.
		/// </summary>
		void ConvertFromVisionToPixel()
		{
			ConvertToPixel(CoordinateOrigin, ImageCoordinateOrigin);
			ImageCoordinateOriginAngle = CoordinateOriginAngle;
			ConvertToPixel(Origin, ImageOrigin);

			var l = Length / 2;
			MarkerPoint e;
			CalculateEndPoint(Origin, Angle, l, out e);
			End.X = e.X;
			End.Y = e.Y;

			MarkerPoint s;
			CalculateEndPoint(Origin, Angle, -l, out s);
			Start.X = s.X;
			Start.Y = s.Y;

			ConvertToPixel(End, ImageEnd);
			ConvertToPixel(Start, ImageStart);
			ImageLength = MarkerPoint.DistanceBetween(ImageStart, ImageEnd);
			ImageAngle = Angle;			
		}
		
		/// <summary>
		/// Driven by the pixel end points: the length is measured after conversion to millimetres,
		/// and the origin is their pixel midpoint, so ImageStart (10, 20) and ImageEnd (30, 40)
		/// give ImageOrigin (20, 30).
		/// </summary>
		void ConvertFromPixelToVision()
		{
			ConvertToMM(ImageCoordinateOrigin, CoordinateOrigin);
			CoordinateOriginAngle = ImageCoordinateOriginAngle;

			ConvertToMM(ImageEnd, End);
			ConvertToMM(ImageStart, Start);
			Length = MarkerPoint.DistanceBetween(Start, End);

			ImageOrigin.X = (ImageEnd.X + ImageStart.X) / 2;
			ImageOrigin.Y = (ImageEnd.Y + ImageStart.Y) / 2;
			ConvertToMM(ImageOrigin, Origin);

			ImageAngle = CalculateAngle(ImageOrigin, ImageEnd);
			Angle = ImageAngle;
		}

		void UpdatePropertyEventMonitoring(bool enable)
		{
			if (enable)
			{
				xProperty.PropertyChanged += VisionToolInstance_PropertyChanged;
				yProperty.PropertyChanged += VisionToolInstance_PropertyChanged;
				lengthProperty.PropertyChanged += VisionToolInstance_PropertyChanged;
				angleProperty.PropertyChanged += VisionToolInstance_PropertyChanged;
			}
			else
			{
				xProperty.PropertyChanged -= VisionToolInstance_PropertyChanged;
				yProperty.PropertyChanged -= VisionToolInstance_PropertyChanged;
				lengthProperty.PropertyChanged -= VisionToolInstance_PropertyChanged;
				angleProperty.PropertyChanged -= VisionToolInstance_PropertyChanged;
			}
		}

		void NotifyPropertyChanged()
		{
			OnPropertyChanged("ImageOrigin");
			OnPropertyChanged("ImageCoordinateOrigin");
			OnPropertyChanged("ImageEnd");
			OnPropertyChanged("ImageStart");
		}

		/// <summary>
		/// Converts the current origin back to tool values and replaces only the component whose
		/// property raised the event. It then maps the result into vision coordinates again, so the
		/// other components keep their marker values.
		/// </summary>
		void VisionToolInstance_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var x = Origin.X;
			var y = Origin.Y;

			float wx;
			float wy;
			float a;
			GetToolPosition(
				relativeToProperty: relativeToProperty,
				xVision: (float)x,
				yVision: (float)y,
				angleVision: (float)Angle,
				xTool: out wx,
				yTool: out wy,
				angleTool: out a);

			if (sender == xProperty)
				wx = xProperty.CurrentValueAsSingle;

			if (sender == yProperty)
				wy = yProperty.CurrentValueAsSingle;

			if (sender == angleProperty)
				a = angleProperty.CurrentValueAsSingle;

			if (sender == lengthProperty)
				Length = lengthProperty.CurrentValueAsSingle;

			float newX;
			float newY;
			float newA;
			GetVisionPosition(
				relativeToProperty: relativeToProperty,
				xTool: wx,
				yTool: wy,
				angleTool: a,
				xVision: out newX,
				yVision: out newY,
				angleVision: out newA);

			Origin.X = newX;
			Origin.Y = newY;
			Angle = newA;

			ConvertFromVisionToPixel();
			NotifyPropertyChanged();
		}

		/// <summary>
		/// Unsubscribing stops the tool properties from calling into a disposed marker and from
		/// keeping it reachable through their event lists.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			UpdatePropertyEventMonitoring(false);
			base.Dispose(disposing);
		}

		/// <summary>
		/// End1 moves only ImageStart, End2 moves only ImageEnd and Center moves both; any other
		/// mode shifts nothing but still reconverts and notifies.
		/// </summary>
		public override void Move(MoveMode mode, double dx, double dy)
		{
			switch (mode)
			{
				case MoveMode.Center:
					ImageStart.Shift(dx, dy);
					ImageEnd.Shift(dx, dy);
					break;
				case MoveMode.End1:
					ImageStart.Shift(dx, dy);
					break;
				case MoveMode.End2:
					ImageEnd.Shift(dx, dy);
					break;
			}

			ConvertFromPixelToVision();
			NotifyPropertyChanged();
		}

		public override void Resize(ResizeMode mode, double dx, double dy)
		{
		}

		public override void GetRotationOrigin(RotationMode mode, out MarkerPoint origin, out double angle)
		{
			origin = null;
			angle = 0.0;
		}

		public override void Rotate(RotationMode mode, double angle)
		{
		}

		public override void UpdateRoi(VisionToolInstance visionToolInstance)
		{
			// Detached so that any change notifications from the four writes below do not re-enter
			// VisionToolInstance_PropertyChanged while values are half written.
			UpdatePropertyEventMonitoring(false);

			// The round trip recomputes Start, End and the pixel points from the latest pixel end
			// points before the values are written out.
			ConvertFromPixelToVision();
			ConvertFromVisionToPixel();

			var x = Origin.X;
			var y = Origin.Y;

			float nx;
			float ny;
			float a;
			GetToolPosition(
				relativeToProperty: relativeToProperty,
				xVision: (float)x,
				yVision: (float)y,
				angleVision: (float)Angle,
				xTool: out nx,
				yTool: out ny,
				angleTool: out a);

			xProperty.CurrentValueAsSingle = nx;
			yProperty.CurrentValueAsSingle = ny;
			lengthProperty.CurrentValueAsSingle = (float)Length;
			angleProperty.CurrentValueAsSingle = a;

			UpdatePropertyEventMonitoring(true);
		}
	}
}

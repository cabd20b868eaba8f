/*
 * Holds one safety zone read from a controller parameter: a zone type, a location transform and
 * three dimensions, with change notification through NotifierBase. TryParse and ToString use the
 * same comma-separated order. For the two rectangular speed-restricted types, yaw, pitch and roll
 * are kept at zero.
 */
namespace Ralvenia.Common.Communication.Controllers
{
	using Core.Util;

	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;

	public class SafetyZoneConfiguration : NotifierBase
	{
		private SafetyZoneType zoneType;
		private double dimension1, dimension2, dimension3;
		private GplTransform location;

		/// <summary>
		/// Needs exactly ten comma-separated numbers: zone type, X, Y, Z, yaw, pitch, roll, then
		/// three dimensions. Parsing uses the invariant culture.
		/// </summary>
		public static bool TryParse(ParameterDatabase databaseID, string text, out SafetyZoneConfiguration config)
		{
			config = null;

			// Empty entries are dropped, so "1,,2,..." counts only the nonempty numbers toward the
			// ten.
			var parts = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length != 10)
				return false;

			var values = new List<double>();
			foreach (var part in parts)
			{
				double value;
				if (!double.TryParse(part, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
					return false;

				values.Add(value);
			}

			config = new SafetyZoneConfiguration(databaseID, values.ToArray());
			return true;
		}

		public ParameterDatabase DatabaseID { get; private set; }

		public SafetyZoneType ZoneType
		{
			get
			{
				return this.zoneType;
			}
			set
			{
				if (value == this.zoneType)
					return;

				// Zero dimensions become 100 through their setters before the type changes. A null
				// location, or one whose components sum to zero (including X=5, Y=-5 with the rest
				// zero), becomes X=200 with all other values zero.
				if (this.Dimension1 == 0D)
					this.Dimension1 = 100D;

				if (this.Dimension2 == 0D)
					this.Dimension2 = 100D;

				if (this.Dimension3 == 0D)
					this.Dimension3 = 100D;

				if (this.Location == null || this.Location.ToArray().Sum() == 0D)
					this.Location = new GplTransform(200, 0, 0, 0, 0, 0);

				this.zoneType = value;
				this.OnPropertyChanged("ZoneType");
			}
		}

		public GplTransform Location
		{
			get
			{
				return this.location;
			}
			set
			{
				// The angles are zeroed on the new transform built from value, not on value
				// itself.
				var transform = new GplTransform(value);

				if (this.ZoneType == SafetyZoneType.RectangularXYSpeedRestricted || this.ZoneType == SafetyZoneType.RectangularZSpeedRestricted)
				{
					transform.Yaw = 0;
					transform.Pitch = 0;
					transform.Roll = 0;
				}

				this.UpdateValue(transform, ref this.location, "Location");
			}
		}

		public double Dimension1
		{
			get
			{
				return this.dimension1;
			}
			set
			{
				// Clamps to at least 1: 0.5 and -3 both become 1.
				var newValue = Math.Max(1, value);

				this.UpdateValue(newValue, ref this.dimension1, "Dimension1");
			}
		}

		public double Dimension2
		{
			get
			{
				return this.dimension2;
			}
			set
			{
				var newValue = Math.Max(1, value);

				this.UpdateValue(newValue, ref this.dimension2, "Dimension2");
			}
		}

		public double Dimension3
		{
			get
			{
				return this.dimension3;
			}
			set
			{
				var newValue = Math.Max(1, value);

				this.UpdateValue(newValue, ref this.dimension3, "Dimension3");
			}
		}

		public SafetyZoneConfiguration(ParameterDatabase databaseID, double[] values)
		{
			this.DatabaseID = databaseID;
			// ZoneType must be set before Location so that the Location setter sees the new type
			// and zeroes the angles; unless the type equals the enum's default value, this also
			// runs the ZoneType defaults.
			this.ZoneType = (SafetyZoneType)values[0];
			this.Location = new GplTransform(values[1], values[2], values[3], values[4], values[5], values[6]);
			// Dimensions are written to the fields directly, replacing the 100 defaults without
			// going through the setters, so the minimum-of-1 clamp is not applied.
			this.dimension1 = values[7];
			this.dimension2 = values[8];
			this.dimension3 = values[9];
		}

		public string ToString()
		{
			var values = new List<double>();

			values.Add(this.Location.X);
			values.Add(this.Location.Y);
			values.Add(this.Location.Z);

			// Writes zero angles for rectangular speed-restricted zones regardless of what
			// Location holds.
			if (this.ZoneType == SafetyZoneType.RectangularXYSpeedRestricted || this.ZoneType == SafetyZoneType.RectangularZSpeedRestricted)
			{
				values.Add(0D);
				values.Add(0D);
				values.Add(0D);
			}
			else
			{
				values.Add(this.Location.Yaw);
				values.Add(this.Location.Pitch);
				values.Add(this.Location.Roll);
			}

			values.Add(this.Dimension1);
			values.Add(this.Dimension2);
			values.Add(this.Dimension3);

			var builder = new System.Text.StringBuilder();

			// The zone type goes first as its integer value, followed by X, Y, Z, yaw, pitch, roll
			// and the three dimensions, each preceded by a comma.
			builder.Append(StringUtils.ToString((int)this.ZoneType) ?? "");

			foreach (var value in values)
			{
				builder.Append(",");
				builder.Append(StringUtils.ToString(value) ?? "");
			}

			return builder.ToString();
		}
	}
}

/*
 * Converts joint positions to and from space-separated numbers or a double array. The static
 * helpers always use the invariant culture, while the TypeConverter overrides use the culture they
 * are given.
 */
namespace Ralvenia.Common.Communication.Controllers
{
	using System;
	using System.ComponentModel;
	using System.Globalization;
	using System.Linq;

	public class GplJointPositionTypeConverter : TypeConverter
	{
		public static string ToString(GplJointPosition jointPosition)
		{
			// Example: values 10, 20.5 and -3 give "10 20.5 -3".
			var vals = jointPosition.ToArray().Select(v => v.ToString(CultureInfo.InvariantCulture));
			var text = string.Join(" ", vals);

			return text;
		}

		public static GplJointPosition FromString(string text)
		{
			// Repeated spaces produce no empty entries, so "1  2 3" parses to [1, 2, 3]; a
			// non-numeric token throws FormatException from double.Parse.
			var ar = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();

			return new GplJointPosition(ar);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return true;

			if (sourceType == typeof(double[]))
				return true;

			// Any other source type is refused without consulting the base converter, unlike
			// CanConvertTo.
			return false;
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
				return true;

			if (destinationType == typeof(double[]))
				return true;

			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				var jointPos = value as GplJointPosition;
				if (jointPos != null)
				{
					// A null culture makes double.ToString fall back to the current culture, so
					// separators then follow the caller's settings.
					var vals = jointPos.ToArray().Select(v => v.ToString(culture));
					var text = string.Join(" ", vals);
					return text;
				}
			}

			if (destinationType == typeof(double[]))
			{
				var jointPos = value as GplJointPosition;
				if (jointPos != null)
				{
					return jointPos.ToArray();
				}
			}

			// Values that are not a GplJointPosition, and other destination types, fall through to
			// the base converter.
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var sValue = value as string;
			// An empty string is not parsed here and falls through to base.ConvertFrom, which
			// throws NotSupportedException.
			if (!string.IsNullOrEmpty(sValue))
			{
				var ar = sValue.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(v => double.Parse(v, culture)).ToArray();
				return new GplJointPosition(ar);
			}

			var dValue = value as double[];
			if (dValue != null)
			{
				return new GplJointPosition(dValue);
			}

			return base.ConvertFrom(context, culture, value);
		}
	}
}

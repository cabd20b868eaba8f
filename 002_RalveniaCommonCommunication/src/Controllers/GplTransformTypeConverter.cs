/*
 * Converts GplTransform values to and from space-separated lists of numbers. The static helpers
 * always format and parse with the invariant culture, while the TypeConverter overrides use the
 * culture passed in.
 */
namespace Ralvenia.Common.Communication.Controllers;

using System;
using System.Globalization;
using System.ComponentModel;
using System.Linq;
using Core.Util;

public class GplTransformTypeConverter : TypeConverter {
    /// <summary>
    /// Each element from ToArray becomes one token, e.g. elements 1.5 and -2 with delimiter ","
    /// give "1.5,-2".
    /// </summary>
    public static string ToString(GplTransform transform, string delimiter) {
        var text = transform.ToArray().Select((v) => v.ToString(CultureInfo.InvariantCulture));
        return string.Join(delimiter, text);
    }

    public static string ToString(GplTransform transform) {
        return ToString(transform, " ");
    }

    /// <summary>
    /// Runs of spaces are skipped, so "1  2" yields two values; only the space character splits,
    /// and double.Parse throws on any token that is not a number.
    /// </summary>
    public static GplTransform FromString(string text) {
        return new GplTransform(
            text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select((v) => double.Parse(v, CultureInfo.InvariantCulture))
                .ToArray());
    }

    /// <summary>
    /// Only string sources are accepted; any other type gets false without asking the base class.
    /// </summary>
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
        if (sourceType == typeof(string)) {
            return true;
        }
        return false;
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
        if (destinationType == typeof(string)) {
            return true;
        }
        return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
        if (destinationType == typeof(string)) {
            if (value is GplTransform transform) {
                // With a comma-decimal culture, 1.5 is written "1,5", so parsing it back needs the
                // same culture.
                var text = transform.ToArray().Select((v) => v.ToString(culture));
                return string.Join(" ", text);
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
        if (value is string text) {
            // Null or empty text falls through to the base converter instead of producing an empty
            // transform.
            if (!string.IsNullOrEmpty(text)) {
                return new GplTransform(
                    text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select((v) => double.Parse(v, culture))
                        .ToArray());
            }
        }
        return base.ConvertFrom(context, culture, value);
    }
}

using System;
using System.Globalization;

namespace Ralvenia.Common.Core.Util
{
    /// <summary>
    /// Basic-style conversions with the invariant culture, as the controller writes numbers.
    /// Text is read as a number first, so "12.7" gives the integer 13 (rounded to even on .5, as
    /// Convert does) and "-1" gives true. Text that is no number throws FormatException.
    /// </summary>
    public static class NumberUtils
    {
        public static bool IsNumeric(object value)
        {
            return value != null && double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out _);
        }

        public static double ConvertToDouble(this object value)
        {
            return value is string text
                ? double.Parse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture)
                : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        public static float ConvertToSingle(this object value)
        {
            return (float)ConvertToDouble(value);
        }

        public static int ConvertToInteger(this object value)
        {
            return Convert.ToInt32(ConvertToDouble(value));
        }

        public static int ToInteger(this object value)
        {
            return ConvertToInteger(value);
        }

        /// <summary>
        /// True for "True" or any non-zero number; false for "False" or zero.
        /// </summary>
        public static bool ConvertToBoolean(this object value)
        {
            if (value is string text && bool.TryParse(text.Trim(), out bool result))
            {
                return result;
            }

            return ConvertToDouble(value) != 0;
        }
    }
}

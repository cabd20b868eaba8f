using System;
using System.Globalization;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    /// <summary>
    /// Converts a <see cref="GplTransform"/> instance to a double array
    /// </summary>
    public class GplTransformToDoubleArrayConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Converts a <see cref="GplTransform"/> instance to an array of double values.
        /// </summary>
        /// <remarks>
        /// If the argument is not a <see cref="GplTransform"/>, an empty array is returned
        /// </remarks>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any other type gives a new empty array rather than null, so array consumers
            // always get a non-null value.
            if (value is GplTransform pos)
            {
                return pos.ToArray();
            }

            return new double[0];
        }

        /// <summary>
        /// Converts a double array to <see cref="GplTransform"/> or <c>null</c> if the argument is not the correct type
        /// </summary>
        /// <param name="value">The double array to convert</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>The result of the convert operation. This is always a <see cref="GplTransform"/> instance if the argument is a double[], resized to 6 elements; otherwise, <c>null</c></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double[] doubles)
            {
                // Array.Resize pads with zeros or truncates into a new array and leaves the
                // caller's array untouched. For example, {1,2,3} becomes {1,2,3,0,0,0} and an
                // 8-element array loses its last two values.
                if (doubles.Length != 6)
                {
                    Array.Resize(ref doubles, 6);
                }
                // When the length is already 6, the incoming array itself is passed on.
                return new GplTransform(doubles);
            }

            return null;
        }
    }
}

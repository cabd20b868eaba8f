using System;
using System.Globalization;
using System.Windows.Data;
using Ralvenia.Common.Communication.Controllers;

namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    /// <summary>
    /// Converts a <see cref="GplJointPosition"/> instance to a double array
    /// </summary>
    public class GplJointPositionToDoubleArrayConverter : IValueConverter
    {
        /// <summary>
        /// Converts a <see cref="GplJointPosition"/> instance to an array of double values.
        /// </summary>
        /// <remarks>
        /// If the argument is not a <see cref="GplJointPosition"/>, an empty array is returned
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
            if (value is GplJointPosition pos)
            {
                return pos.ToArray();
            }

            return new double[0];
        }

        /// <summary>
        /// Converts a double array to <see cref="GplJointPosition"/> or <c>null</c> if the argument is not the correct type
        /// </summary>
        /// <param name="value">The double array to convert</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>The result of the convert operation. This is always a <see cref="GplJointPosition"/> instance if the argument is a double[]; otherwise, <c>null</c></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double[] doubles)
            {
                // The array is passed on as it is, with no length check or padding, so its length
                // sets the number of values.
                return new GplJointPosition(doubles);
            }

            return null;
        }
    }
}

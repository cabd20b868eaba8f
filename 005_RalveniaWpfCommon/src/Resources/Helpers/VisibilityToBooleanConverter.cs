using System;
using System.Windows;
using System.Windows.Data;

namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    /// <summary>
    /// Converts between <see cref="Visibility"/> and <see cref="bool"/>.
    /// </summary>
    public class VisibilityToBooleanConverter : IValueConverter
    {
        #region Methods

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value to convert</param>
        /// <param name="targetType">The target type for the conversion</param>
        /// <param name="parameter">Additional parameters</param>
        /// <param name="culture">The Culture used</param>
        /// <returns>The converted value</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Visible maps to true; Hidden and Collapsed both give false, so a round trip
            // turns Hidden into Collapsed.
            if (value is Visibility)
            {
                var visibility = (Visibility)value;
                return visibility == Visibility.Visible;
            }

            // A null or non-Visibility value is treated as not visible instead of throwing.
            return false;
        }

        /// <summary>
        /// Converts the opposite direction.
        /// </summary>
        /// <param name="value">the value to convert back</param>
        /// <param name="targetType">The target type for the conversion</param>
        /// <param name="parameter">additional parameters</param>
        /// <param name="culture">the culture used</param>
        /// <returns>The converted value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // False and any non-bool value, including null, come back as Collapsed, so the element
            // also gives up its layout space.
            if (value is bool)
            {
                var boolean = (bool)value;
                return boolean ? Visibility.Visible : Visibility.Collapsed;
            }

            return Visibility.Collapsed;
        }

        #endregion Methods
    }
}

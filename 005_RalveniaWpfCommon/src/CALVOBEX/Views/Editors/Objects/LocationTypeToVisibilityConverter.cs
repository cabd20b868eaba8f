#region Using Directives

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using Ralvenia.Common.Communication.Managers.Projects.Variables;

#endregion

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Objects
{
    /// <summary>
    /// Shows an element only while the bound location kind equals the kind given as the converter
    /// parameter.
    /// </summary>
    internal class LocationTypeToVisibilityConverter: IValueConverter
    {
        #region Constructor

        /// <summary> Creates a new instance of LocationTypeToVisibilityConverter. </summary>

        public LocationTypeToVisibilityConverter()
        {
        }

        #endregion

        #region IValueConverter Members

        /// <summary> Modifies the source data before passing it to the target for display in the UI. </summary>
        /// <param name="value">      The value. </param>
        /// <param name="targetType"> The target type. </param>
        /// <param name="parameter">  The parameter. </param>
        /// <param name="culture">    The culture. </param>
        /// <returns> The converted value. </returns>

        public object Convert(
            Object value,
            Type targetType,
            Object parameter,
            CultureInfo culture)
        {
            // The parameter must be a boxed LocationType, and so must value. Any other type, or
            // null, makes the casts throw.
            LocationType locationType = (LocationType)parameter;
            return ((LocationType)value == locationType) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary> Modifies the target data before passing it to the source object. This method is called only in TwoWay bindings. </summary>
        /// <param name="value">      The target data being passed to the source. </param>
        /// <param name="targetType"> The target type. </param>
        /// <param name="parameter">  The parameter. </param>
        /// <param name="culture">    The culture. </param>
        /// <returns> The value to be passed to the source object. </returns>

        public object ConvertBack(
            Object value,
            Type targetType,
            Object parameter,
            CultureInfo culture)
        {
            // Visibility cannot be turned back into a location kind, so only one-way bindings are
            // supported.
            throw new NotSupportedException();
        }

        #endregion
    }
}

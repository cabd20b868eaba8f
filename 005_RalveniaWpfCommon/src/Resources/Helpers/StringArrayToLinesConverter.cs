namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Shows a string array as one line per item, and splits edited text back into an array, so
    /// a list of values can be edited in a multi-line text box.
    /// </summary>
    public class StringArrayToLinesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string[] lines ? string.Join(Environment.NewLine, lines) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value as string ?? string.Empty;

            return text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}

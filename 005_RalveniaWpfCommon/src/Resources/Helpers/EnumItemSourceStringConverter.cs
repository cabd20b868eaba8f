/*
 * Turns an array of enum values into a dictionary from each value to the text returned by the
 * static LanguageService, which can serve as an item source for display. LanguageService must be
 * assigned before the first conversion. ConvertBack returns null.
 */
using System;
using System.Collections.Generic;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    public class EnumItemSourceStringConverter : System.Windows.Data.IValueConverter
    {
        public static ILanguageService LanguageService { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var values = (Array)value;
            var dict = new Dictionary<Enum, string>();
            for (var i = 0; i < values.Length; i++)
            {
                var val = (Enum)values.GetValue(i);
                var text = LanguageService.GetLanguageText(val);
                // Each enum value may appear only once in the array, because Dictionary.Add throws
                // on a repeated key.
                dict.Add(val, text);
            }
            return dict;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}

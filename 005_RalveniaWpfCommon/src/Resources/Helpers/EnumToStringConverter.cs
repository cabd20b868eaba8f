/*
 * A binding converter that turns defined enum values into localized text through the static
 * LanguageService, which must be assigned before any enum value is converted. Null values,
 * non-enum values and undefined enum values, such as an out-of-range cast or an undeclared flag
 * combination, return the parameter's text, or an empty string when there is no parameter.
 * ConvertBack always returns null.
 */
namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Ralvenia.Common.Core.Language;

    public class EnumToStringConverter : IValueConverter
    {
        public static ILanguageService LanguageService { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string defaultText = parameter != null ? parameter.ToString() : string.Empty;

            if (value == null || !value.GetType().IsEnum)
            {
                return defaultText;
            }

            Enum enumValue = (Enum)value;

            // Enum.IsDefined only accepts declared members, so an undeclared flag combination
            // takes the fallback path.
            if (!Enum.IsDefined(enumValue.GetType(), enumValue))
            {
                return defaultText;
            }

            return LanguageService.GetLanguageText(enumValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Do not allow for two way binding.
            return null;
        }
    }
}

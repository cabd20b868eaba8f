namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Ralvenia.Common.Core.Language;

    /// <summary>
    /// Binds a localized text to an enum property: the text is turned into the enum value whose
    /// translation it is, and the value back into its translation.
    /// </summary>
    public class StringToEnumConverter : IValueConverter
    {
        public static ILanguageService LanguageService { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || !targetType.IsEnum)
            {
                return null;
            }

            return LanguageService.GetEnumFromString(targetType, value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Enum enumValue ? LanguageService.GetLanguageText(enumValue) : null;
        }
    }
}

namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;
    using Ralvenia.Common.Core.Language;

    /// <summary>
    /// Lists the localized texts of every value of an enum, given either a value of the enum or
    /// its type, e.g. as the items of a combo box.
    /// </summary>
    public class EnumToStringListConverter : IValueConverter
    {
        public static ILanguageService LanguageService { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Type enumType = value as Type ?? value?.GetType();
            if (enumType == null || !enumType.IsEnum)
            {
                return new string[0];
            }

            return Enum.GetValues(enumType).Cast<Enum>().Select(e => LanguageService.GetLanguageText(e)).ToArray();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Do not allow for two way binding.
            return null;
        }
    }
}

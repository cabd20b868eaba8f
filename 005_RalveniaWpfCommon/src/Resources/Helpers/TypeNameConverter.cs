namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Ralvenia.Common.Core.Language;

    public class TypeNameConverter : IValueConverter
    {
        public static ILanguageService LanguageService { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Type type = value?.GetType();

            if (type == null)
            {
                return null;
            }

            // E.g. a value of type Robot looks up "CALVOBEX_TypeName_Robot"; namespace and generic
            // arguments are not part of the key.
            string textID = $"CALVOBEX_TypeName_{type.Name}";

            return LanguageService.GetLanguageText(textID);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

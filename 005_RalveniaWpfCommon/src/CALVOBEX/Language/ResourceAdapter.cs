using System.Globalization;

using Ralvenia.Common.Core.Language;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language
{
    public static class ResourceAdapter
    {
        public static ILanguageService LanguageService { get; set; }

        /// <summary>
        /// Keys are prefixed, so a key named Foo is looked up as CALVOBEX_ActiproSyntaxEditor_Foo;
        /// LanguageService must be set before any call.
        /// </summary>
        public static string GetString(ResourceAdapterKey name)
        {
            var resourceName = string.Format("CALVOBEX_ActiproSyntaxEditor_{0}", name);
            return LanguageService.GetLanguageText(resourceName);
        }

        public static string GetString(ResourceAdapterKey name, params object[] args)
        {
            // The looked-up text is used as a format string with the current culture, so its
            // placeholders must match the arguments.
            var text = GetString(name);

            return string.Format(CultureInfo.CurrentCulture, text, args);
        }
    }
}

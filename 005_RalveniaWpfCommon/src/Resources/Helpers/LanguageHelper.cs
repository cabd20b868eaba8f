using Ralvenia.Common.Core.Language;

namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    /// <summary>
    /// Holds the application's language service for helpers that are created by XAML and so
    /// cannot be given it. It must be set at startup, before the first view is shown.
    /// </summary>
    public static class LanguageHelper
    {
        public static ILanguageService LanguageService { get; set; }
    }
}

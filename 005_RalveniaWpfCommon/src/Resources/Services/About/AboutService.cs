using System;
using System.Reflection;
using System.Windows;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Wpf.Common.Resources.Services.About
{
    /// <summary>
    /// Shows the application name (from <see cref="ApplicationNameKey"/>) and the version of the
    /// running program in a message box.
    /// </summary>
    public class AboutService : IAboutService
    {
        private readonly ILanguageService languageService;

        /// <summary>
        /// Must be set before Show; it names the language text to show as the application name.
        /// </summary>
        public String ApplicationNameKey { get; set; }

        public AboutService(ILanguageService languageService)
        {
            this.languageService = languageService;
        }

        public void Show()
        {
            string name = languageService.GetLanguageText(ApplicationNameKey);
            // GetEntryAssembly is null when the process was not started from a managed executable.
            // This library's version is then shown instead.
            Version version = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
            // The text format takes the name as {0} and the version as {1}.
            string text = string.Format(languageService.GetLanguageText("Common_AboutService_Text"), name, version);

            MessageBox.Show(text, languageService.GetLanguageText("Common_AboutService_Title"), MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}

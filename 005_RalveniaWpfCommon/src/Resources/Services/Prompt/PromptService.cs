using System.Linq;
using System.Windows;
using Microsoft.Win32;
using Ralvenia.Common.Core.Language;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.Resources.Services.Prompt
{
    /// <summary>
    /// Base of the prompt services: message boxes and file and folder dialogs, owned by the active
    /// window. Titles, captions, messages and filter names are language keys; a text that is no key
    /// (an already formatted message) is shown as it is, since the language service gives it back.
    /// </summary>
    public abstract class PromptService : IPromptService
    {
        private readonly ILanguageService languageService;

        protected PromptService(ILanguageService languageService)
        {
            this.languageService = languageService;
        }

        public bool SelectDirectory(string title, out string directoryName)
        {
            var dialog = new OpenFolderDialog { Title = Translate(title) };
            bool selected = ShowDialog(dialog);
            directoryName = selected ? dialog.FolderName : null;
            return selected;
        }

        public bool SelectFile(string title, string[] filters, string[] filterExtensions, string defaultExtension, bool allowMultiple, out string[] fileName)
        {
            var dialog = new OpenFileDialog
            {
                Title = Translate(title),
                Filter = BuildFilter(filters, filterExtensions),
                DefaultExt = defaultExtension,
                Multiselect = allowMultiple
            };
            bool selected = ShowDialog(dialog);
            fileName = selected ? dialog.FileNames : null;
            return selected;
        }

        public bool SelectOutputFile(string title, string[] filters, string[] filterExtensions, string defaultExtension, string defaultFileName, out string fileName)
        {
            var dialog = new SaveFileDialog
            {
                Title = Translate(title),
                Filter = BuildFilter(filters, filterExtensions),
                DefaultExt = defaultExtension,
                FileName = defaultFileName ?? string.Empty
            };
            bool selected = ShowDialog(dialog);
            fileName = selected ? dialog.FileName : null;
            return selected;
        }

        protected string Translate(string languageKey)
        {
            return languageService.GetLanguageText(languageKey);
        }

        /// <summary>Shows a message box; the caption and the message are translated.</summary>
        protected MessageBoxResult ShowMessage(string captionKey, string message, MessageBoxButton button, MessageBoxImage image)
        {
            Window owner = WindowUtils.GetActiveWindow();
            string text = Translate(message);
            string caption = Translate(captionKey);
            return owner != null ? MessageBox.Show(owner, text, caption, button, image) : MessageBox.Show(text, caption, button, image);
        }

        /// <summary>True when the user answers OK.</summary>
        protected bool AskOkayCancelConfirmation(string captionKey, string message, MessageBoxImage image)
        {
            return ShowMessage(captionKey, message, MessageBoxButton.OKCancel, image) == MessageBoxResult.OK;
        }

        private static bool ShowDialog(CommonDialog dialog)
        {
            Window owner = WindowUtils.GetActiveWindow();
            return (owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog()) == true;
        }

        /// <summary>One "Name (*.ext)|*.ext" entry per filter name and extension of the same index.</summary>
        private string BuildFilter(string[] filters, string[] filterExtensions)
        {
            return string.Join("|", filters.Select((filter, i) =>
            {
                string pattern = filterExtensions[i] == "*" ? "*.*" : "*." + filterExtensions[i].TrimStart('*', '.');
                return Translate(filter) + " (" + pattern + ")|" + pattern;
            }));
        }
    }
}

using System;
using System.IO;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Selection
{
    /// <summary>
    /// Asks the alias and the folder of a local project repository to link. The folder can be
    /// typed or browsed for; browsing into a folder with no alias yet names the alias after it.
    /// </summary>
    public class LinkRepositoryViewModel : ViewModelBase
    {
        private readonly IGDSPromptService calvoBexPromptService;
        private string alias;
        private string location;

        /// <summary>Called with true on accept and false on cancel.</summary>
        public Action<bool> SelectionMode { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }
        public DelegateCommand BrowseCommand { get; private set; }

        public string Alias
        {
            get => alias;
            set
            {
                // Accept is re-evaluated only when the value actually changed.
                if (UpdateValue(value, ref alias))
                    AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        public string Location
        {
            get => location;
            set
            {
                if (UpdateValue(value, ref location))
                    AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        public LinkRepositoryViewModel(ILanguageService languageService, ILogService logService, IGDSPromptService calvoBexPromptService)
            : base(languageService, logService)
        {
            this.calvoBexPromptService = calvoBexPromptService;
            alias = string.Empty;
            location = string.Empty;
            // Both fields must hold more than whitespace. Neither is checked against the file
            // system.
            AcceptCommand = new DelegateCommand(() => SelectionMode?.Invoke(true),
                () => !string.IsNullOrWhiteSpace(Alias) && !string.IsNullOrWhiteSpace(Location));
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false));
            BrowseCommand = new DelegateCommand(OnBrowse);
        }

        private void OnBrowse()
        {
            // A cancelled folder dialog leaves both Location and Alias as they were.
            if (!calvoBexPromptService.SelectDirectory(Translate("CALVOBEX_LinkRepositoryView_Title"), out string directory))
                return;

            Location = directory;
            // A typed alias is kept. Only a blank one is filled from the folder.
            if (string.IsNullOrWhiteSpace(Alias))
                Alias = Path.GetFileName(directory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
        }
    }
}

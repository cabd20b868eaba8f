using System;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Selection
{
    /// <summary>
    /// Asks the name of a library project: one of the offered projects, or a typed name.
    /// </summary>
    public class NewProjectLibraryViewModel : ViewModelBase
    {
        private readonly IGplNameService gplNameService;
        private string newName;

        public string[] AvailableLibraryProjects { get; private set; }

        /// <summary>Called with true on accept and false on cancel.</summary>
        public Action<bool> SelectionMode { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public string NewName
        {
            get => newName;
            set
            {
                if (UpdateValue(value, ref newName))
                    AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        public NewProjectLibraryViewModel(ILanguageService languageService, ILogService logService, IGplNameService gplNameService, string[] availableLibraryProjects)
            : base(languageService, logService)
        {
            this.gplNameService = gplNameService;
            // A null list becomes an empty one.
            AvailableLibraryProjects = availableLibraryProjects ?? new string[0];
            newName = string.Empty;
            AcceptCommand = new DelegateCommand(() => SelectionMode?.Invoke(true), CanAccept);
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false));
        }

        /// <summary>
        /// The name only has to be non-blank after trimming, with valid characters. It is not
        /// checked as a reserved name, and it need not be one of AvailableLibraryProjects.
        /// </summary>
        private bool CanAccept()
        {
            string name = NewName?.Trim();
            return !string.IsNullOrEmpty(name) && !gplNameService.AnyInvalidCharacters(name);
        }
    }
}

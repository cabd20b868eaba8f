using System;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences.Selection
{
    /// <summary>
    /// Asks the name of a new, copied or renamed sequence state. Uniqueness is the caller's check.
    /// </summary>
    public class NewSequenceStateViewModel : ViewModelBase
    {
        private readonly IGplNameService gplNameService;
        private string newName;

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

        public NewSequenceStateViewModel(ILanguageService languageService, ILogService logService, IGplNameService gplNameService)
            : base(languageService, logService)
        {
            this.gplNameService = gplNameService;
            // NewName starts empty rather than null, so accept is disabled until a name is typed.
            newName = string.Empty;
            AcceptCommand = new DelegateCommand(() => SelectionMode?.Invoke(true), CanAccept);
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false));
        }

        private bool CanAccept()
        {
            // The checks run on the trimmed name, so a whitespace-only name is rejected. NewName
            // itself is handed back untrimmed.
            string name = NewName?.Trim();
            return !string.IsNullOrEmpty(name) && !gplNameService.AnyInvalidCharacters(name) && !gplNameService.IsReservedName(name);
        }
    }
}

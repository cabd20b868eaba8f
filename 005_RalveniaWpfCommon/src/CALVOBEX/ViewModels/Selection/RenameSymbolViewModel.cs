using System;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Selection
{
    /// <summary>
    /// Asks a new name for a symbol or a project. The name is accepted when it is not empty,
    /// differs from the original, has no invalid characters and is not a reserved word.
    /// </summary>
    public class RenameSymbolViewModel : ViewModelBase
    {
        private readonly IGplNameService gplNameService;
        private string originalName;
        private string newName;

        /// <summary>True when a project is renamed rather than a symbol.</summary>
        public bool IsProjectName { get; private set; }

        /// <summary>Called with true on accept and false on cancel.</summary>
        public Action<bool> SelectionMode { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        /// <summary>The current name; setting it also seeds the new name.</summary>
        public string OriginalName
        {
            get => originalName;
            set
            {
                if (UpdateValue(value, ref originalName))
                    NewName = value;
            }
        }

        public string NewName
        {
            get => newName;
            set
            {
                if (UpdateValue(value, ref newName))
                    AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        public RenameSymbolViewModel(ILanguageService languageService, ILogService logService, IGplNameService gplNameService, bool isProjectName)
            : base(languageService, logService)
        {
            this.gplNameService = gplNameService;
            IsProjectName = isProjectName;
            newName = string.Empty;
            AcceptCommand = new DelegateCommand(() => SelectionMode?.Invoke(true), CanAccept);
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false));
        }

        private bool CanAccept()
        {
            string name = NewName?.Trim();
            return !string.IsNullOrEmpty(name) && name != OriginalName
                && !gplNameService.AnyInvalidCharacters(name) && !gplNameService.IsReservedName(name);
        }
    }
}

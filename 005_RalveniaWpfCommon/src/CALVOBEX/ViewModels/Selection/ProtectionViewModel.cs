using System;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Selection
{
    /// <summary>
    /// Asks the password (and, when protecting, the holder description) for a file. It only
    /// collects the entries: protecting and unprotecting are done by the protection service the
    /// caller hands them to.
    /// </summary>
    public class ProtectionViewModel : ViewModelBase
    {
        private string password;
        private string description;
        private bool canEditDescription;

        /// <summary>Name of the file being protected or unprotected.</summary>
        public string FileName { get; private set; }

        /// <summary>Called with true on accept and false on cancel.</summary>
        public Action<bool> SelectionMode { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public string Password
        {
            get => password;
            set
            {
                if (UpdateValue(value, ref password))
                    AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        public string Description
        {
            get => description;
            set => UpdateValue(value ?? string.Empty, ref description);
        }

        /// <summary>False when unprotecting: the stored description is only shown.</summary>
        public bool CanEditDescription
        {
            get => canEditDescription;
            set => UpdateValue(value, ref canEditDescription);
        }

        public ProtectionViewModel(ILanguageService languageService, ILogService logService, string fileName)
            : base(languageService, logService)
        {
            FileName = fileName;
            password = string.Empty;
            description = string.Empty;
            AcceptCommand = new DelegateCommand(() => SelectionMode?.Invoke(true), () => !string.IsNullOrWhiteSpace(Password));
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false));
        }
    }
}

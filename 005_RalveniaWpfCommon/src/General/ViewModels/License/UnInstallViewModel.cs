using System;
using System.Windows;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.General.ViewModels.License
{
    /// <summary>
    /// Shows the uninstall key produced when the licence was removed, so the user can keep it.
    /// </summary>
    public class UnInstallViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only in the constructor, so CopyCommand's CanExecute never needs to be raised again.
        /// </summary>
        public string UnInstallKey { get; private set; }

        public Action Close { get; set; }

        public DelegateCommand CopyCommand { get; private set; }

        public DelegateCommand CloseCommand { get; private set; }

        public UnInstallViewModel(ILanguageService languageService, ILogService logService, string key)
            : base(languageService, logService)
        {
            UnInstallKey = key;
            // Disabled for a null or empty key, so Clipboard.SetText is never handed one.
            CopyCommand = new DelegateCommand(() => Clipboard.SetText(UnInstallKey), () => !string.IsNullOrEmpty(UnInstallKey));
            CloseCommand = new DelegateCommand(() => Close?.Invoke());
        }
    }
}

using System;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.DataLogs.Edit
{
    /// <summary>
    /// Asks the name of a data log configuration; any name that is not blank is accepted.
    /// </summary>
    public class NewLogConfigurationNameViewModel : ViewModelBase
    {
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

        public NewLogConfigurationNameViewModel(ILanguageService languageService, ILogService logService)
            : base(languageService, logService)
        {
            newName = string.Empty;
            AcceptCommand = new DelegateCommand(() => SelectionMode?.Invoke(true), () => !string.IsNullOrWhiteSpace(NewName));
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false));
        }
    }
}

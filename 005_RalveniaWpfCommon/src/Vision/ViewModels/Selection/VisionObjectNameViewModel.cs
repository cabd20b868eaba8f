using System;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Selection
{
    /// <summary>
    /// Asks for the name of a new vision object (tool, process, model or template). The name is
    /// accepted only when it is not empty, has no invalid characters and is not reserved.
    /// </summary>
    public class VisionObjectNameViewModel : ViewModelBase
    {
        private readonly IGplNameService gplNameService;
        private string newName;

        /// <summary>Resource name of the object kind, e.g. "classifier".</summary>
        public string ResourceName { get; private set; }

        /// <summary>Display name of the object kind, shown as the prompt's heading.</summary>
        public string DisplayName { get; private set; }

        public string NewName
        {
            get => newName;
            set
            {
                if (UpdateValue(value, ref newName))
                    AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>Called with true on accept and false on cancel.</summary>
        public Action<bool> SelectionMode { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        public VisionObjectNameViewModel(ILanguageService languageService, ILogService logService, IGplNameService gplNameService,
            string resourceName, string displayName)
            : base(languageService, logService)
        {
            this.gplNameService = gplNameService;
            ResourceName = resourceName;
            DisplayName = displayName;
            newName = string.Empty;
            AcceptCommand = new DelegateCommand(() => SelectionMode?.Invoke(true), () => IsNameValid(NewName));
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false));
        }

        private bool IsNameValid(string name)
        {
            string trimmed = name?.Trim();
            return !string.IsNullOrEmpty(trimmed) && !gplNameService.AnyInvalidCharacters(trimmed) && !gplNameService.IsReservedName(trimmed);
        }
    }
}

using System;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Selection
{
    /// <summary>
    /// Asks the name and kind (cartesian or joint angles) of a new location.
    /// </summary>
    public class NewLocationViewModel : ViewModelBase
    {
        private readonly IGplNameService gplNameService;
        private string newName;
        private LocationType locationType;

        /// <summary>Called with true on accept and false on cancel.</summary>
        public Action<bool> SelectionMode { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public LocationType[] AvailableLocationTypes { get; private set; }

        public LocationType LocationType
        {
            get => locationType;
            // The kind plays no part in whether the dialog can be accepted.
            set => UpdateValue(value, ref locationType);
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

        public NewLocationViewModel(ILanguageService languageService, ILogService logService, IGplNameService gplNameService)
            : base(languageService, logService)
        {
            this.gplNameService = gplNameService;
            newName = string.Empty;
            // Every value of the enum is offered, in declaration order.
            AvailableLocationTypes = (LocationType[])Enum.GetValues(typeof(LocationType));
            AcceptCommand = new DelegateCommand(() => SelectionMode?.Invoke(true), CanAccept);
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false));
        }

        /// <summary>
        /// The name is checked trimmed, so " P1 " is judged as "P1", while NewName keeps the
        /// spaces. A null name fails.
        /// </summary>
        private bool CanAccept()
        {
            string name = NewName?.Trim();
            return !string.IsNullOrEmpty(name) && !gplNameService.AnyInvalidCharacters(name) && !gplNameService.IsReservedName(name);
        }
    }
}

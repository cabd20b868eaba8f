using System;
using System.Windows;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Selection
{
    /// <summary>
    /// Asks the name of a new variable and whether it is an array, and of what depth.
    /// </summary>
    public class NewVariableViewModel : ViewModelBase
    {
        private readonly IGplNameService gplNameService;
        private string newName;
        private bool canCreateArray;
        private bool canChangeIsArray;
        private bool isArray;
        private int depth;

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

        /// <summary>False hides the array choice.</summary>
        public bool CanCreateArray
        {
            get => canCreateArray;
            set
            {
                if (UpdateValue(value, ref canCreateArray))
                    OnPropertyChanged(nameof(ArrayVisibility));
            }
        }

        /// <summary>
        /// Collapsed rather than Hidden, so the hidden array choice takes no space.
        /// </summary>
        public Visibility ArrayVisibility => CanCreateArray ? Visibility.Visible : Visibility.Collapsed;

        public bool CanChangeIsArray
        {
            get => canChangeIsArray;
            // This only gates the choice. It never changes IsArray itself.
            set => UpdateValue(value, ref canChangeIsArray);
        }

        public bool IsArray
        {
            get => isArray;
            set
            {
                // Accept depends on IsArray through the depth rule, so it is re-evaluated here.
                if (UpdateValue(value, ref isArray))
                    AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>Number of array dimensions; read only when IsArray is set.</summary>
        public int Depth
        {
            get => depth;
            set
            {
                if (UpdateValue(value, ref depth))
                    AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        public NewVariableViewModel(ILanguageService languageService, ILogService logService, IGplNameService gplNameService)
            : base(languageService, logService)
        {
            this.gplNameService = gplNameService;
            newName = string.Empty;
            // By default IsArray can be changed and the array choice is hidden.
            canChangeIsArray = true;
            // A depth of 1 lets an array be accepted as soon as IsArray is set.
            depth = 1;
            AcceptCommand = new DelegateCommand(() => SelectionMode?.Invoke(true), CanAccept);
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false));
        }

        private bool CanAccept()
        {
            string name = NewName?.Trim();
            // Depth counts only for arrays. There, 0 or less blocks Accept, and no upper bound is
            // checked.
            return !string.IsNullOrEmpty(name) && (!IsArray || Depth > 0)
                && !gplNameService.AnyInvalidCharacters(name) && !gplNameService.IsReservedName(name);
        }
    }
}

using System;
using System.Linq;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Breakpoints
{
    /// <summary>
    /// Asks how breakpoints behave on errors: the standard set, any error, or the custom list of
    /// error codes (eight entries; 0 is an unused entry).
    /// </summary>
    public class BreakpointModeViewModel : ViewModelBase
    {
        /// <summary>Number of custom error codes the controller keeps.</summary>
        public const int CustomErrorCodeCount = 8;

        private BreakpointExecutionMode executionMode;

        /// <summary>Called with true on accept and false on cancel.</summary>
        public Action<bool> SelectionMode { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public BreakpointExecutionMode[] AvailableExecutionModes { get; private set; }

        public BreakpointExecutionMode ExecutionMode
        {
            get => executionMode;
            set
            {
                if (UpdateValue(value, ref executionMode))
                    OnPropertyChanged(nameof(IsCustomMode));
            }
        }

        /// <summary>The error codes are edited only in custom mode.</summary>
        public bool IsCustomMode => ExecutionMode == BreakpointExecutionMode.Custom;

        /// <summary>The custom error codes, edited in place by the view.</summary>
        public int[] BreakpointErrorCodes { get; private set; }

        public BreakpointModeViewModel(ILanguageService languageService, ILogService logService, BreakpointExecutionMode mode, int[] customErrorCodes)
            : base(languageService, logService)
        {
            executionMode = mode;
            AvailableExecutionModes = (BreakpointExecutionMode[])Enum.GetValues(typeof(BreakpointExecutionMode));
            // Padded with zeros or cut to the fixed count, so the view always shows eight entries.
            BreakpointErrorCodes = (customErrorCodes ?? new int[0]).Concat(new int[CustomErrorCodeCount]).Take(CustomErrorCodeCount).ToArray();
            AcceptCommand = new DelegateCommand(() => SelectionMode?.Invoke(true));
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false));
        }
    }
}

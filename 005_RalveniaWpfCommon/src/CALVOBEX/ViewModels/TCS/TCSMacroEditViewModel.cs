using System;
using System.Linq;
using Ralvenia.Common.Communication.Managers.TCS;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.TCS
{
    /// <summary>
    /// Edits a macro's name and its commands as text, one command per line (the form
    /// TCSManager.MacroUpdate reads back).
    /// </summary>
    public class TCSMacroEditViewModel : ViewModelBase
    {
        private string macroName;
        private string macroText;

        /// <summary>Called with true on accept and false on cancel.</summary>
        public Action<bool> SelectionMode { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public string MacroName
        {
            get => macroName;
            set
            {
                if (UpdateValue(value, ref macroName))
                    AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        public string MacroText
        {
            get => macroText;
            // Text changes do not affect Accept.
            set => UpdateValue(value, ref macroText);
        }

        public TCSMacroEditViewModel(ILanguageService languageService, ILogService logService, TCSMacro macro)
            : base(languageService, logService)
        {
            // The macro itself is not changed here. Edits stay in this view model for the caller
            // to read.
            macroName = macro.Name;
            // Commands are joined with Environment.NewLine. No commands gives empty text.
            macroText = string.Join(Environment.NewLine, macro.Commands.Select(c => c.Text));
            // Only the name is checked. Empty macro text is accepted.
            AcceptCommand = new DelegateCommand(() => SelectionMode?.Invoke(true), () => !string.IsNullOrWhiteSpace(MacroName));
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences.Outputs
{
    /// <summary>
    /// Lists every output of the given statement lines so one can be picked as a link source.
    /// </summary>
    public class SelectStatementOutputViewModel : ViewModelBase
    {
        private readonly DelegateCommand acceptCommand;
        private StatementOutputItem selectedItem;

        /// <summary>
        /// Called with true on accept and false on cancel.
        /// </summary>
        public Action<bool> Close { get; set; }

        public StatementOutputItem[] AvailableOutputs { get; private set; }

        public StatementOutputItem SelectedItem
        {
            get => selectedItem;
            set
            {
                if (UpdateValue(value, ref selectedItem))
                {
                    acceptCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public ICommand AcceptCommand => acceptCommand;
        public ICommand CancelCommand { get; private set; }

        public SelectStatementOutputViewModel(ILanguageService languageService, ILogService logService, IEnumerable<StatementInstanceItem> stateInstances)
            : base(languageService, logService)
        {
            AvailableOutputs = stateInstances.SelectMany(s => s.OutputArguments.Select(o => new StatementOutputItem(s, o))).ToArray();

            acceptCommand = new DelegateCommand(() => Close?.Invoke(true), () => SelectedItem != null);
            // A cancel leaves no selection, so the caller gets null.
            CancelCommand = new DelegateCommand(() =>
            {
                SelectedItem = null;
                Close?.Invoke(false);
            });
        }
    }
}

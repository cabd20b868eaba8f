using System;
using Ralvenia.Common.Code.DataTypes.Conditions;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences.Conditionals
{
    /// <summary>
    /// Edits a condition's expressions through a ConditionalDataSupplier, which changes the given
    /// collection directly; Close reports whether the user accepted.
    /// </summary>
    public class ConditionalEditViewModel : ViewModelBase
    {
        /// <summary>Called with true on accept and false on cancel.</summary>
        public Action<bool> Close { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public ConditionalDataSupplier ConditionalData { get; private set; }

        public ConditionalEditViewModel(ILanguageService languageService, ILogService logService, IGDSPromptService calvoBexPromptService,
            IStatementRegistry statementRegistry, ISequenceState state, Func<StatementInstanceItem[]> stateInstanceItemsLookup, ConditionalCollection conditionalCollection)
            : base(languageService, logService)
        {
            // The supplier changes the collection passed in, so cancelling here undoes nothing. A
            // caller that wants cancel to discard edits must pass a copy.
            ConditionalData = new ConditionalDataSupplier(languageService, logService, calvoBexPromptService, statementRegistry, state, stateInstanceItemsLookup, conditionalCollection);
            // Accept has no CanExecute check, so it is always enabled; this view model does no
            // validation.
            AcceptCommand = new DelegateCommand(() => Close?.Invoke(true));
            CancelCommand = new DelegateCommand(() => Close?.Invoke(false));
        }
    }
}

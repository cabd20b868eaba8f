using System;
using System.Linq;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences.Configure
{
    /// <summary>
    /// Lists a statement instance's input arguments, in definition order, for editing. The items
    /// write into the instance directly; SelectionMode tells the caller whether to keep the edits.
    /// </summary>
    public class ConfigureStatementInstanceViewModel : ViewModelBase
    {
        /// <summary>Called with true on accept and false on cancel.</summary>
        public Action<bool> SelectionMode { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public StatementDefinitionBase StatementDefinition { get; private set; }

        public InputArgumentInstanceItemCore[] InputArguments { get; private set; }

        public ConfigureStatementInstanceViewModel(ILanguageService languageService, ILogService logService, IStatementRegistry statementRegistry,
            IGDSPromptService calvoBexPromptService, StatementDefinitionBase statementDefinition, GplProject project, StatementInstance statementInstance)
            : base(languageService, logService)
        {
            StatementDefinition = statementDefinition;
            var definitions = statementDefinition.InputArguments;
            // Each instance argument is paired with its definition by identifier, and arguments
            // with no matching definition are left out. For definitions [A, B, C] and instance
            // arguments C, A, X, the list is A (0), C (2), and X is dropped.
            InputArguments = statementInstance.InputArguments
                .Select(ia => new { Instance = ia, Definition = definitions.FirstOrDefault(d => d.Identifier == ia.InputIdentifier) })
                .Where(p => p.Definition != null)
                .Select(p => new InputArgumentInstanceItemCore(languageService, logService, calvoBexPromptService, project, statementInstance,
                    p.Definition, p.Instance, Array.IndexOf(definitions, p.Definition)))
                .OrderBy(i => i.SortOrder)
                .ToArray();

            // The items already wrote into the instance, so cancelling does not undo them by
            // itself; the caller decides what to do.
            AcceptCommand = new DelegateCommand(() => SelectionMode?.Invoke(true));
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false));
        }
    }
}

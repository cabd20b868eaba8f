using System;
using Ralvenia.Common.Code.DataTypes.Conditions;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

using InputArgumentDefinitionBase = Ralvenia.Common.Code.Statements.Definition.Inputs.InputArgumentDefinition;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences
{
    /// <summary>
    /// Input argument of a statement line in a sequence state: adds what needs the other lines of
    /// the state, linking to another statement's output and editing a conditional.
    /// </summary>
    public class InputArgumentInstanceItem : InputArgumentInstanceItemCore
    {
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly Func<StatementInstanceItem[]> statementInstanceLookup;

        /// <summary>
        /// The output this argument is linked to, when IsOutputLink.
        /// </summary>
        public OutputArgumentReference OutputLink => InputArgumentInstance.GetValue<OutputArgumentReference>();

        /// <summary>
        /// The value of a conditional argument.
        /// </summary>
        public ConditionalCollection ConditionalCollection => InputArgumentInstance.GetValue<ConditionalCollection>();

        /// <summary>
        /// The editor data of a conditional argument; null for other types.
        /// </summary>
        public ConditionalDataSupplier ConditionalDataSupplier { get; private set; }

        public InputArgumentInstanceItem(ILanguageService languageService, ILogService logService, IGDSPromptService calvoBexPromptService,
            IStatementRegistry statementRegistry, GplProject project, ISequenceState state, StatementInstance parent,
            Func<StatementInstanceItem[]> statementInstanceLookup, InputArgumentDefinitionBase inputArgumentDefinition,
            InputArgumentInstance inputArgumentInstance, int sortOrder)
            : base(languageService, logService, calvoBexPromptService, project, parent, inputArgumentDefinition, inputArgumentInstance, sortOrder)
        {
            this.calvoBexPromptService = calvoBexPromptService;
            this.statementInstanceLookup = statementInstanceLookup;

            if (IsConditional)
            {
                ConditionalDataSupplier = new ConditionalDataSupplier(languageService, logService, calvoBexPromptService, statementRegistry, state, statementInstanceLookup, ConditionalCollection);
            }
        }

        /// <summary>
        /// Asks for an output of a line in the same state and links this argument to it.
        /// </summary>
        public void SelectOutputLink()
        {
            if (this.calvoBexPromptService.ShowOutputArgumentSelectionUI(statementInstanceLookup(), out Outputs.StatementOutputItem selection) && selection != null)
            {
                // A reference argument holds a link wrapper that SetValue would write into, so the
                // value is first reset to an empty output link.
                InputArgumentInstance.Reset(typeof(OutputArgumentReference));
                InputArgumentInstance.SetValue(selection.CreateReference());
            }
        }
    }
}

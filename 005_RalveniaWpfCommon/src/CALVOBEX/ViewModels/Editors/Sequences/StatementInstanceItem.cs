using System;
using System.ComponentModel;
using System.Linq;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Sequence;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences
{
    /// <summary>
    /// One line of a state's statement list: wraps a statement instance with its argument items and
    /// the line's display flags (number, indentation, breakpoint, error, running).
    /// </summary>
    public class StatementInstanceItem : PropertyNotifierBase
    {
        #region - Members -

        private readonly IStatementRegistry statementRegistry;
        private readonly ISequenceState state;

        private int lineNumber;
        private string indentation = string.Empty;
        private bool isIndented;
        private bool isSelected;
        private bool isBreakpoint;
        private bool isInError;
        private string argumentText;
        private InputArgumentInstanceItem selectedInputArgument;

        #endregion

        #region - Properties -

        /// <summary>
        /// The instance is shared with the argument items, which hold it too, so edits made through
        /// them land in the same object.
        /// </summary>
        public StatementInstance Instance { get; private set; }

        /// <summary>
        /// Null when the statement is not in the registry.
        /// </summary>
        public StatementDefinitionBase StatementDefinition { get; private set; }

        /// <summary>
        /// Statements missing from the registry still show the name stored in the instance.
        /// </summary>
        public string DisplayName => StatementDefinition?.EditorDisplayName ?? Instance.StatementDisplayName;

        public string ArgumentText { get => argumentText; private set => UpdateValue(value, ref argumentText); }

        public int LineNumber { get => lineNumber; set => UpdateValue(value, ref lineNumber); }
        public string Indentation { get => indentation; set => UpdateValue(value, ref indentation); }
        public bool IsIndented { get => isIndented; set => UpdateValue(value, ref isIndented); }

        /// <summary>
        /// Also used to mark the lines the controller is executing.
        /// </summary>
        public bool IsSelected { get => isSelected; set => UpdateValue(value, ref isSelected); }
        public bool IsBreakpoint { get => isBreakpoint; set => UpdateValue(value, ref isBreakpoint); }
        public bool IsInError { get => isInError; set => UpdateValue(value, ref isInError); }

        /// <summary>
        /// Writes straight through to the instance with no change check, so every set raises the
        /// notification, even with the same value.
        /// </summary>
        public bool Disabled
        {
            get => Instance.Disabled;
            set
            {
                Instance.Disabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Every input argument, visible or not, in definition order.
        /// </summary>
        public InputArgumentInstanceItem[] AllInputInstanceArguments { get; private set; }

        /// <summary>
        /// The arguments the statement shows for its current values.
        /// </summary>
        public ExtendedObservableCollection<InputArgumentInstanceItem> InputArguments { get; private set; }

        public InputArgumentInstanceItem SelectedInputArgument { get => selectedInputArgument; set => UpdateValue(value, ref selectedInputArgument); }

        public OutputArgumentInstanceItem[] OutputArguments { get; private set; }

        #endregion

        #region - Constructor -

        /// <summary>
        /// statementInstanceLookup is passed on to every input argument item; this class never
        /// calls it.
        /// </summary>
        public StatementInstanceItem(ILanguageService languageService, ILogService logService, IGDSPromptService calvoBexPromptService,
            IStatementRegistry statementRegistry, GplProject project, GplSequence sequence, ISequenceState state,
            Func<StatementInstanceItem[]> statementInstanceLookup, StatementInstance instance)
            : base(languageService, logService)
        {
            this.statementRegistry = statementRegistry;
            this.state = state;

            Instance = instance;
            StatementDefinition = statementRegistry.GetStatement(instance);

            // An unregistered statement gets an empty definition list, so every input argument is
            // dropped below and AllInputInstanceArguments stays empty.
            var definitions = StatementDefinition?.InputArguments ?? new Ralvenia.Common.Code.Statements.Definition.Inputs.InputArgumentDefinition[0];
            // Instance arguments with no matching definition are dropped. The definition's
            // position in the definition array becomes the sort key, so the items come out in
            // definition order whatever order the instance stores them in. If two definitions
            // share an identifier, the first one wins.
            AllInputInstanceArguments = instance.InputArguments
                .Select(ia => new { Instance = ia, Definition = definitions.FirstOrDefault(d => d.Identifier == ia.InputIdentifier) })
                .Where(p => p.Definition != null)
                .Select(p => new InputArgumentInstanceItem(languageService, logService, calvoBexPromptService, statementRegistry, project, state,
                    instance, statementInstanceLookup, p.Definition, p.Instance, Array.IndexOf(definitions, p.Definition)))
                .OrderBy(i => i.SortOrder)
                .ToArray();

            // Outputs without a definition are dropped, and the rest keep the instance's order. If
            // StatementDefinition is null, every output is dropped.
            OutputArguments = instance.OutputArguments
                .Select(oa => new { Instance = oa, Definition = StatementDefinition?.FindOutputArgument(oa.OutputIdentifier) })
                .Where(p => p.Definition != null)
                .Select(p => new OutputArgumentInstanceItem(languageService, logService, p.Definition, p.Instance))
                .ToArray();

            // This must exist before UpdateArguments, which compares against it.
            InputArguments = new ExtendedObservableCollection<InputArgumentInstanceItem>();
            UpdateArguments();

            // The handlers go on the instance arguments, not on the items, so a change to any
            // property of any input argument rebuilds the visible list and the line text.
            foreach (var argument in instance.InputArguments)
            {
                argument.PropertyChanged += Argument_PropertyChanged;
            }
        }

        #endregion

        #region - Public Methods -

        /// <summary>
        /// Replaces the value of the string argument the result was found in. Results in the step
        /// text itself, or in other argument types, change nothing.
        /// </summary>
        public bool ReplaceText(SequenceFindResult result, string replaceText)
        {
            var argument = AllInputInstanceArguments.FirstOrDefault(a => a.InputArgumentInstance.InputIdentifier == result.ArgumentIdentifier);
            if (!result.CanChange || argument == null || !argument.IsString || argument.IsOutputLink)
            {
                return false;
            }

            argument.StringValue = replaceText;
            return true;
        }

        #endregion

        #region - Private Methods -

        /// <summary>
        /// Visibility and the line text depend on argument values, so both follow every change.
        /// </summary>
        private void UpdateArguments()
        {
            // StatementDefinition is not null-checked here. When it is null,
            // AllInputInstanceArguments is empty, so the predicate never runs.
            var visible = AllInputInstanceArguments.Where(a => StatementDefinition.IsInputArgumentVisible(a.InputArgumentInstance.InputIdentifier, Instance)).ToArray();
            // The collection is rebuilt only when the visible items or their order differ, so an
            // ordinary value edit raises no collection change.
            if (!visible.SequenceEqual(InputArguments))
            {
                InputArguments.Clear();
                InputArguments.AddRange(visible);
            }

            try
            {
                // A statement with no definition gets empty line text.
                ArgumentText = StatementDefinition?.StatementArgumentText(statementRegistry, state, Instance) ?? string.Empty;
            }
            catch (Exception)
            {
                // A text that cannot be built (e.g. a dangling link) leaves the line text empty.
                ArgumentText = string.Empty;
            }
        }

        private void Argument_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateArguments();
        }

        #endregion
    }
}

using Ralvenia.Common.Code.DataTypes.Conditions;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.DataTypes.Sequence.Transitions;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences
{
    /// <summary>
    /// Command to split a sequence state in two
    /// </summary>
    public class SplitStateCommand : CommandBase
    {
        /// <summary>
        /// Every dependency is held for the life of the command; the sequence and view model are
        /// shared with the editor and mutated directly by Execute.
        /// </summary>
        private readonly ILogService logService;
        private readonly ILanguageService languageService;
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly Func<bool> isRunningHelper;
        private readonly GplSequence sequence;
        private readonly StateViewModel stateViewModel;

        /// <summary>
        /// Constructor
        /// </summary>
        public SplitStateCommand(ILogService logService, ILanguageService languageService, IGDSPromptService calvoBexPromptService, Func<bool> isRunningHelper, GplSequence sequence, StateViewModel stateViewModel)
        {
            this.logService = logService;
            this.languageService = languageService;
            this.calvoBexPromptService = calvoBexPromptService;
            this.isRunningHelper = isRunningHelper;
            this.sequence = sequence;
            this.stateViewModel = stateViewModel;
        }

        /// <inheritdoc/>
        protected override bool OnCanExecute()
        {
            // Splitting is refused while the sequence runs, since Execute rewrites states and
            // transitions in place.
            if (isRunningHelper())
            {
                return false;
            }

            var ss = stateViewModel.SelectedState;
            // The selection is copied once so its count and first element come from the same
            // snapshot.
            var sis = stateViewModel.SelectedStatementInstances.ToArray();
            if (ss is null || sis.Length != 1)
            {
                return false;
            }

            var si = sis.First();
            // The selected instance must belong to the selected state; otherwise its index would
            // be meaningless for the split.
            if (!ss.Handle.Instructions.Contains(si.Instance))
            {
                return false;
            }

            // The index is the split point: instructions before it stay, instructions from it
            // onward move to the new state. With five instructions and index 2, two stay and three
            // move.
            var index = Array.IndexOf(ss.Handle.Instructions, si.Instance);
            if (index == 0)
            {
                // Splitting to create an empty state serves no purpose
                return false;
            }

            var definition = si.StatementDefinition;
            if (definition is null)
            {
                return false;
            }

            // Indented instructions and block or branch statements cannot start a new state,
            // because the split would separate them from the block they belong to.
            if (si.IsIndented ||
                definition.Identifier == "GPL_If" ||
                definition.Identifier == "GPL_Value" ||
                definition.Identifier == "GPL_While" ||
                definition.Identifier == "GPL_For" ||
                definition.Identifier == "GPL_Case" ||
                definition.Identifier == "GPL_Else")
            {
                return false;
            }

            // Any instruction or conditional transition at or after the split that reads an output
            // from before it would lose that link, so the split is refused.
            if (CheckReferencesAccrossSplit(ss, index))
            {
                return false;
            }

            return true;
        }

        /// <inheritdoc/>
        protected override void OnExecute()
        {
            // The checks in OnCanExecute are not repeated here, so this relies on the command only
            // running once they have passed.
            var ss = stateViewModel.SelectedState;
            var si = stateViewModel.SelectedStatementInstances.FirstOrDefault();
            if (ss is null || si is null)
            {
                return;
            }

            // Find the index
            var index = stateViewModel.StatementInstances.IndexOf(si);
            if (index == 0)
            {
                // Splitting to create an empty state serves no purpose
                return;
            }

            // Get the name
            if (!calvoBexPromptService.ShowCreateStateNameUI(out var name))
            {
                // User cancelled
                return;
            }

            // Validate name is unique
            if (!StateViewModel.ValidateUniqueStateName(calvoBexPromptService, sequence, name))
            {
                // Message displayed already in method
                return;
            }

            // Replace this state with a new state
            var newState = CopyState(ss);
            // The tail of the instruction list is selected and deleted through the existing delete
            // command, so the view model and the underlying state stay in step.
            stateViewModel.SelectedStatementInstances.Clear();
            stateViewModel.SelectedStatementInstances.AddRange(stateViewModel.StatementInstances.Skip(index));
            stateViewModel.DeleteSelectedStatementCommand.Execute();

            // Remove user transitions from the existing state
            foreach (var ut in stateViewModel.UserTransitions.ToArray())
            {
                // User transitions all move with the new state, which is a copy taken before this
                // loop, so removing them from the original loses none of them.
                ss.Handle.RemoveUserTransition(ut.UserTransition);
                stateViewModel.UserTransitions.Remove(ut);
            }

            // Remove statements from the new state
            for (int i = 0; i < index; i++)
            {
                // The copy still holds every instruction, so the first is removed index times to
                // leave only the tail. With index 2, two removals leave instructions 2 onward.
                newState.RemoveStatement(newState.Instructions.First());
            }
            newState.Name = name;

            var newSsi = new SequenceStateItem(newState);

            // Add the new state to the collection of states
            stateViewModel.AvailableStates.Add(newSsi);
            // The new item is added to AvailableStates before InitializeTransitions so that it can
            // resolve transitions against a list that includes itself.
            sequence.AddState(newState);
            newSsi.InitializeTransitions(stateViewModel.AvailableStates);
            // The new state inherits the original exits, and the original then succeeds into the
            // new state, so execution runs the same path as before the split.
            newSsi.ErrorTransition = ss.ErrorTransition;
            newSsi.SuccessTransition = ss.SuccessTransition;
            ss.SuccessTransition = newSsi;

            base.OnExecute();
        }

        private SequenceState CopyState(SequenceStateItem sequenceStateItem)
        {
            // The copy is a full round trip through serialization, so the new state shares no
            // instruction or transition objects with the original.
            var container = new SerializationContainer("SequenceState");
            sequenceStateItem.Handle.OnSave(container, "");
            var sequenceState = new SequenceState(languageService, logService);
            sequenceState.OnLoad(container, "");
            return sequenceState;
        }

        private bool CheckReferencesAccrossSplit(SequenceStateItem sequenceStateItem, int index)
        {
            var state = sequenceStateItem.Handle;

            // Get all output references
            var outputReferences = new List<OutputArgumentReference>();
            var statementInstanceItems = stateViewModel.StatementInstances.ToArray();

            // If the number of statements in the instance items doesn't match then the sequence isn't loaded at all
            if (statementInstanceItems.Length != state.Instructions.Length)
            {
                // So nothing could be referencing anything anyway - sequence isn't loaded so let's move on
                return false;
            }

            // Only instructions from the split index onward are gathered, since those are the ones
            // that move away from the earlier outputs.
            for (int i = index; i < state.Instructions.Length; i++)
            {
                var si = statementInstanceItems[i];
                var references = si.InputArguments
                    .Where(ia => ia.IsOutputLink)
                    .Select(ia => ia.OutputLink)
                    .ToArray();
                outputReferences.AddRange(references);

                var conditionalReferences = si.InputArguments
                    .Where(ia => ia.IsConditional)
                    .Select(ia => ia.ConditionalCollection.Expressions)
                    .ToArray();
                foreach (var conditionalReference in conditionalReferences)
                {
                    PopulateConditionalOutputs(conditionalReference, outputReferences);
                }
            }

            // Conditional user transitions also move to the new state, so their expression
            // operands are checked as well.
            foreach (var item in stateViewModel.UserTransitions.Where(t => t.UserTransition.Configuration == UserTransitionConfiguration.Conditional).ToArray())
            {
                var expressions = item.UserTransition.Conditional.Expressions;
                PopulateConditionalOutputs(expressions, outputReferences);
            }

            // Check if any remain in this state
            return outputReferences.Any(r => CheckReference(state, r, index));
        }

        private void PopulateConditionalOutputs(IEnumerable<ConditionalExpression> expressions, List<OutputArgumentReference> outputReferences)
        {
            foreach (var expression in expressions)
            {
                // Either side of a comparison can read an output, so both operands are inspected.
                if (expression.Item1 is ConditionalItemOutputArgument outputArgument)
                {
                    outputReferences.Add(outputArgument.Reference);
                }
                if (expression.Item2 is ConditionalItemOutputArgument conditionOutputArgument)
                {
                    outputReferences.Add(conditionOutputArgument.Reference);
                }
            }
        }

        private bool CheckReference(ISequenceState state, OutputArgumentReference outputArgumentReference, int index)
        {
            // If this is just a reference to a system input then skip it - there might not be one, but there can be
            // Similarly, ignore if either are empty, since we haven't got all the data yet for the reference
            if (outputArgumentReference is null || string.IsNullOrEmpty(outputArgumentReference.OutputInstanceIdentifier) || string.IsNullOrEmpty(outputArgumentReference.StatementInstanceIdentifier))
            {
                return false;
            }

            var identifier = outputArgumentReference.StatementInstanceIdentifier;
            // A reference whose statement is not in this state points elsewhere and is unaffected
            // by the split.
            var statement = state.Instructions.FirstOrDefault(si => si.Identifier == identifier);
            if (statement != null)
            {
                // Check if this output is in a statement instance that is before this split
                if (Array.IndexOf(state.Instructions, statement) < index)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

/*
 * Checks a sequence for structural and semantic errors and collects them as ValidationError
 * objects exposed through Errors. Validate runs the stages in a fixed order: states, transitions,
 * instructions, conditional block structure, select-case content, then output argument references.
 * All stages add to one shared list, and the later checks run only while that list is still empty.
 * This lets them rely on earlier guarantees, such as every statement being registered and every
 * block being properly closed. Block nesting is tracked with a per-state stack of opening
 * statements that are matched against GPL_End.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Code.DataTypes.Conditions;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.DataTypes.Sequence.Transitions;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Definition.Outputs;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Code.Statements.Standard.Conditionals;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.DataTypes.Sequence
{
    public class GplSequenceValidator
    {
        private readonly ILanguageService languageService;
        private readonly IStatementRegistry statementRegistry;
        private readonly GplSequence sequence;
        private readonly List<ValidationError> errors;

        /// <summary>
        /// Returns a snapshot copy; the list is cleared at the start of each Validate call.
        /// </summary>
        public ValidationError[] Errors => errors.ToArray();

        public GplSequenceValidator(ILanguageService languageService, IStatementRegistry statementRegistry, GplSequence sequence)
        {
            this.languageService = languageService;
            this.statementRegistry = statementRegistry;
            this.sequence = sequence;
            this.errors = new List<ValidationError>();
        }

        public void Validate()
        {
            errors.Clear();

            ValidateStates();
            ValidateTransitions();
            ValidateInstructions();
            ValidateConditionals();

            // Reached only when no earlier stage reported an error, which guarantees that every
            // statement is registered before GetStatement is called on it.
            if (errors.Any() == false)
                ValidateOutputArgumentReferences();
        }

        private void ValidateStates()
        {
            // A sequence with no states gets a single error, and the later stages then have
            // nothing to iterate.
            if (sequence.States.Length == 0)
            {
                var error = new EmptySequenceValidationError(languageService, sequence);
                errors.Add(error);
            }
        }

        private void ValidateTransitions()
        {
            foreach (var state in sequence.States)
            {
                foreach (var transition in state.UserTransitions)
                {
                    var conditional = transition.Conditional;
                    
                    // Each user transition's conditional is checked against the whole sequence,
                    // and a failing one is reported with its state and transition.
                    if (ConditionalValidatorBase.IsValid(sequence, conditional) == false)
                    {
                        var error = new ConditionalTransitionError(languageService, sequence, state, transition);
                        errors.Add(error);
                    }
                }
            }
        }

        private void ValidateInstructions()
        {
            // Resource identifiers of the whole sequence are gathered once, before the loop, and
            // handed to each statement's dependency check.
            var sequenceResourceIdentifiers = SequenceUtils.GetStatementResources(statementRegistry, sequence).Select(r => r.Identifier).ToArray();

            foreach (var state in sequence.States)
            {
                foreach (var statement in state.Instructions)
                {
                    if (statementRegistry.IsStatementRegistered(statement) == false)
                    {
                        var error = new Statements.Registry.UnknownStatementValidationError(languageService, sequence, state, statement);
                        errors.Add(error);
                        // An unregistered statement has no definition, so its resource and
                        // validator checks are skipped.
                        continue;
                    }

                    var statementDefinition = statementRegistry.GetStatement(statement);

                    foreach (var resourceIdentifier in statementDefinition.GetResources(statement))
                    {
                        if (statementRegistry.IsResourceRegistered(resourceIdentifier) == false)
                        {
                            var error = new StatementResourceMissingValidationError(languageService, sequence, state, statement, resourceIdentifier);
                            errors.Add(error);
                        }
                    }

                    // The statement's definition decides whether the resources it depends on are
                    // among the sequence's resources; the out value names the missing one for the
                    // error.
                    if (statementDefinition.CheckMissingResources(sequenceResourceIdentifiers, statement, out var missingResourceDependency) == false)
                    {
                        var error = new StatementResourceDependencyMissingValidationError(languageService, sequence, state, statement, missingResourceDependency);
                        errors.Add(error);
                    }

                    // Per-statement rules come from the validator registered for this statement,
                    // and its errors are appended as returned.
                    var validationErrors = statementRegistry.GetValidator(statement).Validate(statementDefinition, sequence, state, statement);
                    errors.AddRange(validationErrors);
                }
            }
        }

        private void ValidateOutputArgumentReferences()
        {
            foreach (var state in sequence.States)
            {
                foreach (var statement in state.Instructions)
                {
                    var statementDefinition = statementRegistry.GetStatement(statement);

                    // Only input arguments flagged as output links carry an
                    // OutputArgumentReference to another statement's output.
                    var outputArguments = statement.InputArguments.Where(a => a.IsOutputLink).ToList();
                    foreach (var outputArgument in outputArguments)
                    {
                        var definition = statementDefinition.FindInputArgument(outputArgument.InputIdentifier);
                        var inputType = definition.DataType;

                        var reference = outputArgument.GetValue<OutputArgumentReference>();
                        // The referenced statement is searched only in this state's instructions,
                        // so a reference into another state is reported as missing.
                        var referencedInstance = state.Instructions.FirstOrDefault(i => i.Identifier == reference.StatementInstanceIdentifier);
                        if (referencedInstance == null)
                        {
                            var error = new MissingOutputReferenceValidationError(languageService, sequence, state, statement, reference.StatementInstanceIdentifier);
                            errors.Add(error);
                            continue;
                        }

                        if (statementRegistry.IsStatementRegistered(referencedInstance) == false)
                        {
                            var error = new Statements.Registry.UnknownStatementValidationError(languageService, sequence, state, referencedInstance);
                            errors.Add(error);
                            continue;
                        }

                        var referencedStatementDefinition = statementRegistry.GetStatement(referencedInstance);
                        // The output is looked up on the referenced instance first, then in the
                        // referenced statement's definition; a miss at either step is reported as
                        // a missing reference.
                        var instance = referencedInstance.FindOutputArgument(reference.OutputIdentifier);

                        if (instance == null)
                        {
                            var error = new MissingOutputReferenceValidationError(languageService, sequence, state, statement, reference.StatementInstanceIdentifier);
                            errors.Add(error);
                            continue;
                        }

                        var def = referencedStatementDefinition.FindOutputArgument(instance.OutputIdentifier);
                        if (def == null)
                        {
                            var error = new MissingOutputReferenceValidationError(languageService, sequence, state, statement, reference.StatementInstanceIdentifier);
                            errors.Add(error);
                            continue;
                        }

                        var outputType = def.DataType;
                        // Type and position checks are independent, so one argument can raise both
                        // errors.
                        if (AreTypesCompatible(inputType, outputType) == false)
                        {
                            var error = new OutputReferenceInvalidTypeValidationError(languageService, sequence, state, statement, definition, outputArgument);
                            errors.Add(error);
                        }

                        int referencedInstanceIndex = Array.IndexOf(state.Instructions, referencedInstance);
                        int instanceIndex = Array.IndexOf(state.Instructions, statement);

                        // A reference must point to a statement at or before the referencing one.
                        // Example: a statement at index 2 referencing index 5 is an error, while
                        // equal indices pass.
                        if (referencedInstanceIndex > instanceIndex)
                        {
                            var error = new OutputReferenceInvalidIndexValidationError(languageService, sequence, state, statement, definition, outputArgument);
                            errors.Add(error);
                        }
                    }
                }
            }
        }

        private void ValidateConditionals()
        {
            // The select-case pass assumes well-formed blocks, so it runs only when neither this
            // structure check nor any earlier stage has added an error.
            ValidationConditionalStructure();

            if (errors.Any() == false)
                ValidateSelectCaseEnd();
        }

        private void ValidationConditionalStructure()
        {
            foreach (var state in sequence.States)
            {
                // The stack holds the open block statements of this state; a mismatched statement
                // adds an error and leaves the stack unchanged, so later statements are matched
                // against the same open blocks.
                var instances = new Stack<StatementInstance>();

                foreach (var instance in state.Instructions)
                {
                    switch (instance.StatementIdentifier)
                    {
                        // GPL_Value opens a select block; it and the loop and if openers wait on
                        // the stack for their GPL_End.
                        case "GPL_For":
                        case "GPL_If":
                        case "GPL_While":
                        case "GPL_Value":
                            instances.Push(instance);
                            break;

                        // GPL_Else must sit directly on an open GPL_If and is pushed on top of it,
                        // so the closing GPL_End sees the Else first.
                        case "GPL_Else":
                            if (IsTopStatement(instances, "GPL_If") == false)
                                errors.Add(new ElseNotMatchingIfStatementValidationError(languageService, sequence, state, instance));
                            else
                                instances.Push(instance);
                            break;

                        case "GPL_End":
                            // GPL_Value conditionals are emptied out at the GPL_Case or GPL_Else level
                            if (IsTopStatement(instances, "GPL_Else"))
                            {
                                instances.Pop();
                                if (IsTopStatement(instances, "GPL_If") == false)
                                    errors.Add(new ConditionalValidationError(languageService, sequence, state, instance));
                                else
                                    instances.Pop();
                            }
                            else if (IsTopStatement(instances, "GPL_Case"))
                            {
                                // A select closes with one GPL_End for all its cases: every
                                // consecutive GPL_Case is popped, and then the GPL_Value beneath
                                // must remain. Example: Value, Case, Case, End leaves the stack as
                                // it was before the Value.
                                instances.Pop();

                                while (IsTopStatement(instances, "GPL_Case"))
                                    instances.Pop();

                                if (IsTopStatement(instances, "GPL_Value") == false)
                                    errors.Add(new ConditionalValidationError(languageService, sequence, state, instance));
                                else
                                    instances.Pop();
                            }
                            else
                            {
                                bool isForStatement = IsTopStatement(instances, "GPL_For");
                                bool isIfStatement = IsTopStatement(instances, "GPL_If");
                                bool isWhileStatement = IsTopStatement(instances, "GPL_While");

                                // A GPL_End on an empty stack, or directly on a GPL_Value that has
                                // no case, ends up here as unassociated.
                                if (isForStatement == false && isWhileStatement == false && isIfStatement == false)
                                    errors.Add(new UnassociatedEndStatementValidationError(languageService, sequence, state, instance));
                                else
                                    instances.Pop();
                            }
                            break;

                        case "GPL_Case":
                            // A GPL_Case is accepted right after its GPL_Value or after another
                            // case, and it stacks on top of it.
                            if (IsTopStatement(instances, "GPL_Value", "GPL_Case") == false)
                                errors.Add(new CaseNotInSelectStatementValidationError(languageService, sequence, state, instance));
                            else
                                instances.Push(instance);
                            break;
                    }
                }

                // The count covers the whole shared list, so any earlier error, from this state, a
                // previous state or an earlier stage, suppresses missing-end reports. Blocks left
                // open are reported innermost first, because the stack enumerates from the top.
                if (errors.Count == 0)
                {
                    foreach (var instance in instances)
                        errors.Add(new MissingEndStatementValidationError(languageService, sequence, state, instance));
                }
            }
        }

        private void ValidateSelectCaseEnd()
        {
            foreach (var state in sequence.States)
            {
                var instances = new Stack<StatementInstance>();

                // Maps each open block to the statements directly inside it; only entries of
                // GPL_Value and GPL_Case blocks receive statements, and entries are removed as
                // their blocks close.
                Dictionary<StatementInstance, List<StatementInstance>> countStatments = new Dictionary<StatementInstance, List<StatementInstance>>();

                foreach (var instance in state.Instructions)
                {
                    switch (instance.StatementIdentifier)
                    {
                        case "GPL_For":
                        case "GPL_If":
                        case "GPL_While":
                        case "GPL_Value":
                        case "GPL_Else":
                        case "GPL_Case":
                            // A block statement opened directly inside a select or a case counts
                            // as one of its instructions, but a GPL_Case is not counted under its
                            // GPL_Value. For a GPL_If inside a case, only the If counts for the
                            // case, and the statements inside the If are not counted.
                            if (instance.StatementIdentifier != "GPL_Case" && IsTopStatement(instances, "GPL_Value", "GPL_Case"))
                                countStatments[instances.Peek()].Add(instance);
                            instances.Push(instance);
                            countStatments.Add(instance, new List<StatementInstance>());
                            break;
                        // An Else closes together with its If, a run of cases closes with its
                        // Value, and any other top (For, If or While) is simply popped and dropped
                        // from the map; the structure pass has already guaranteed the expected
                        // statements are there.
                        case "GPL_End":
                            // GPL_Value conditionals are emptied out at the GPL_Case or GPL_Else level
                            if (IsTopStatement(instances, "GPL_Else"))
                            {
                                StatementInstance elseInstance = instances.Pop();
                                countStatments.Remove(elseInstance);
                                // The GPL_If is known to lie directly under the GPL_Else, so both
                                // entries are dropped.
                                countStatments.Remove(instances.Pop());
                            }
                            else if (IsTopStatement(instances, "GPL_Case"))
                            {
                                var statements = new List<StatementInstance>();

                                StatementInstance caseInstance = instances.Pop();
                                statements.Add(caseInstance);
                                while (IsTopStatement(instances, "GPL_Case"))
                                {
                                    caseInstance = instances.Pop();
                                    statements.Add(caseInstance);
                                }

                                // Cases were popped innermost first; reversing restores source
                                // order, which the disabled-case loop below depends on.
                                statements.Reverse();

                                StatementInstance valueInstance = instances.Pop();
                                // The GPL_Value and its GPL_End must share the same disabled
                                // state; otherwise both are reported.
                                if (valueInstance.Disabled != instance.Disabled)
                                {
                                    errors.Add(new ConditionalValidationError(languageService, sequence, state, valueInstance));
                                    errors.Add(new ConditionalValidationError(languageService, sequence, state, instance));
                                }
                                else
                                {
                                    // A disabled select needs all of its cases disabled, and an
                                    // enabled select needs at least one enabled case; when this
                                    // fails, every case is reported. Example: an enabled Value
                                    // with two disabled cases gives two errors.
                                    var isDisabled = valueInstance.Disabled ? statements.All(cs => cs.Disabled) : statements.Any(cs => cs.Disabled == false);
                                    if (isDisabled == false)
                                    {
                                        foreach (var statement in statements)
                                            errors.Add(new ConditionalValidationError(languageService, sequence, state, statement));
                                    }
                                }

                                // Instructions are only validated when the select value statement is not disabled.
                                if (errors.Any() == false && valueInstance.Disabled == false)
                                {
                                    // Any statement between the GPL_Value and its first GPL_Case
                                    // is reported individually. The guard above checks the whole
                                    // list, so once any select has reported an error, later
                                    // selects skip these instruction checks.
                                    var valueInstanceInstructionCount = countStatments[valueInstance].Count;
                                    if (valueInstanceInstructionCount > 0)
                                    {
                                        foreach (var countStatement in countStatments[valueInstance])
                                        {
                                            errors.Add(new SelectInstructionCountValidationError(languageService, sequence, state, countStatement));
                                        }
                                    }

                                    // Walks the cases in source order and stops at the first
                                    // enabled one, reporting enabled statements inside the
                                    // disabled cases before it. Example: a disabled Case A holding
                                    // an enabled statement, then an enabled Case B, reports only
                                    // that statement, and B's contents are not checked.
                                    foreach (var caseStatement in statements)
                                    {
                                        if (caseStatement.Disabled == false)
                                        {
                                            break;
                                        }

                                        foreach (var countStatement in countStatments[caseStatement])
                                        {
                                            if (countStatement.Disabled == false)
                                            {
                                                errors.Add(
                                                    new SelectInstructionCountValidationError(languageService,
                                                        sequence, state, countStatement));
                                            }
                                        }
                                    }
                                }

                                countStatments.Remove(valueInstance);
                                countStatments.Remove(instance);
                                foreach (var c in statements)
                                    countStatments.Remove(c);
                            }
                            else
                                countStatments.Remove(instances.Pop());

                            break;
                        default:
                            // A plain statement counts only when its innermost open block is a
                            // select or a case.
                            if (IsTopStatement(instances, "GPL_Value", "GPL_Case"))
                            {
                                var parentInstance = instances.Peek();
                                countStatments[parentInstance].Add(instance);
                            }

                            break;
                    }
                }

                                
                // a safety measure in case the GPL_End validation blows load of errors
                instances.Clear();
                countStatments.Clear();
            }
        }

        /// <summary>
        /// False on an empty stack; otherwise true when the top statement's identifier is any of
        /// the expected ones.
        /// </summary>
        private bool IsTopStatement(Stack<StatementInstance> conditionalInstances, params string[] expectedTypes)
        {
            if (conditionalInstances.Count == 0)
                return false;

            var statementIdentifier = conditionalInstances.Peek().StatementIdentifier;
            return expectedTypes.Contains(statementIdentifier);
        }

        /// <summary>
        /// Accepts assignment in either direction, so both widening and narrowing pass. Example: an
        /// object input with a string output is compatible, and so is a string input with an object
        /// output.
        /// </summary>
        private bool AreTypesCompatible(Type type1, Type type2)
        {
            return type1.IsAssignableFrom(type2) || type2.IsAssignableFrom(type1);
        }
    }
}

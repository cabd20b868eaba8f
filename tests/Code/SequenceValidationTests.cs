using System.Linq;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Standard.Conditionals;
using Ralvenia.Common.Code.Statements.Standard.Motion;
using Xunit;

namespace Ralvenia.Tests.Code
{
    public class SequenceValidationTests
    {
        /// <summary>
        /// Runs the sequence validator over the context's sequence and returns only the collected
        /// errors, so each test asserts on their count and type.
        /// </summary>
        private static Ralvenia.Common.Code.ValidationError[] Validate(CodeTestContext context)
        {
            var validator = new GplSequenceValidator(context.Language, context.Registry, context.Sequence);
            validator.Validate();
            return validator.Errors;
        }

        private static void AddIf(CodeTestContext context) => AddConditional(context, IfStatement.Statement_Identifier);

        /// <summary>
        /// The condition is always defined here, so any error left in a test comes from block
        /// structure and not from an unset argument.
        /// </summary>
        private static StatementInstance AddConditional(CodeTestContext context, string identifier)
        {
            var instance = context.Add(identifier);
            instance.SetInputArgument(ConditionalStatementBase.Argument_Condition, context.Condition("count", 3));
            return instance;
        }

        [Fact]
        public void IfWithoutEnd_IsReportedAsMissingEnd()
        {
            var context = new CodeTestContext();
            AddIf(context);

            // Exactly one error is expected; the If itself adds none, because its condition is
            // set.
            var error = Assert.Single(Validate(context));

            var missingEnd = Assert.IsType<MissingEndStatementValidationError>(error);
            // The first statement added to the context is reported at index 1, not 0.
            Assert.Equal(1, missingEnd.Index);
            // Nothing in this test sets "Pick", so the description takes that text from
            // CodeTestContext, not from the If.
            Assert.Contains("Pick", missingEnd.Description);
        }

        [Fact]
        public void ElseOutsideIf_IsReported()
        {
            var context = new CodeTestContext();
            // An Else with no If before it is the only statement in the sequence.
            context.Add(ElseStatement.Statement_Identifier);

            Assert.IsType<ElseNotMatchingIfStatementValidationError>(Assert.Single(Validate(context)));
        }

        [Fact]
        public void IfElseEnd_WithDefinedArguments_HasNoErrors()
        {
            var context = new CodeTestContext();
            AddIf(context);
            context.Add(ElseStatement.Statement_Identifier);
            context.Add(EndStatement.Statement_Identifier);

            // Else and End take no arguments here, so the If's condition is all that must be
            // defined.
            Assert.Empty(Validate(context));
        }

        [Fact]
        public void SelectCase_ClosesNestedBlocksAndCountsThemAsStatementsOfTheirCase()
        {
            // A disabled If...End inside the first case is closed by its own End.
            var context = new CodeTestContext();
            context.Add(SelectStatement.Statement_Identifier);
            AddConditional(context, CaseStatement.Statement_Identifier);
            // The If and its End are both disabled, yet they still pair up, so the second Case is
            // not taken as inside the If.
            AddConditional(context, IfStatement.Statement_Identifier).Disabled = true;
            context.Add(EndStatement.Statement_Identifier).Disabled = true;
            AddConditional(context, CaseStatement.Statement_Identifier);
            context.Add(EndStatement.Statement_Identifier);

            Assert.Empty(Validate(context));

            // An If...End in a disabled case before the first enabled one falls directly under the select.
            var nested = new CodeTestContext();
            nested.Add(SelectStatement.Statement_Identifier);
            // Disabling the first case leaves the If ahead of every enabled case.
            AddConditional(nested, CaseStatement.Statement_Identifier).Disabled = true;
            var ifInstance = AddConditional(nested, IfStatement.Statement_Identifier);
            nested.Add(EndStatement.Statement_Identifier);
            AddConditional(nested, CaseStatement.Statement_Identifier);
            nested.Add(EndStatement.Statement_Identifier);

            // The count error must point at the If instance itself, not at the Select or a Case.
            Assert.Same(ifInstance, Assert.IsType<SelectInstructionCountValidationError>(Assert.Single(Validate(nested))).Instance);
        }

        [Fact]
        public void RequiredLinkNotSet_IsReportedByTheStatementValidatorAndOptionalOnesAreNot()
        {
            var context = new CodeTestContext();
            var move = context.Add(MoveStatement.Statement_Identifier);
            // Only the profile is set, so the one expected error is the undefined location.
            move.SetInputArgument(MoveStatement.Argument_Profile, context.Profile("Fast"));

            var error = Assert.IsType<InputArgumentNotDefinedValidationError>(Assert.Single(Validate(context)));
            Assert.Equal(MoveStatement.Argument_Location, error.Argument.Identifier);

            // Location is optional on a relative move, whatever its mode shows.
            var relative = context.Registry.CreateStatement(MoveRelativeStatement.Statement_Identifier);
            var definition = context.Registry.GetStatement(relative);
            var relativeErrors = context.Registry.GetValidator(relative).Validate(definition, context.Sequence, context.Run, relative);
            // Only the absence of a Location error is checked; other errors from the bare
            // statement are allowed.
            Assert.DoesNotContain(relativeErrors.OfType<InputArgumentNotDefinedValidationError>(), e => e.Argument.Identifier == "Location");
        }

        [Fact]
        public void ArgumentMissingFromInstance_IsReported()
        {
            var context = new CodeTestContext();
            var move = context.Add(MoveStatement.Statement_Identifier);
            move.SetInputArgument(MoveStatement.Argument_Location, context.Location("P1"));
            // Removing the argument entirely is reported as missing, which is a different error
            // from an argument left undefined.
            move.RemoveInputArgument(move.FindInputArgument(MoveStatement.Argument_Profile));

            var error = Assert.IsType<InputArgumentMissingValidationError>(Assert.Single(Validate(context)));
            Assert.Equal(MoveStatement.Argument_Profile, error.Argument.Identifier);
        }
    }
}

/*
 * Compares each instruction's Version with the Version of its statement definition in the
 * registry. The constructor runs CheckVersions once, so the three flags describe the sequence at
 * that moment. Update brings every mismatched instruction to the definition's version in a fixed
 * order: input argument names, then input types, then output names, then the definition's own
 * UpdateVersion, and last the version stamp. The flags are not recomputed after Update.
 */
using System.Linq;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Definition.Outputs;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;

namespace Ralvenia.Common.Code.DataTypes.Sequence.Versioning
{
    public class SequenceVersionManager
    {
        private readonly IStatementRegistry statementRegistry;
        private readonly GplSequence sequence;

        /// <summary>
        /// True only when every instruction matches its definition; an empty sequence stays in
        /// sync.
        /// </summary>
        public bool IsVersionInSync { get; private set; }
        /// <summary>
        /// Set when an instruction's Version is higher than its definition's; NeedsDowngrading is
        /// set in the opposite case, and both can be true for the same sequence.
        /// </summary>
        public bool NeedsUpgrading { get; private set; }
        public bool NeedsDowngrading { get; private set; }

        public SequenceVersionManager(IStatementRegistry statementRegistry, GplSequence sequence)
        {
            this.statementRegistry = statementRegistry;
            this.sequence = sequence;

            CheckVersions();
        }

        public void Update()
        {
            foreach (var instruction in sequence.States.SelectMany(s => s.Instructions))
            {
                var statement = statementRegistry.GetStatement(instruction);
                // Any mismatch is handled, whether the definition is newer or older than the
                // instruction.
                if (statement.Version != instruction.Version)
                {
                    UpdateInputArguments(statement, instruction);
                    UpdateOutputArguments(statement, instruction);
                    // Runs after the arguments are aligned, so it works on an instruction that
                    // already has the definition's argument set; the version is stamped only after
                    // this call.
                    statement.UpdateVersion(instruction);

                    instruction.Version = statement.Version;
                }
            }
        }

        private void CheckVersions()
        {
            IsVersionInSync = true;
            foreach (var instruction in sequence.States.SelectMany(s => s.Instructions))
            {
                var statement = statementRegistry.GetStatement(instruction);
                if (statement.Version != instruction.Version)
                {
                    IsVersionInSync = false;

                    if (statement.Version < instruction.Version)
                    {
                        NeedsUpgrading = true;
                    }

                    if (statement.Version > instruction.Version)
                    {
                        NeedsDowngrading = true;
                    }
                }
            }
        }

        private void UpdateInputArguments(StatementDefinitionBase statement, StatementInstance instruction)
        {
            AlignInputArgumentNames(statement, instruction);
            AlignInputArgumentTypes(statement, instruction);
        }

        private void AlignInputArgumentNames(StatementDefinitionBase statement, StatementInstance instruction)
        {
            var statementArgumentNames = statement.InputArguments.Select(ia => ia.Identifier).ToArray();
            var instanceArgumentNames = instruction.InputArguments.Select(ia => ia.InputIdentifier).ToArray();

            // Identifiers are compared with ordinal string equality: for definition {A, B, C} and
            // instance {A, D}, D is removed and B and C are added.
            var removedArgumentNames = instanceArgumentNames.Where(ia => !statementArgumentNames.Contains(ia)).ToArray();
            var addedArgumentNames = statementArgumentNames.Where(ia => !instanceArgumentNames.Contains(ia)).ToArray();

            foreach (var argument in removedArgumentNames)
            {
                var arg = instruction.InputArguments.FirstOrDefault(ia => ia.InputIdentifier == argument);
                if (arg != null)
                {
                    instruction.RemoveInputArgument(arg);
                }
            }

            foreach (var argument in addedArgumentNames)
            {
                var arg = statement.InputArguments.FirstOrDefault(ia => ia.Identifier == argument);
                if (arg != null)
                {
                    instruction.AddInputArgument(arg);
                    // Each added argument is initialized right after it is added; statements with
                    // no registered initializer skip this step through the null-conditional call.
                    statementRegistry.GetInitializer(instruction)?.InitializeArgument(instruction, argument);
                }
            }
        }

        private void AlignInputArgumentTypes(StatementDefinitionBase statement, StatementInstance instruction)
        {
            foreach (var statementInputArgument in statement.InputArguments)
            {
                var instanceArgument = instruction.InputArguments.FirstOrDefault(ia => ia.InputIdentifier == statementInputArgument.Identifier);
                if (instanceArgument != null)
                {
                    // Arguments whose identifier still matches keep their value unless their type
                    // differs, in which case they are reset to the definition's type.
                    if (!instanceArgument.IsOfType(statementInputArgument.DataType))
                    {
                        instanceArgument.Reset(statementInputArgument.DataType);
                    }
                }
            }
        }

        private void UpdateOutputArguments(StatementDefinitionBase statement, StatementInstance instruction)
        {
            // Outputs only have their names aligned; unlike inputs, there is no type step.
            AlignOutputArgumentNames(statement, instruction);
        }

        /// <summary>
        /// Output identifiers missing from the definition are removed. The new identifiers are
        /// appended without an initializer.
        /// </summary>
        private void AlignOutputArgumentNames(StatementDefinitionBase statement, StatementInstance instruction)
        {
            var statementArgumentNames = statement.OutputArguments.Select(ia => ia.Identifier).ToArray();
            var instanceArgumentNames = instruction.OutputArguments.Select(oa => oa.OutputIdentifier).ToArray();

            var removedArgumentNames = instanceArgumentNames.Where(oa => !statementArgumentNames.Contains(oa)).ToArray();
            var addedArgumentNames = statementArgumentNames.Where(oa => !instanceArgumentNames.Contains(oa)).ToArray();

            foreach (var argument in removedArgumentNames)
            {
                var arg = instruction.OutputArguments.FirstOrDefault(oa => oa.OutputIdentifier == argument);
                if (arg != null)
                {
                    instruction.RemoveOutputArgument(arg);
                }
            }

            foreach (var argument in addedArgumentNames)
            {
                var arg = statement.OutputArguments.FirstOrDefault(oa => oa.Identifier == argument);
                if (arg != null)
                {
                    instruction.AddOutputArgument(arg);
                }
            }
        }
    }
}

using System.Collections.Generic;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;

namespace Ralvenia.Common.Code.Generation
{
    /// <summary>
    /// The code one statement instance generates: its lines and the local variables they declare.
    /// </summary>
    public class GplCodeSegment
    {
        private readonly List<GplCodeVariable> variables = new List<GplCodeVariable>();

        public ISequenceState State { get; private set; }
        public StatementDefinitionBase Statement { get; private set; }
        public StatementInstance StatementInstance { get; private set; }
        public GplCodeLineCollection Lines { get; private set; }
        public GplCodeVariable[] Variables => variables.ToArray();

        public GplCodeSegment(ISequenceState state, StatementDefinitionBase statement, StatementInstance statementInstance)
        {
            State = state;
            Statement = statement;
            StatementInstance = statementInstance;
            Lines = new GplCodeLineCollection();
        }

        /// <summary>
        /// Declares a variable written as tokenName in the lines; reference may be empty when no
        /// output argument reads it.
        /// </summary>
        public GplCodeVariable AddVariable(string tokenName, string baseName, string reference)
        {
            var variable = new GplCodeVariable(tokenName, baseName, reference);
            variables.Add(variable);
            return variable;
        }
    }
}

#region Using Directives

using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;

#endregion

namespace Ralvenia.Common.Code.Statements.Standard.Conditionals
{
    /// <summary>
    /// The ElseNotMatchingIfStatementValidationError class is used to report when ELSE statements aren't part of an IF block,
    /// </summary>
    /// <seealso cref="T:Ralvenia.Common.Code.Statements.Definition.StatementValidationError">the StatementValidationError class</seealso>
    public class ElseNotMatchingIfStatementValidationError : StatementValidationError
    {
        /// <summary>
        /// Creates a new instance of the <see cref="ElseNotMatchingIfStatementValidationError"/> class.
        /// </summary>
        /// <param name="languageService">The language service used to convert language keys to actual values.</param>
        /// <param name="sequence">The <see cref="GplSequence"/> instance used to create this statement instance.</param>
        /// <param name="state">The state that contains the validation error.</param>
        /// <param name="instance">The statement instance that caused the validation error.</param>
        public ElseNotMatchingIfStatementValidationError(ILanguageService languageService, GplSequence sequence, ISequenceState state, StatementInstance instance)
            : base(languageService, sequence, state, instance)
        {
            // The format string receives the sequence name as {0} and the statement index as {1}.
            Description = string.Format(Translate("Code_ElseNotMatchingIfStatementValidationError"), sequence.Name, Index);
        }
    }
}

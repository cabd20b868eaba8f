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
    /// The UnassociatedEndStatementValidationError class is used to report when an END statement hasn't got a matching statement,
    /// </summary>
    /// <seealso cref="T:Ralvenia.Common.Code.Statements.Definition.StatementValidationError">the StatementValidationError class</seealso>
    public class UnassociatedEndStatementValidationError : StatementValidationError
    {
        /// <summary>
        /// Creates a new instance of the <see cref="UnassociatedEndStatementValidationError"/> class.
        /// </summary>
        /// <param name="languageService">The language service used to convert language keys to actual values.</param>
        /// <param name="sequence">The <see cref="GplSequence"/> instance used to create this statement instance.</param>
        /// <param name="state">The state that contains the validation error.</param>
        /// <param name="instance">The statement instance that caused the validation error.</param>
        public UnassociatedEndStatementValidationError(ILanguageService languageService, GplSequence sequence, ISequenceState state, StatementInstance instance)
            : base(languageService, sequence, state, instance)
        {
            // The format string receives the sequence name as {0} and the statement index as {1}.
            Description = string.Format(Translate("Code_UnassociatedEndStatementValidationError"), sequence.Name, Index);
        }
    }
}

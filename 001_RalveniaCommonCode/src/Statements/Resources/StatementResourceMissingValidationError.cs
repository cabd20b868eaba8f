/*
 * Validation error whose description, fixed at construction, names the sequence and the
 * statement's position within its state.
 */
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using System;
using static Ralvenia.Common.Core.Util.StringUtils;

namespace Ralvenia.Common.Code.Statements.Resources
{
    public class StatementResourceMissingValidationError : StatementValidationError
    {
        public StatementResourceMissingValidationError(
            ILanguageService languageService,
            GplSequence sequence,
            ISequenceState state,
            StatementInstance instance,
            Guid identifier)
                : base(languageService, sequence, state, instance)
        {
            // The format fills {0} with the sequence name and {1} with Index, which counts from 1
            // within the state's instructions and is 0 when the instance is not among them.
            Description =  string.Format(Translate("Code_StatementResourceMissingValidationError"), sequence.Name, Index);
        }
    }
}

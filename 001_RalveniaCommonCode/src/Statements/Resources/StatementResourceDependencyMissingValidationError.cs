/*
 * Validation error for a statement whose resource dependency is reported missing. The description
 * is built once at construction from a translated format string.
 */
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using static Ralvenia.Common.Core.Util.StringUtils;

namespace Ralvenia.Common.Code.Statements.Resources
{
    public class StatementResourceDependencyMissingValidationError : StatementValidationError
    {
        public StatementResourceDependencyMissingValidationError(
            ILanguageService languageService,
            GplSequence sequence,
            ISequenceState state,
            StatementInstance instance,
            string missingResourceMessage)
                : base(languageService, sequence, state, instance)
        {
            // The format fills {0} with the message passed in, {1} with the state's name and {2}
            // with the base class's one-based Index. For the second instruction of a state, {2} is
            // 2.
            Description = string.Format(
                    Translate("Code_StatementResourceDependencyMissingValidationError"),
                    missingResourceMessage,
                    state.Name,
                    Index);
        }
    }
}

/*
 * Validation error for a sequence with no states; it keeps the sequence and a translated
 * description formatted with the sequence name.
 */
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.DataTypes.Sequence
{
    public class EmptySequenceValidationError : ValidationError
    {
        public GplSequence Sequence { get; private set; }

        public EmptySequenceValidationError(ILanguageService languageService, GplSequence sequence)
            : base(languageService)
        {
            this.Sequence = sequence;
            Description = string.Format(Translate("Code_EmptySequenceValidationError"), sequence.Name);
        }
    }
}

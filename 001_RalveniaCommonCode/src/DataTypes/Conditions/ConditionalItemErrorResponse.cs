/*
 * Condition item that holds one error response, Retry by default. It generates the response's
 * integer value as text and displays its translated enumeration name.
 */
using Ralvenia.Common.Code.Statements.Registry;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.DataTypes.Conditions
{
	public class ConditionalItemErrorResponse : ConditionalItemBase
    {
        private ConditionalErrorResponse response;
        public ConditionalErrorResponse Response
        {
            get { return response; }
            set { UpdateValue(value, ref response); }
        }

        public ConditionalItemErrorResponse(ILanguageService languageService, ILogService logService)
            : base(languageService, logService)
        {
            response = ConditionalErrorResponse.Retry;
        }

        public override void Save(string key, SerializationProperty property)
        {
            // The key prefix comes from the owning expression; for example, Expression0Item2 gives
            // the key Expression0Item2Response.
            property.Add(key + "Response", Response);
        }

        public override void Load(string key, SerializationProperty property)
        {
            // Sets the field directly, so loading raises no Response change.
            response = property.GetAttribute<ConditionalErrorResponse>(key + "Response");
        }

        public override string Generate()
        {
            // Casting to int writes the enum's assigned value, so Skip generates 4 and Abort
            // generates 8.
            return StringUtils.ToString((int)response);
        }

		public override string GetDisplayText(IStatementRegistry statementRegistry, Sequence.States.ISequenceState state)
		{
			return TranslateEnumeration<ConditionalErrorResponse>(response);
		}
	}
}

using System;
using System.Linq;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.MessageServer
{
	/// <summary>
	/// Base definition for all message server related statements.
	/// </summary>
	public abstract class MessageServerStatementBase : StatementDefinitionBase
	{
		/// <inheritdoc />
		/// <summary>
		/// Base constructor that requires the message server category.
		/// </summary>
		public MessageServerStatementBase(ILanguageService languageService, string identifier, string displayName, string description)
			: base(languageService, identifier, displayName, description)
		{
			// All message server statements share one category so they group together in the
			// editor.
			Category = Translate("Code_StatementCategory_MessageServer");
		}

		/// <summary>
		/// Checks that one of the message server initialization resources is present.
		/// </summary>
		public override bool CheckMissingResources(Guid[] allResources, StatementInstance instance, out string missingResourceMessage)
		{
			// Any one of the start statement's initialization resources is enough; which one is
			// not checked.
			var hasInitialization = allResources.Any(r => StartMessageServerStatement.InitializationResources.Contains(r));
			// The message is empty when nothing is missing, so callers can test the return value
			// alone.
			missingResourceMessage = !hasInitialization ? Translate("Code_StartMessageServerStatement_MissingResource_ServerInitialization") : string.Empty;
			return hasInitialization;
		}
	}
}

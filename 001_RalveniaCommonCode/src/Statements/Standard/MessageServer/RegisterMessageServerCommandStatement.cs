/*
 * Defines the statement that registers a named command with the message server. It declares three
 * required configuration inputs: the command name, its argument count and its numeric command ID.
 * Its editor text shows only the name and the ID. Its only resource is the shared message-server
 * resource.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Categories;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.MessageServer.Resources;
using Ralvenia.Common.Core.Language;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.MessageServer
{
    public class RegisterMessageServerCommandStatement : MessageServerStatementBase
    {
        public const string Statement_Identifier = "GPL_MessageServerAddCommand";

        /// <summary>
        /// Input identifiers. RegisterCommandValidator checks Argument_Name through this constant.
        /// </summary>
        public const string Argument_Name = "Name";
        public const string Argument_ArgumentCount = "ArgumentCount";
        public const string Argument_CommandID = "CommandID";

        public RegisterMessageServerCommandStatement(ILanguageService languageService) : base(languageService, Statement_Identifier, "Code_RegisterMessageServerCommandStatement_DisplayName", "Code_RegisterMessageServerCommandStatement_Description")
        {
            AddInputArgument<string>(Argument_Name, "Code_RegisterMessageServerCommandStatement_Argument_Name", StatementInputArgumentCategories.Configuration, true);
            AddInputArgument<int>(Argument_ArgumentCount, "Code_RegisterMessageServerCommandStatement_Argument_ArgumentCount", StatementInputArgumentCategories.Configuration, true);
            AddInputArgument<int>(Argument_CommandID, "Code_RegisterMessageServerCommandStatement_Argument_CommandID", StatementInputArgumentCategories.Configuration, true);
        }

        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            var name = FormatArgumentText(statementRegistry, state, instance, Argument_Name);
            var commandID = FormatArgumentText(statementRegistry, state, instance, Argument_CommandID);

            // The argument count is left out of the text. For example, name Home and command ID 5
            // produce "Home" = 5, with the name in double quotes.
            return $"\"{name}\" = {commandID}";
        }

        /// <summary>
        /// A new array is built on each call, so callers cannot change a shared list.
        /// </summary>
        public override Guid[] GetResources(StatementInstance instance)
        {
            return new Guid[] { MessageServerCommonResource.ResourceIdentifier };
        }
    }
}

/*
 * Defines the statement that waits for a message-server command. It has no inputs and one integer
 * "Value" output, and it depends only on the shared message-server resource.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Standard.MessageServer.Resources;
using Ralvenia.Common.Core.Language;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.MessageServer
{
    public class WaitMessageServerCommandStatement : MessageServerStatementBase
    {
        public const string Statement_Identifier = "GPL_MessageServerWaitCommand";
        public const string Output_Value = "Value";

        public WaitMessageServerCommandStatement(ILanguageService languageService) : base(languageService, Statement_Identifier, "Code_WaitMessageServerCommandStatement_DisplayName", "Code_WaitMessageServerCommandStatement_Description")
        {
            // The single integer output is the only argument the statement declares.
            AddOutputArgument<int>(Output_Value, "Code_WaitMessageServerCommandStatement_Output_Value");
        }

        public override Guid[] GetResources(StatementInstance instance)
        {
            return new Guid[] { MessageServerCommonResource.ResourceIdentifier };
        }
    }
}

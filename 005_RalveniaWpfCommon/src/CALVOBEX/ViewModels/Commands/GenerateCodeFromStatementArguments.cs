/*
 * Mutable bag of inputs for generating code from a statement: the target project and file, the
 * statement as an identifier, an instance, a definition or text, and a callback that receives a
 * string when the operation completes.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Communication.Managers.Projects;
using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    class GenerateCodeFromStatementArguments
    {
        public string StatementIdentifier { get; set; }
        public GplProject Project { get; set; }
        public GplFile File { get; set; }
        /// <summary>
        /// Callback invoked with a string result once generation finishes; it can be left null.
        /// </summary>
        public Action<string> AfterOperationCompleted { get; set; }
        public StatementInstance StatementInstance { get; set; }
        public StatementDefinitionBase StatementDefinition { get; set; }
        public string StatementText { get; set; }
    }
}

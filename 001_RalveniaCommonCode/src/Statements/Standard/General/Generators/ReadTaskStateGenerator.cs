/*
 * Emits GPL that declares an Integer local and fills it from Task_GetState for the TaskNumber
 * argument. The local is registered under the name taskState and bound to the TaskState output's
 * identifier.
 */
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.General.Generators
{
    public class ReadTaskStateGenerator : StatementGeneratorBase
    {
        public ReadTaskStateGenerator(ILanguageService languageService) : base(languageService) { }

        protected override void Generate(GplCodeSegment segment)
        {
            var statementInstance = segment.StatementInstance;
            // GetArgumentValueType supplies the task-number text that is spliced into the
            // Task_GetState call.
            var taskNumberValue = GetArgumentValueType(statementInstance, "TaskNumber");

            var localVariable = "@TASK_STATE@";
            var outputState = statementInstance.FindOutputArgument("TaskState");
            segment.AddVariable(localVariable, "taskState", $"^{{{outputState.Identifier}}}^");
            segment.Lines.Add($"Dim {localVariable} As Integer");
            segment.Lines.Add($"{localVariable} = Task_GetState({taskNumberValue})");
        }
    }
}

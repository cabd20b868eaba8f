/*
 * Emits one GPL task-control line chosen by the Mode argument and aimed at the task given by
 * TaskNumber.
 */
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.General.Generators
{
    public class TaskControlGenerator : StatementGeneratorBase
    {
        public TaskControlGenerator(ILanguageService languageService) : base(languageService) { }

        protected override void Generate(GplCodeSegment segment)
        {
            var statementInstance = segment.StatementInstance;
            var sequence = statementInstance.GetInputArgument<Common.Code.DataTypes.Gpl.GplMethodLink>("Sequence");
            var mode = statementInstance.GetInputArgument<TaskControlMode>("Mode");
            var taskNumberValue = GetArgumentValueType(statementInstance, "TaskNumber");

            // A mode outside these four cases leaves the segment without any line.
            switch (mode)    
                {
                case TaskControlMode.Start:
                    // Only Start uses the Sequence link, and it passes the link's name in quotes.
                    // For a task number text of 2 and a sequence named Main, it writes
                    // Task_Start(2, "Main").
                    var startStatement = $"Task_Start({taskNumberValue}, \"{sequence.Name}\")";
                    segment.Lines.Add(startStatement);
                    break;
                case TaskControlMode.Pause:
                    var pauseStatement = $"Task_Pause({taskNumberValue})";
                    segment.Lines.Add(pauseStatement);
                    break;
                case TaskControlMode.Resume:
                    var resumeStatement = $"Task_Resume({taskNumberValue})";
                    segment.Lines.Add(resumeStatement);
                    break;
                case TaskControlMode.Abort:
                    var stopStatement = $"Task_Abort({taskNumberValue})";
                    segment.Lines.Add(stopStatement);
                    break;
            }

        }
    }
}

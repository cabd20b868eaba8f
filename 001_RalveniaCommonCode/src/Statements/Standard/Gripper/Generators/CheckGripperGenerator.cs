/*
 * Emits code that checks the gripper state for the Mode input and stores the Boolean result in a
 * placeholder variable tied to the StateDetected output argument.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Gripper.Generators
{
    using Ralvenia.Common.Code.Generation;
    using Ralvenia.Common.Code.Statements.Definition;
    using Ralvenia.Common.Code.Statements.Instances;
    using Ralvenia.Common.Core.Language;

    public class CheckGripperGenerator : StatementGeneratorBase
    {
        public CheckGripperGenerator(ILanguageService languageService) 
            : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            StatementInstance statementInstance = segment.StatementInstance;
            GripperMode gripperMode = statementInstance.GetInputArgument<GripperMode>("Mode");
            string ouputIndentifier = "@STATE_DETECTED@";
            var argument = statementInstance.FindOutputArgument("StateDetected");
            // The placeholder '@STATE_DETECTED@' is registered with the name stateDetected and a
            // reference built from the output identifier. Because doubled braces are literal, an
            // identifier X gives the reference text '^{X}^'.
            segment.AddVariable(ouputIndentifier, "stateDetected", $"^{{{argument.Identifier}}}^");
            // Open maps to True, while Close or any other mode maps to False, the same mapping
            // GripperGenerator uses.
            string closeGripperText = gripperMode == GripperMode.Open ? "True" : "False";
            segment.Lines.Add($"{"Dim"} {ouputIndentifier} {"As"} {"Boolean"}");
            segment.Lines.Add($"{ouputIndentifier} {"="} {"Gripper_CheckGripState"}({closeGripperText})");
        }
    }
}

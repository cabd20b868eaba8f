/*
 * Emits a single Gripper_OpenClose call for a GripperStatement, turning its mode into a Boolean
 * literal.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Gripper.Generators
{
    using Ralvenia.Common.Code.Generation;
    using Ralvenia.Common.Code.Statements.Definition;
    using Ralvenia.Common.Code.Statements.Instances;
    using Ralvenia.Common.Core.Language;

    public class GripperGenerator : StatementGeneratorBase
    {
        public GripperGenerator(ILanguageService languageService) 
            : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            GripperMode gripperMode = segment.StatementInstance.GetInputArgument<GripperMode>(GripperStatement.Argument_GripperMode);
            // Open gives 'Gripper_OpenClose(True)', while Close or any other mode gives
            // 'Gripper_OpenClose(False)'.
            string closeGripperText = gripperMode == GripperMode.Open ? "True" : "False";
            segment.Lines.Add($"Gripper_OpenClose({closeGripperText})");
        }
    }
}

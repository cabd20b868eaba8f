/*
 * Emits one assignment to Robot.Tool for a SetToolStatement: the restart tool when the mode is
 * Clear, or the linked location by name when the mode is Set.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Gripper.Generators
{
    using Ralvenia.Common.Code.DataTypes.Gpl;
    using Ralvenia.Common.Code.Generation;
    using Ralvenia.Common.Code.Statements.Definition;
    using Ralvenia.Common.Code.Statements.Instances;
    using Ralvenia.Common.Core.Language;

    public class SetToolGenerator : StatementGeneratorBase
    {
        public SetToolGenerator(ILanguageService languageService) 
            : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            StatementInstance statementInstance = segment.StatementInstance;
            SetToolMode toolMode = statementInstance.GetInputArgument<SetToolMode>(SetToolStatement.Argument_ToolMode);

            // A mode that matches neither case emits no line.
            switch (toolMode)
            {
                case SetToolMode.Clear:
                    segment.Lines.Add("Robot.Tool = Robot.RestartTool");
                    break;
                case SetToolMode.Set:
                    // The tool link is read only in the Set branch, which is the same case
                    // SetToolValidator checks. A link named ToolA yields 'Robot.Tool = ToolA'.
                    GplLocationLink tool = statementInstance.GetInputArgument<GplLocationLink>(
                        SetToolStatement.Argument_Tool);
                    segment.Lines.Add($"Robot.Tool = {tool.Name}");
                    break;
            }
        }
    }
}

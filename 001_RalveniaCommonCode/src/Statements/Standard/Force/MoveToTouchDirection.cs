/*
 * Tool-axis touch directions, positive or negative along X, Y and Z.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Force
{
	public enum MoveToTouchDirection
	{
		ToolXPositive,
		ToolYPositive,
		ToolZPositive,
		ToolXNegative,
		ToolYNegative,
		ToolZNegative
	}
}

/*
 * Gripper actions, open or close, chosen by a statement.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Gripper
{
	public enum GripperMode
	{
		Open,
		Close
	}
}

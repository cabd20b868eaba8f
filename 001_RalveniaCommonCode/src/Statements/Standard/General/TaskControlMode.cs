/*
 * Task control actions: start, pause, resume or abort.
 */
namespace Ralvenia.Common.Code.Statements.Standard.General
{
	public enum TaskControlMode
	{
		Start,
		Pause,
		Resume,
		Abort
	}
}

/*
 * Two settings for a user transition's Configuration: Error or Conditional.
 */
namespace Ralvenia.Common.Code.DataTypes.Sequence.Transitions
{
	public enum UserTransitionConfiguration
	{
		Error,
		Conditional
	}
}

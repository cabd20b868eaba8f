/*
 * Error responses with power-of-two values; ConditionalItemErrorResponse generates these integers.
 */
namespace Ralvenia.Common.Code.DataTypes.Conditions
{
	public enum ConditionalErrorResponse
	{
		Retry = 1,
		Proceed = 2,
		Skip = 4,
		Abort = 8
	}
}

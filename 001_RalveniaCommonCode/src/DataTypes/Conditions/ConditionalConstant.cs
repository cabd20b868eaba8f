/*
 * Constant values, True and False, available to a condition.
 */
namespace Ralvenia.Common.Code.DataTypes.Conditions
{
	public enum ConditionalConstant
	{
		True,
		False
	}
}

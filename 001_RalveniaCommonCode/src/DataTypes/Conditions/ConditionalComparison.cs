/*
 * Comparison operators between two condition items; the formatter renders them as =, <>, >, >=, <,
 * <=.
 */
namespace Ralvenia.Common.Code.DataTypes.Conditions
{
	public enum ConditionalComparison
	{
		Equal,
		NotEqual,
		GreaterThan,
		GreaterThanOrEqual,
		LessThan,
		LessThanOrEqual
	}
}

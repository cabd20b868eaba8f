/*
 * Value kinds a custom statement output argument returns: integer, double, boolean, string.
 */
namespace Ralvenia.Common.Code.Statements.Custom.Definition
{
	public enum CustomOutputArgumentType
	{
		Integer,
		Double,
		Boolean,
		String
	}
}

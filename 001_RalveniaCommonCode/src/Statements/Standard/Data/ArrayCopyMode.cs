/*
 * Direction of an array copy: from an array to a variable, or into an array.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Data
{
	public enum ArrayCopyMode
	{
		ArrayToVariable,
		ToArray
	}
}

/*
 * Element kinds of arrays: location, numeric, string or pallet.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Data
{
	public enum ArrayType
	{
		Location,
		Numeric,
		String,
		Pallet
	}
}

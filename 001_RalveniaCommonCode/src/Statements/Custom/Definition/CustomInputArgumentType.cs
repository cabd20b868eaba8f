/*
 * Value kinds a custom statement input argument can take, from numbers and strings to variables,
 * pallets, frames and vision items.
 */
namespace Ralvenia.Common.Code.Statements.Custom.Definition
{
	public enum CustomInputArgumentType
	{
		Integer,
		Double,
		Boolean,
		String,
		SelectionList,
		Location,
		Profile,
		Path,
		LocationArray,
		NumericVariable,
		NumericVariableArray,
		StringVariable,
		StringVariableArray,
		Pallet,
		PalletArray,
		Frame,
		VisionProcess,
		VisionTool,
		VisionProject,
        VisionTemplate
    }
}

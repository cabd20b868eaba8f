/*
 * Pick-and-place modes: static or static pallet.
 */
namespace Ralvenia.Common.Code.Processes.PickPlace
{
	public enum PickPlaceMode
	{
		Static,
		StaticPallet
	}
}

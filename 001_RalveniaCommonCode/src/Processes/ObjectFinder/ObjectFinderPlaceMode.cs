/*
 * Placement modes for the object finder: static or static pallet.
 */
namespace Ralvenia.Common.Code.Processes.ObjectFinder
{
	public enum ObjectFinderPlaceMode
	{
		Static,
		StaticPallet
	}
}

/*
 * Pallet modes, named after the origin axes X, XY or XYZ.
 */
namespace Ralvenia.Common.Code.Processes.Common
{
	public enum PalletMode
	{
		OriginX,
		OriginXY,
		OriginXYZ
	}
}

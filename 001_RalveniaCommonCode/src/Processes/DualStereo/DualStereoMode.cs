/*
 * Dual-stereo process modes: static, with pallet, dual stereo, or both.
 */
namespace Ralvenia.Common.Code.Processes.DualStereo
{
	public enum DualStereoMode
	{
		Static,
		StaticPallet,
		StaticDualStereo,
		StaticPalletDualStereo
	}
}

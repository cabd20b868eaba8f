/*
 * Lists pallet teach modes for one, two or three dimensions.
 */
namespace Ralvenia.Common.Communication.Processes.Robot.PalletTeach
{
    public enum PalletTeachMode
    {
        OneDimensionalPallet,
        TwoDimensionalPallet,
        ThreeDimensionalPallet
    }
}

/*
 * Selectable fiducial marker dictionary kinds used by processes.
 */
namespace Ralvenia.Common.Code.Processes.Common
{
	public enum FiducialType
	{
		Dict4X4_250,
		Dict5X5_250,
		Dict6X6_250,
		Dict7X7_250,
		Dict7X7_1000
	}
}

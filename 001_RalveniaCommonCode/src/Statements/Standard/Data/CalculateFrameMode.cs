/*
 * Frame calculation from two points or from three points.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Data
{
	public enum CalculateFrameMode
	{
		TwoPoint,
		ThreePoint
	}
}

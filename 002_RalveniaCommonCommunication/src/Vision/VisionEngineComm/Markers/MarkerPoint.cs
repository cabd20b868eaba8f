/*
 * Mutable 2D point used for both millimetre and pixel marker geometry, with in-place Shift and
 * Euclidean distance.
 */
namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers
{
	public class MarkerPoint
	{
		public static double DistanceBetween(MarkerPoint p1, MarkerPoint p2)
		{
			return System.Math.Sqrt(System.Math.Pow(p2.X - p1.X, 2) + System.Math.Pow(p2.Y - p1.Y, 2));
		}

		public double X { get; set; }
		public double Y { get; set; }
		public MarkerPoint() { }

		public MarkerPoint(double x, double y)
		{
			X = x;
			Y = y;
		}

		public void Shift(double dx, double dy)
		{
			X += dx;
			Y += dy;
		}
	}
}

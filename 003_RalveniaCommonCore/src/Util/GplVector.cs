using System;

namespace Ralvenia.Common.Core.Util
{
    /// <summary>
    /// A point or direction in robot space, in mm.
    /// </summary>
    public class GplVector
    {
        /// <summary>
        /// Mutable: every holder of a shared instance sees changes made to it.
        /// </summary>
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public GplVector()
        {
        }

        public GplVector(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// (3, 4, 0) has length 5.
        /// </summary>
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        /// <summary>
        /// A new vector of length 1 in the same direction. A zero vector gives NaN components.
        /// </summary>
        public GplVector Normalize()
        {
            // (3, 4, 0) gives (0.6, 0.8, 0); a zero length gives 1/0 = Infinity, and 0 * Infinity
            // is NaN.
            return this * (1.0 / Length);
        }

        public double DotProduct(GplVector other)
        {
            return X * other.X + Y * other.Y + Z * other.Z;
        }

        public GplVector CrossProduct(GplVector other)
        {
            // Right-handed: (1, 0, 0) x (0, 1, 0) = (0, 0, 1); swapping the operands flips the
            // sign.
            return new GplVector(Y * other.Z - Z * other.Y, Z * other.X - X * other.Z, X * other.Y - Y * other.X);
        }

        public static double ToRadians(double degrees)
        {
            // 180 degrees gives Math.PI.
            return degrees * Math.PI / 180.0;
        }

        public static double ToDegrees(double radians)
        {
            return radians * 180.0 / Math.PI;
        }

        /// <summary>
        /// The operators return new vectors and leave their operands unchanged.
        /// </summary>
        public static GplVector operator +(GplVector left, GplVector right)
        {
            return new GplVector(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
        }

        public static GplVector operator -(GplVector left, GplVector right)
        {
            return new GplVector(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
        }

        /// <summary>
        /// Only vector * factor is defined; factor * vector does not compile.
        /// </summary>
        public static GplVector operator *(GplVector vector, double factor)
        {
            return new GplVector(vector.X * factor, vector.Y * factor, vector.Z * factor);
        }

        public override string ToString()
        {
            return StringUtils.ToString(X) + ", " + StringUtils.ToString(Y) + ", " + StringUtils.ToString(Z);
        }
    }
}

using System;

namespace Ralvenia.Common.Core.Util
{
    /// <summary>
    /// A robot location as the GPL controllers hold it: X, Y, Z in mm and Yaw, Pitch, Roll in
    /// degrees, Euler ZYZ (a rotation of Yaw about Z, then Pitch about the new Y, then Roll about
    /// the new Z). Matrices from ToMatrix and for FromMatrix are 3x4: row i holds the direction of
    /// axis i (x, y, z) in its first three columns and the i-th position component in column 3.
    /// The text form comes from GplTransformTypeConverter in the Communication part. Changing a
    /// value raises PropertyChanged with its name.
    /// </summary>
    [System.ComponentModel.TypeConverter("Ralvenia.Common.Communication.Controllers.GplTransformTypeConverter, Ralvenia.Common.Communication")]
    public class GplTransform : NotifierBase
    {
        private const double Epsilon = 1e-9;

        private double x, y, z, yaw, pitch, roll;

        public double X { get => x; set => UpdateValue(value, ref x); }
        public double Y { get => y; set => UpdateValue(value, ref y); }
        public double Z { get => z; set => UpdateValue(value, ref z); }
        public double Yaw { get => yaw; set => UpdateValue(value, ref yaw); }
        public double Pitch { get => pitch; set => UpdateValue(value, ref pitch); }
        public double Roll { get => roll; set => UpdateValue(value, ref roll); }

        /// <summary>
        /// A new identity transform on every call, so callers may change it freely.
        /// </summary>
        public static GplTransform Identity => new GplTransform();

        public GplTransform()
        {
        }

        public GplTransform(double x, double y, double z)
            : this(x, y, z, 0, 0, 0)
        {
        }

        public GplTransform(double x, double y, double z, double yaw, double pitch, double roll)
        {
            X = x;
            Y = y;
            Z = z;
            Yaw = yaw;
            Pitch = pitch;
            Roll = roll;
        }

        /// <summary>
        /// Takes X, Y, Z, Yaw, Pitch, Roll in that order; missing values stay 0 and values past
        /// the sixth are ignored.
        /// </summary>
        public GplTransform(double[] values)
        {
            double[] v = new double[6];
            Array.Copy(values, v, Math.Min(6, values.Length));
            X = v[0];
            Y = v[1];
            Z = v[2];
            Yaw = v[3];
            Pitch = v[4];
            Roll = v[5];
        }

        /// <summary>Takes the values as the double[] form does.</summary>
        public GplTransform(float[] values)
            : this(Array.ConvertAll(values, v => (double)v))
        {
        }

        public GplTransform(GplTransform transform)
            : this(transform.ToArray())
        {
        }

        /// <summary>
        /// A pure translation to the given point.
        /// </summary>
        public GplTransform(GplVector position)
            : this(position.X, position.Y, position.Z)
        {
        }

        /// <summary>
        /// A frame from three points: the origin, a point on its +X axis and a point in its XY
        /// plane on the +Y side.
        /// </summary>
        public GplTransform(GplVector origin, GplVector xPoint, GplVector yPoint)
        {
            GplVector xAxis = (xPoint - origin).Normalize();
            GplVector zAxis = xAxis.CrossProduct(yPoint - origin).Normalize();
            GplVector yAxis = zAxis.CrossProduct(xAxis);
            SetMatrix(new double[,]
            {
                { xAxis.X, xAxis.Y, xAxis.Z, origin.X },
                { yAxis.X, yAxis.Y, yAxis.Z, origin.Y },
                { zAxis.X, zAxis.Y, zAxis.Z, origin.Z },
            });
        }

        public double[] ToArray()
        {
            return new[] { X, Y, Z, Yaw, Pitch, Roll };
        }

        /// <summary>
        /// The six values with the invariant culture, separated by spaces, as
        /// GplTransformTypeConverter writes and reads them.
        /// </summary>
        public override string ToString()
        {
            return string.Join(" ", Array.ConvertAll(ToArray(), v => StringUtils.ToString(v)));
        }

        /// <summary>
        /// The 3x4 matrix described on the class: row i is axis i, column 3 the position.
        /// </summary>
        public double[,] ToMatrix()
        {
            double a = ToRadians(Yaw), b = ToRadians(Pitch), c = ToRadians(Roll);
            double ca = Math.Cos(a), sa = Math.Sin(a), cb = Math.Cos(b), sb = Math.Sin(b), cc = Math.Cos(c), sc = Math.Sin(c);
            return new double[,]
            {
                { ca * cb * cc - sa * sc, sa * cb * cc + ca * sc, -sb * cc, X },
                { -ca * cb * sc - sa * cc, -sa * cb * sc + ca * cc, sb * sc, Y },
                { ca * sb, sa * sb, cb, Z },
            };
        }

        /// <summary>
        /// Reads a matrix laid out as ToMatrix writes it. A 3x3 matrix gives a pure rotation.
        /// Pitch comes out in [0, 180]; when it is 0 or 180 the whole turn about Z is put in Yaw.
        /// </summary>
        public static GplTransform FromMatrix(double[,] matrix)
        {
            GplTransform result = new GplTransform();
            result.SetMatrix(matrix);
            return result;
        }

        private void SetMatrix(double[,] m)
        {
            bool hasPosition = m.GetLength(1) > 3;
            X = hasPosition ? m[0, 3] : 0;
            Y = hasPosition ? m[1, 3] : 0;
            Z = hasPosition ? m[2, 3] : 0;

            // m[i, j] is element (j, i) of the rotation R = Rz(Yaw) * Ry(Pitch) * Rz(Roll).
            double sinPitch = Math.Sqrt(m[2, 0] * m[2, 0] + m[2, 1] * m[2, 1]);
            if (sinPitch > Epsilon)
            {
                Yaw = ToDegrees(Math.Atan2(m[2, 1], m[2, 0]));
                Pitch = ToDegrees(Math.Atan2(sinPitch, m[2, 2]));
                Roll = ToDegrees(Math.Atan2(m[1, 2], -m[0, 2]));
            }
            else if (m[2, 2] > 0)
            {
                Yaw = ToDegrees(Math.Atan2(m[0, 1], m[0, 0]));
                Pitch = 0;
                Roll = 0;
            }
            else
            {
                Yaw = ToDegrees(Math.Atan2(-m[0, 1], -m[0, 0]));
                Pitch = 180;
                Roll = 0;
            }
        }

        /// <summary>
        /// A pure rotation about the X axis, in degrees.
        /// </summary>
        public static GplTransform RX(double angle)
        {
            return new GplTransform(0, 0, 0, -90, angle, 90);
        }

        /// <summary>
        /// A pure rotation about the Y axis, in degrees.
        /// </summary>
        public static GplTransform RY(double angle)
        {
            return new GplTransform(0, 0, 0, 0, angle, 0);
        }

        /// <summary>
        /// A pure rotation about the Z axis, in degrees.
        /// </summary>
        public static GplTransform RZ(double angle)
        {
            return new GplTransform(0, 0, 0, angle, 0, 0);
        }

        /// <summary>
        /// The rotation whose Z axis points along the given vector (no roll about it).
        /// </summary>
        public static GplTransform FromNormalVector(GplVector normal)
        {
            GplVector n = normal.Normalize();
            double yaw = (Math.Abs(n.X) < Epsilon && Math.Abs(n.Y) < Epsilon) ? 0 : ToDegrees(Math.Atan2(n.Y, n.X));
            double pitch = ToDegrees(Math.Acos(Math.Max(-1, Math.Min(1, n.Z))));
            return new GplTransform(0, 0, 0, yaw, pitch, 0);
        }

        /// <summary>
        /// The straight-line distance between the positions of two transforms, in mm; the
        /// orientations are not compared.
        /// </summary>
        public static double DistanceBetween(GplTransform first, GplTransform second)
        {
            double dx = first.X - second.X, dy = first.Y - second.Y, dz = first.Z - second.Z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        /// <summary>
        /// True when each position component differs by at most positionTolerance (mm) and the
        /// rotation that takes one orientation to the other is at most angleTolerance (degrees).
        /// Orientations are compared as rotations, so equal poses written with other Euler angles
        /// match.
        /// </summary>
        public static bool IsEqual(GplTransform first, GplTransform second, double positionTolerance = 0.001, double angleTolerance = 0.001)
        {
            if (Math.Abs(first.X - second.X) > positionTolerance ||
                Math.Abs(first.Y - second.Y) > positionTolerance ||
                Math.Abs(first.Z - second.Z) > positionTolerance)
            {
                return false;
            }

            double[,] a = first.ToMatrix();
            double[,] b = second.ToMatrix();
            double trace = 0;
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    trace += a[i, j] * b[i, j];
                }
            }

            double angle = ToDegrees(Math.Acos(Math.Max(-1, Math.Min(1, (trace - 1) / 2))));
            return angle <= angleTolerance;
        }

        /// <summary>
        /// Composes two transforms: the right one is applied in the frame of the left one.
        /// </summary>
        public static GplTransform operator *(GplTransform left, GplTransform right)
        {
            double[,] a = left.ToMatrix();
            double[,] b = right.ToMatrix();
            double[,] m = new double[3, 4];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // Axis i of the result is axis i of the right transform expressed in the left frame.
                    m[i, j] = b[i, 0] * a[0, j] + b[i, 1] * a[1, j] + b[i, 2] * a[2, j];
                }

                m[i, 3] = a[i, 3] + b[0, 3] * a[0, i] + b[1, 3] * a[1, i] + b[2, 3] * a[2, i];
            }

            return FromMatrix(m);
        }

        /// <summary>
        /// The inverse transform, so t * -t is the identity.
        /// </summary>
        public static GplTransform operator -(GplTransform transform)
        {
            double[,] a = transform.ToMatrix();
            double[,] m = new double[3, 4];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    m[i, j] = a[j, i];
                }

                m[i, 3] = -(a[0, 3] * a[i, 0] + a[1, 3] * a[i, 1] + a[2, 3] * a[i, 2]);
            }

            return FromMatrix(m);
        }

        private static double ToRadians(double degrees) => GplVector.ToRadians(degrees);

        private static double ToDegrees(double radians) => GplVector.ToDegrees(radians);
    }
}

/*
 * Defines the common base for robot kinematic solvers: subclasses supply forward and inverse
 * kinematics, configuration queries, offsets, the default tool and valid configurations, while the
 * base supplies joint-mask and index constants, bounds-tolerant descriptor lookups and overridable
 * defaults for mounting, rail, rotary and cartesian-axis queries. Its protected helpers build tool
 * rotation matrices for an angle given as sine and cosine, and keep joint angles within the
 * descriptor's soft limits. Every limit check reads JointSoftMinimumLimits and
 * JointSoftMaximumLimits by joint index and ORs bit (1 << index) into a caller-held error mask.
 * GetDefaultPosition relies on CalculateJointMid for each joint.
 */
using System;

using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Controllers.Kinematics
{
    public abstract class SolverBase
    {
        //
        // Constants
        //
        public const int JT1MSK = 1;
        /// <summary>
        /// JTnMSK equals 1 &lt;&lt; JT_n, which is the same bit the limit-check helpers set in
        /// errorMask for that joint; for example JT3MSK is 4 = 1 &lt;&lt; JT_3.
        /// </summary>
        public const int JT2MSK = 2;
        public const int JT3MSK = 4;
        public const int JT4MSK = 8;
        public const int JT5MSK = 0x10;
        public const int JT6MSK = 0x20;
        public const int JT7MSK = 0x40;
        public const int JT8MSK = 0x80;
        public const int JT9MSK = 0x100;
        public const int JT10MSK = 0x200;
        public const int JT11MSK = 0x400;
        public const int JT12MSK = 0x800;

        /// <summary>
        /// Zero-based joint indices into per-joint arrays; JT_n is n - 1.
        /// </summary>
        protected const int JT_1 = 0;
        protected const int JT_2 = 1;
        protected const int JT_3 = 2;
        protected const int JT_4 = 3;
        protected const int JT_5 = 4;
        protected const int JT_6 = 5;
        protected const int JT_7 = 6;
        protected const int JT_8 = 7;
        protected const int JT_9 = 8;
        protected const int JT_10 = 9;
        protected const int JT_11 = 10;
        protected const int JT_12 = 11;

        /// <summary>
        /// Zero-based positions of each component in a cartesian set point array.
        /// </summary>
        protected const int CSP_X = 0;
        protected const int CSP_Y = 1;
        protected const int CSP_Z = 2;
        protected const int CSP_ROT1 = 3;
        protected const int CSP_ROT2 = 4;
        protected const int CSP_ROT3 = 5;
        protected const int CSP_ROT4 = 6;

        /// <summary>
        /// Each configuration flag is a separate bit so several can be combined in one int.
        /// </summary>
        protected const int JT_CFG_RIGHTY = 1;
        protected const int JT_CFG_LEFTY = 2;
        protected const int JT_CFG_ABOVE = 4;
        protected const int JT_CFG_BELOW = 8;
        protected const int JT_CFG_FLIP = 16;
        protected const int JT_CFG_NOFLIP = 32;
        /// <summary>
        /// computes flip and noflip 
        /// </summary>
        protected const int JT_CFG_SINGLE = 4096;

        protected const double CPL_MAX_DEV = 0.5;
        protected const int MAX_AXIS = 12;
        /// <summary>
        /// Multiply degrees by TORAD to get radians (90 * TORAD = PI / 2); TODEG converts back.
        /// </summary>
        protected const double TORAD = Math.PI / 180;
        protected const double TODEG = 180 / Math.PI;
        protected const double TXYS_MIN = 1.0E-06;

        public abstract GplTransform ForwardKinematics(RobotDescriptor robotDescriptor, GplTransform baseTransform,
            GplTransform toolTransform, double[] jointValues);
        ///<summary>Return out locations of the axis of rotations</summary>
        public abstract void CalculateJointPositions(RobotDescriptor robotDescriptor, double[] jointValues,
            out GplTransform[] jointLocations);
        public abstract int GetConfiguration(RobotDescriptor robotDescriptor, GplTransform toolTransform, double[] jointValues);
        public abstract int InverseKinematics(RobotDescriptor robotDescriptor, GplTransform baseTransform,
            GplTransform toolTransform, GplTransform transformation, SolutionMode solutionMode, int configuration,
            double[] cartesianSetPoints, ref double[] Angles);

        /// <summary>
        /// This method will determine an offset for the kinematic transform applied. (i.e. tower height).
        /// </summary>
        public abstract GplVector GetKinematicCartesianOffset(RobotDescriptor robotDescriptor);
        /// <summary>
        /// This method will return the default tool we set up in the transforms section
        /// </summary>
        /// <param name="robotDescriptor"></param>
        /// <returns></returns>
        public abstract GplTransform GetDefaultTool(RobotDescriptor robotDescriptor);

        /// <summary>
        /// This method will return potentional cartesian configurations.
        /// </summary>
        public abstract int[] GetValidCartesianConfigurations(RobotDescriptor robotDescriptor);

        /// <summary>
        /// An index outside the EncoderTypes array gives false instead of an exception.
        /// </summary>
        public static bool IsEncoderOfType(RobotDescriptor robotDescriptor, int index, EncoderType encoderType)
        {
            EncoderType[] encoderTypes = robotDescriptor.EncoderTypes;
            if (index < 0 || index >= encoderTypes.Length)
            {
                return false;
            }
            return encoderTypes[index] == encoderType;
        }

        /// <summary>
        /// An out-of-range index gives 0.0, which callers cannot tell apart from a real maximum
        /// limit of zero.
        /// </summary>
        public static double GetSoftMaxLimit(RobotDescriptor robotDescriptor, int index)
        {
            double[] jointSoftMaximumLimits = robotDescriptor.JointSoftMaximumLimits;
            if (index < 0 || index >= jointSoftMaximumLimits.Length)
            {
                return 0.0;
            }
            return jointSoftMaximumLimits[index];
        }

        /// <summary>
        /// This method will return the mounting offset from X, Y and Z axes.
        /// </summary>
        public virtual GplVector GetMountingOffset(RobotDescriptor robotDescriptor)
        {
            return new GplVector(0.0, 0.0, 0.0);
        }

        /// <summary>
        /// This method will return the default position based on the middle of the Soft limits for all axes.
        /// </summary>
        public virtual GplJointPosition GetDefaultPosition(RobotDescriptor robotDescriptor)
        {
            GplJointPosition result = new GplJointPosition();
            // Iterates up to JointCount, not the length of the limit arrays; CalculateJointMid
            // treats a missing limit entry as 0.
            for (int i = 0; i < robotDescriptor.JointCount; i++)
            {
                result[i] = CalculateJointMid(robotDescriptor, i);
            }
            return result;
        }

        /// <summary>
        /// This method will plan a motion based on a rotational axis.
        /// The number returned is the least distance traveled by a rotational axis for interpolated moves.      
        /// </summary>
        public virtual int PlanRotaryInterpolation(RobotDescriptor robotDescriptor, GplTransform baseTransform,
            GplTransform toolTransform, ITrajectoryInformation trajectoryInformation,
            ITrajectoryInformation previousMotionTrajectoryInformation)
        {
            // The base ignores all its arguments and returns -1; only an overriding solver does
            // any planning.
            return -1;
        }

        /// <summary>
        /// Applies base and tool transforms to the set point Transformation.
        /// </summary>
        public virtual GplTransform CalculateRotaryInterpolationTransform(RobotDescriptor robotDescriptor,
            GplTransform baseTransform,
            GplTransform toolTransform, double[] cartesianSetPoints, ITrajectoryInformation trajectoryInformation)
        {
            // The base ignores its inputs and returns the identity transform.
            return GplTransform.Identity;
        }

        /// <summary>
        /// Returns specific cartesian axis details.
        /// </summary>
        public virtual void GetCartesianAxisDetails(RobotDescriptor robotDescriptor, out int numberOfCartesianAxes,
            out int numberOfIndependentCartesianAxes, out int numberOfCartesianDegreesOfFreedom)
        {
            // Defaults: one cartesian axis, none independent, one degree of freedom.
            numberOfCartesianAxes = 1;
            numberOfIndependentCartesianAxes = 0;
            numberOfCartesianDegreesOfFreedom = 1;
        }

        /// <summary>
        /// Returns the axis number for the rail. If no rail present then -1 is returned.
        /// </summary>
        public virtual int GetRailAxis(RobotDescriptor robotDescriptor)
        {
            return -1;
        }

        /// <summary>
        /// Returns whether the rotary solver is a Gen6.
        /// </summary>
        public virtual bool IsRotaryGen6(RobotDescriptor robotDescriptor)
        {
            return false;
        }

        /// <summary>
        /// Each NormallyFalse and NormallyTrue overload only converts its argument to bool, with
        /// nonzero meaning true. Both names behave identically.
        /// </summary>
        protected static bool NormallyFalse(int value)
        {
            return value != 0;
        }

        protected static bool NormallyFalse(bool value)
        {
            return value;
        }



        protected static bool NormallyTrue(int value)
        {
            return value != 0;
        }

        protected static bool NormallyTrue(bool value)
        {
            return value;
        }

        /// <summary>
        /// Writes only the 3x3 rotation part of the tool matrix, with columns 0 and 1 mixed by the
        /// angle, into the caller's matrix. That matrix must be at least 3x3; its other entries are
        /// left as they were, and the same array is returned. At 90 degrees, column 0 becomes minus
        /// old column 1 and column 1 becomes old column 0, while column 2 is copied.
        /// </summary>
        protected double[,] CalcRot_ZTool(double Sin_Th, double Cos_Th, GplTransform toolTransform, double[,] matrix)
        {
            double[,] mr = toolTransform.ToMatrix();
            matrix[0,0] = Cos_Th * mr[0,0] - Sin_Th * mr[0,1];
            matrix[0,1] = Sin_Th * mr[0,0] + Cos_Th * mr[0,1];
            matrix[0,2] = mr[0,2];
            matrix[1,0] = Cos_Th * mr[1,0] - Sin_Th * mr[1,1];
            matrix[1,1] = Sin_Th * mr[1,0] + Cos_Th * mr[1,1];
            matrix[1,2] = mr[1,2];
            matrix[2,0] = Cos_Th * mr[2,0] - Sin_Th * mr[2,1];
            matrix[2,1] = Sin_Th * mr[2,0] + Cos_Th * mr[2,1];
            matrix[2,2] = mr[2,2];
            return matrix;
        }

        /// <summary>
        /// Permutes and mixes the tool rotation columns: new column 2 is old column 0, and new
        /// columns 0 and 1 combine old columns 1 and 2 by the angle. At angle 0 the result is
        /// column 0 = old column 2, column 1 = minus old column 1, column 2 = old column 0.
        /// </summary>
        protected double[,] CalcRot_YawTool(double Sin_Th, double Cos_Th, GplTransform toolTransform, double[,] matrix)
        {
            double[,] mr = toolTransform.ToMatrix();
            matrix[0,0] = Sin_Th * mr[0,1] + Cos_Th * mr[0,2];
            matrix[0,1] = -Cos_Th * mr[0,1] + Sin_Th * mr[0,2];
            matrix[0,2] = mr[0,0];
            matrix[1,0] = Sin_Th * mr[1,1] + Cos_Th * mr[1,2];
            matrix[1,1] = -Cos_Th * mr[1,1] + Sin_Th * mr[1,2];
            matrix[1,2] = mr[1,0];
            matrix[2,0] = Sin_Th * mr[2,1] + Cos_Th * mr[2,2];
            matrix[2,1] = -Cos_Th * mr[2,1] + Sin_Th * mr[2,2];
            matrix[2,2] = mr[2,0];
            return matrix;
        }

        /// <summary>
        /// Same mixing of columns 0 and 1 as CalcRot_ZTool, but new columns 1 and 2 are negated. At
        /// angle 0 this keeps column 0 and negates columns 1 and 2.
        /// </summary>
        protected double[,] CalcRot_MZTool(double Sin_Th, double Cos_Th, GplTransform toolTransform, double[,] matrix)
        {
            double[,] mr = toolTransform.ToMatrix();
            matrix[0,0] = Cos_Th * mr[0,0] - Sin_Th * mr[0,1];
            matrix[0,1] = -Sin_Th * mr[0,0] - Cos_Th * mr[0,1];
            matrix[0,2] = -mr[0,2];
            matrix[1,0] = Cos_Th * mr[1,0] - Sin_Th * mr[1,1];
            matrix[1,1] = -Sin_Th * mr[1,0] - Cos_Th * mr[1,1];
            matrix[1,2] = -mr[1,2];
            matrix[2,0] = Cos_Th * mr[2,0] - Sin_Th * mr[2,1];
            matrix[2,1] = -Sin_Th * mr[2,0] - Cos_Th * mr[2,1];
            matrix[2,2] = -mr[2,2];
            return matrix;
        }

        /// <summary>
        /// Clamps the angle to whichever soft limit it passes and sets the joint's bit. An angle
        /// within limits is returned unchanged with the mask untouched, and bits already in the
        /// mask are kept. The index is used unchecked, so it must be valid for both limit arrays.
        /// For example, with max 170, an angle of 175 returns 170 and sets bit index.
        /// </summary>
        protected double CheckJtLimSimple(RobotDescriptor robotDescriptor, int index, double angle, ref int errorMask)
        {
            if (NormallyFalse(angle > robotDescriptor.JointSoftMaximumLimits[index]))
            {
                angle = robotDescriptor.JointSoftMaximumLimits[index];
                errorMask |= 1 << index;
            }
            else if (NormallyFalse(angle < robotDescriptor.JointSoftMinimumLimits[index]))
            {
                angle = robotDescriptor.JointSoftMinimumLimits[index];
                errorMask |= 1 << index;
            }
            return angle;
        }

        protected double CheckJtLim360(RobotDescriptor robotDescriptor, int index, double PrevAngle, double Angle,
            ref int errorMask)
        {
            // Subtracts an even multiple of 180 so that Angle ends within about 180 of PrevAngle:
            // n_off is the truncated half-turn count, bumped up when positive, then rounded down
            // to even. Differences trace as: 200 gives n_off 1, then 2, so Angle drops 360 to a
            // difference of -160; 100 gives 0 and no change; -200 gives -1, which &~1 makes -2, so
            // Angle rises 360 to a difference of 160.
            int n_off = (int)((Angle - PrevAngle) * (1.0 / 180));
            bool roundUp = n_off > 0;
            if (roundUp) // round up, treat it as a round down instead
            {
                n_off++;
            }
            n_off &= unchecked(~1);
            Angle -= n_off * 180;
            // If the angle is still out of range after the shift, whole turns are tried toward the
            // range. The error applies only when no turn fits between the limits; the angle is
            // then clamped to the limit it first exceeded. With limits of ±170, 350 becomes -10
            // with no error.
            if (NormallyFalse(Angle > robotDescriptor.JointSoftMaximumLimits[index]))
            {
                //  OK - try up
                do
                {
                    Angle -= 360;
                } while (Angle > robotDescriptor.JointSoftMaximumLimits[index]);
                if (NormallyFalse(Angle < robotDescriptor.JointSoftMinimumLimits[index]))
                {
                    Angle = robotDescriptor.JointSoftMaximumLimits[index];
                    errorMask |= (1 << index);
                }
            }
            else if (NormallyFalse(Angle < robotDescriptor.JointSoftMinimumLimits[index]))
            {
                // OK try down
                do
                {
                    Angle += 360;
                } while (Angle < robotDescriptor.JointSoftMinimumLimits[index]);
                if (NormallyFalse(Angle > robotDescriptor.JointSoftMaximumLimits[index]))
                {
                    Angle = robotDescriptor.JointSoftMinimumLimits[index];
                    errorMask |= (1 << index);
                }
            }
            return Angle;
        }

        protected double CheckJtLimOnPath(RobotDescriptor robotDescriptor, int index, double PrevAngle, double Angle,
            ref int errorMask)
        {
            // Uses the same shift toward PrevAngle as CheckJtLim360, but does not try further
            // turns: any result outside the limits is clamped and flagged. With a max of 170,
            // PrevAngle 160 and Angle 175 return 170 with the bit set.
            int n_off = (int)((Angle - PrevAngle) * (1.0 / 180));
            bool roundUp = n_off > 0;
            if (roundUp) // round up, treat it as a round down instead
            {
                n_off++;
            }
            n_off &= unchecked(~1);
            Angle -= n_off * 180;
            if (NormallyFalse(Angle > robotDescriptor.JointSoftMaximumLimits[index]))
            {
                Angle = robotDescriptor.JointSoftMaximumLimits[index];
                errorMask |= (1 << index);
            }
            else if (NormallyFalse(Angle < robotDescriptor.JointSoftMinimumLimits[index]))
            {
                Angle = robotDescriptor.JointSoftMinimumLimits[index];
                errorMask |= (1 << index);
            }
            return Angle;
        }

        /// <summary>
        /// A limit missing from either array counts as 0. So min -90 and max 30 give -30, and a
        /// joint with no entries at all gives 0.
        /// </summary>
        protected double CalculateJointMid(RobotDescriptor robotDescriptor, int index)
        {
            double min = 0;
            if (index >= 0 && index < robotDescriptor.JointSoftMinimumLimits.Length)
            {
                min = robotDescriptor.JointSoftMinimumLimits[index];
            }
            double max = 0;
            if (index >= 0 && index < robotDescriptor.JointSoftMaximumLimits.Length)
            {
                max = robotDescriptor.JointSoftMaximumLimits[index];
            }
            return (min + max) / 2.0;
        }

        protected double Mod180(double Angle)
        {
            // Works like the shift in CheckJtLim360 with a previous angle of 0, wrapping to about
            // [-180, 180]. 190 gives n_off 1, then 2, so the result is -170; -190 gives -1, then
            // -2, so the result is 170; 540 gives 3, then 4, so the result is -180.
            int n_off = (int)(Angle * (1.0 / 180));
            bool roundUp = n_off > 0;
            if (roundUp) // round up, treat it as a round down instead
            {
                n_off++;
            }
            n_off &= unchecked(~1);
            Angle -= n_off * 180;
            return Angle;
        }
    }
}

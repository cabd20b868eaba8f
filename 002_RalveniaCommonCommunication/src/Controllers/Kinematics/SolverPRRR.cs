using System;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Controllers.Kinematics
{
    /// <summary>
    /// Solver for arms whose first joint is a vertical column followed by a planar shoulder,
    /// elbow and wrist (PF400, PF3400, C3). Joint 0 is the column height (mm), joints 1 to 3 are
    /// shoulder, elbow and wrist (degrees); a gripper and a rail may follow. The flange lies at
    /// Y0C + joint 0 above the base, Y1C + Y2C out at full reach, turned by the sum of the
    /// rotary joints; base and tool transforms are applied around it.
    /// </summary>
    public class SolverPRRR : SolverBase
    {
        #region Constants

        /// <summary>RobotModelExtraInfo bit of a PF3400.</summary>
        public const int PF3400Bit = 1;

        /// <summary>RobotModelExtraInfo bit of a C3.</summary>
        public const int C3Bit = 2;

        /// <summary>Elbow angle (degrees) closer to straight than this counts as singular on a path.</summary>
        private const double ElbowSingularAngle = 2.0;

        // OptionFlags layout: column length, size, rail length, rail mount, head.
        private const int ColumnShift = 0, SizeShift = 2, RailShift = 4, MountShift = 6, HeadShift = 7;

        private const int JointZ = 0, JointShoulder = 1, JointElbow = 2, JointWrist = 3;

        #endregion

        #region Descriptors

        public static RobotDescriptor CreatePF400RobotDescriptor(PF400ZColumnLength columnLength, PF400Size size,
            PF400TransverseLength transverseLength, PF400TransverseMount transverseMount, PF400Head head)
        {
            bool extended = size == PF400Size.Extended;
            return Create(RobotModel.SollaRa400, 0, extended ? 302.0 : 225.0, extended ? 289.0 : 210.0, 400.0 + 350.0 * (int)columnLength,
                (int)columnLength, (int)size, (int)transverseLength, (int)transverseMount, (int)head);
        }

        public static RobotDescriptor CreatePF3400RobotDescriptor(PF3400ZColumnLength columnLength,
            PF3400TransverseLength transverseLength, PF3400TransverseMount transverseMount, PF3400Head head)
        {
            return Create(RobotModel.SollaRa400, PF3400Bit, 302.0, 289.0, 400.0 + 350.0 * (int)columnLength,
                (int)columnLength, 0, (int)transverseLength, (int)transverseMount, (int)head);
        }

        public static RobotDescriptor CreateC3RobotDescriptor(C3ZColumnLength columnLength, C3Size size,
            C3TransverseLength transverseLength, C3TransverseMount transverseMount, C3Head head)
        {
            bool extended = size == C3Size.Extended;
            return Create(RobotModel.SollaRaDirectDrive, C3Bit, extended ? 400.0 : 350.0, extended ? 350.0 : 300.0, 400.0 + 350.0 * (int)columnLength,
                (int)columnLength, (int)size, (int)transverseLength, (int)transverseMount, (int)head);
        }

        public static void GetPF400DescriptorDetails(RobotDescriptor descriptor, out PF400ZColumnLength columnLength, out PF400Size size,
            out PF400TransverseLength transverseLength, out PF400TransverseMount transverseMount, out PF400Head head)
        {
            columnLength = (PF400ZColumnLength)Option(descriptor, ColumnShift, 3);
            size = (PF400Size)Option(descriptor, SizeShift, 3);
            transverseLength = (PF400TransverseLength)Option(descriptor, RailShift, 3);
            transverseMount = (PF400TransverseMount)Option(descriptor, MountShift, 1);
            head = (PF400Head)Option(descriptor, HeadShift, 7);
        }

        public static void GetPF3400DescriptorDetails(RobotDescriptor descriptor, out PF3400ZColumnLength columnLength,
            out PF3400TransverseLength transverseLength, out PF3400TransverseMount transverseMount, out PF3400Head head)
        {
            columnLength = (PF3400ZColumnLength)Option(descriptor, ColumnShift, 3);
            transverseLength = (PF3400TransverseLength)Option(descriptor, RailShift, 3);
            transverseMount = (PF3400TransverseMount)Option(descriptor, MountShift, 1);
            head = (PF3400Head)Option(descriptor, HeadShift, 7);
        }

        public static void GetC3DescriptorDetails(RobotDescriptor descriptor, out C3ZColumnLength columnLength, out C3Size size,
            out C3TransverseLength transverseLength, out C3TransverseMount transverseMount, out C3Head head)
        {
            columnLength = (C3ZColumnLength)Option(descriptor, ColumnShift, 3);
            size = (C3Size)Option(descriptor, SizeShift, 3);
            transverseLength = (C3TransverseLength)Option(descriptor, RailShift, 3);
            transverseMount = (C3TransverseMount)Option(descriptor, MountShift, 1);
            head = (C3Head)Option(descriptor, HeadShift, 7);
        }

        /// <summary>
        /// Builds the descriptor: column, shoulder, elbow and wrist, plus a gripper axis when a
        /// head is fitted and a rail axis when a rail is; the options are kept in OptionFlags.
        /// </summary>
        private static RobotDescriptor Create(RobotModel model, int extraInfo, double innerLink, double outerLink, double columnTravel,
            int column, int size, int rail, int mount, int head)
        {
            var constants = new double[16];
            constants[KinematicConstantIndex.Y0C] = 0.0;
            constants[KinematicConstantIndex.Y1C] = innerLink;
            constants[KinematicConstantIndex.Y2C] = outerLink;

            var min = new double[16];
            var max = new double[16];
            min[JointZ] = 0.0; max[JointZ] = columnTravel;
            min[JointShoulder] = -93.0; max[JointShoulder] = 93.0;
            min[JointElbow] = 10.0; max[JointElbow] = 350.0;
            min[JointWrist] = -970.0; max[JointWrist] = 970.0;

            int axisMask = 0xF;
            int next = 4;
            if (head != 0)
            {
                min[next] = 70.0; max[next] = 140.0;
                axisMask |= 1 << next++;
            }
            if (rail != 0)
            {
                min[next] = 0.0; max[next] = 500.0 + 500.0 * rail;
                axisMask |= 1 << next++;
            }

            var encoders = new EncoderType[16];
            for (int i = 0; i < next; i++)
                encoders[i] = EncoderType.Tamagawa17_33BitAbsoluteEncoder;

            int options = (column << ColumnShift) | (size << SizeShift) | (rail << RailShift) | (mount << MountShift) | (head << HeadShift);
            return new RobotDescriptor(1, "Robot 1", model, extraInfo, KinematicModel.PRRR, constants, options, axisMask, min, max, encoders,
                new[] { 800.0, 720.0, 720.0, 720.0, 200.0, 1000.0 },
                new[] { 3000.0, 2880.0, 2880.0, 2880.0, 1000.0, 4000.0 },
                new[] { 1000.0, 720.0 }, new[] { 4000.0, 2880.0 }, 300.0);
        }

        private static int Option(RobotDescriptor descriptor, int shift, int mask)
        {
            return (descriptor.OptionFlags >> shift) & mask;
        }

        #endregion

        #region Kinematics

        public override GplTransform ForwardKinematics(RobotDescriptor robotDescriptor, GplTransform baseTransform, GplTransform toolTransform, double[] jointValues)
        {
            return baseTransform * Flange(robotDescriptor, jointValues) * toolTransform;
        }

        /// <summary>Frames of the base, the column top, the elbow and the flange.</summary>
        public override void CalculateJointPositions(RobotDescriptor robotDescriptor, double[] jointValues, out GplTransform[] jointLocations)
        {
            double[] k = robotDescriptor.KinematicConstants;
            GplTransform column = new GplTransform(0, 0, k[KinematicConstantIndex.Y0C] + jointValues[JointZ]);
            GplTransform shoulder = column * GplTransform.RZ(jointValues[JointShoulder]);
            GplTransform elbow = shoulder * new GplTransform(k[KinematicConstantIndex.Y1C], 0, 0) * GplTransform.RZ(jointValues[JointElbow]);
            GplTransform wrist = elbow * new GplTransform(k[KinematicConstantIndex.Y2C], 0, 0) * GplTransform.RZ(jointValues[JointWrist]);
            jointLocations = new[] { new GplTransform(), column, shoulder, elbow, wrist };
        }

        /// <summary>Right (lefty arm folded to the left) when the elbow, wrapped to ±180, is positive.</summary>
        public override int GetConfiguration(RobotDescriptor robotDescriptor, GplTransform toolTransform, double[] jointValues)
        {
            return Mod180(jointValues[JointElbow]) >= 0.0 ? JointConfiguration.Right : JointConfiguration.Left;
        }

        /// <summary>
        /// Solves the column from the height, shoulder and elbow from the planar distance (law of
        /// cosines, elbow sign from the configuration) and the wrist from the heading. Each angle
        /// takes the turn nearest its value in <paramref name="Angles"/> that fits its limits.
        /// </summary>
        public override int InverseKinematics(RobotDescriptor robotDescriptor, GplTransform baseTransform, GplTransform toolTransform,
            GplTransform transformation, SolutionMode solutionMode, int configuration, double[] cartesianSetPoints, ref double[] Angles)
        {
            int limits = 0;
            int result = ErrorDefines.None;
            double[] k = robotDescriptor.KinematicConstants;
            double a1 = k[KinematicConstantIndex.Y1C];
            double a2 = k[KinematicConstantIndex.Y2C];
            bool onPath = (solutionMode & (SolutionMode.OnPath | SolutionMode.PlanCarteisan)) != 0;

            GplTransform flange = -baseTransform * transformation * -toolTransform;
            double heading = (solutionMode & SolutionMode.CartesianSetPoints) != 0 ? cartesianSetPoints[CSP_ROT1] : Heading(flange);

            Angles[JointZ] = CheckJtLimSimple(robotDescriptor, JointZ, flange.Z - k[KinematicConstantIndex.Y0C], ref limits);

            double r2 = flange.X * flange.X + flange.Y * flange.Y;
            double cosElbow = (r2 - a1 * a1 - a2 * a2) / (2.0 * a1 * a2);
            if (Math.Abs(cosElbow) > 1.0 || r2 < TXYS_MIN)
                return cosElbow > 0.0 ? ErrorDefines.errRobKinGHSingularity : ErrorDefines.errRobKinGHSingularity2;

            double elbow = Math.Acos(cosElbow) * TODEG;
            if (onPath && (elbow < ElbowSingularAngle || elbow > 180.0 - ElbowSingularAngle))
                result = ErrorDefines.errRobKinGHSingularity;
            if ((configuration & JointConfiguration.Right) == 0)
                elbow = -elbow;

            double e = elbow * TORAD;
            double shoulder = (Math.Atan2(flange.Y, flange.X) - Math.Atan2(a2 * Math.Sin(e), a1 + a2 * Math.Cos(e))) * TODEG;

            Angles[JointShoulder] = Limit(robotDescriptor, JointShoulder, Angles[JointShoulder], shoulder, solutionMode, ref limits);
            Angles[JointElbow] = Limit(robotDescriptor, JointElbow, Angles[JointElbow], elbow, solutionMode, ref limits);
            Angles[JointWrist] = Limit(robotDescriptor, JointWrist, Angles[JointWrist], heading - Angles[JointShoulder] - Angles[JointElbow], solutionMode, ref limits);

            if (result == ErrorDefines.None && limits != 0)
                result = ErrorDefines.errRobKinGHSJointLimits;
            return result;
        }

        public override GplVector GetKinematicCartesianOffset(RobotDescriptor robotDescriptor)
        {
            return new GplVector(0.0, 0.0, robotDescriptor.KinematicConstants[KinematicConstantIndex.Y0C]);
        }

        /// <summary>A fitted head points the tool down below the flange; without a head the tool is the flange.</summary>
        public override GplTransform GetDefaultTool(RobotDescriptor robotDescriptor)
        {
            return Option(robotDescriptor, HeadShift, 7) == 0 ? GplTransform.Identity : new GplTransform(0.0, 0.0, -60.0, 0.0, 0.0, 0.0);
        }

        public override GplJointPosition GetDefaultPosition(RobotDescriptor robotDescriptor)
        {
            GplJointPosition position = base.GetDefaultPosition(robotDescriptor);
            position[JointShoulder] = 0.0;
            position[JointElbow] = 90.0;
            position[JointWrist] = -90.0;
            return position;
        }

        public override int[] GetValidCartesianConfigurations(RobotDescriptor robotDescriptor)
        {
            return new[] { JointConfiguration.Right, JointConfiguration.Left };
        }

        /// <summary>The rail is the last axis when one is fitted; 0 when none is.</summary>
        public override int GetRailAxis(RobotDescriptor robotDescriptor)
        {
            return Option(robotDescriptor, RailShift, 3) == 0 ? 0 : robotDescriptor.JointCount - 1;
        }

        #endregion

        #region Private Methods

        private static GplTransform Flange(RobotDescriptor robotDescriptor, double[] jointValues)
        {
            double[] k = robotDescriptor.KinematicConstants;
            double shoulder = jointValues[JointShoulder] * TORAD;
            double reach = (jointValues[JointShoulder] + jointValues[JointElbow]) * TORAD;
            double x = k[KinematicConstantIndex.Y1C] * Math.Cos(shoulder) + k[KinematicConstantIndex.Y2C] * Math.Cos(reach);
            double y = k[KinematicConstantIndex.Y1C] * Math.Sin(shoulder) + k[KinematicConstantIndex.Y2C] * Math.Sin(reach);
            double z = k[KinematicConstantIndex.Y0C] + jointValues[JointZ];
            double heading = jointValues[JointShoulder] + jointValues[JointElbow] + jointValues[JointWrist];
            return new GplTransform(x, y, z) * GplTransform.RZ(heading);
        }

        /// <summary>The direction (degrees) the transform's X axis points in the base X-Y plane.</summary>
        internal static double Heading(GplTransform transform)
        {
            GplTransform xAxis = transform * new GplTransform(1.0, 0.0, 0.0);
            return Math.Atan2(xAxis.Y - transform.Y, xAxis.X - transform.X) * TODEG;
        }

        private double Limit(RobotDescriptor robotDescriptor, int index, double previous, double angle, SolutionMode solutionMode, ref int limits)
        {
            return (solutionMode & SolutionMode.OnPath) != 0
                ? CheckJtLimOnPath(robotDescriptor, index, previous, angle, ref limits)
                : CheckJtLim360(robotDescriptor, index, previous, angle, ref limits);
        }

        #endregion
    }
}

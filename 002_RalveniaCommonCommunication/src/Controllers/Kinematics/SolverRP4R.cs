using System;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Controllers.Kinematics
{
    /// <summary>
    /// Solver for the C8: shoulder (joint 0), column height (joint 1, mm), elbow (joint 2) and a
    /// three-axis wrist turning about Z, then Y, then Z again (joints 3 to 5). The wrist centre
    /// is the end of the outer link, Y0C + joint 1 above the base.
    /// </summary>
    public class SolverRP4R : SolverBase
    {
        private const int JointShoulder = 0, JointZ = 1, JointElbow = 2, JointWrist1 = 3, JointWrist2 = 4, JointWrist3 = 5;

        /// <summary>Wrist pitch (degrees) closer to zero than this leaves the first and last wrist axes aligned.</summary>
        private const double WristSingularAngle = 0.01;

        #region Descriptors

        public static RobotDescriptor CreateC8RobotDescriptor(CSeriesZColumnLength columnLength)
        {
            // Only Y0C, Y1C and Y2C are set; the other constants stay 0.
            var constants = new double[16];
            constants[KinematicConstantIndex.Y0C] = 0.0;
            constants[KinematicConstantIndex.Y1C] = 400.0;
            constants[KinematicConstantIndex.Y2C] = 350.0;

            var min = new double[16];
            var max = new double[16];
            min[JointShoulder] = -160.0; max[JointShoulder] = 160.0;
            // The column travel grows 350 mm per length step: a length value of 1 gives 0 to 750
            // mm.
            min[JointZ] = 0.0; max[JointZ] = 400.0 + 350.0 * (int)columnLength;
            min[JointElbow] = -150.0; max[JointElbow] = 150.0;
            min[JointWrist1] = -360.0; max[JointWrist1] = 360.0;
            min[JointWrist2] = -120.0; max[JointWrist2] = 120.0;
            min[JointWrist3] = -360.0; max[JointWrist3] = 360.0;

            var encoders = new EncoderType[16];
            // Only the first six encoders are set; the remaining entries keep the enum's default
            // value.
            for (int i = 0; i < 6; i++)
                encoders[i] = EncoderType.BiSS_C_NBitEncoder;

            // The column length is passed as the option flags, and 0x3F sets axis bits 0 to 5 for
            // six axes. Each acceleration is four times its speed.
            return new RobotDescriptor(1, "Robot 1", RobotModel.SollaRaDirectDrive, SolverPRRR.C3Bit, KinematicModel.RP4R, constants,
                (int)columnLength, 0x3F, min, max, encoders,
                new[] { 300.0, 800.0, 300.0, 400.0, 400.0, 400.0 },
                new[] { 1200.0, 3200.0, 1200.0, 1600.0, 1600.0, 1600.0 },
                new[] { 1500.0, 720.0 }, new[] { 6000.0, 2880.0 }, 300.0);
        }

        public static void GetC8DescriptorDetails(RobotDescriptor descriptor, out CSeriesZColumnLength columnLength)
        {
            // Only the low two bits hold the length, so the length values written by
            // CreateC8RobotDescriptor must be 0 to 3.
            columnLength = (CSeriesZColumnLength)(descriptor.OptionFlags & 3);
        }

        #endregion

        #region Kinematics

        public override GplTransform ForwardKinematics(RobotDescriptor robotDescriptor, GplTransform baseTransform, GplTransform toolTransform, double[] jointValues)
        {
            // IK undoes this same order: base, then flange, then tool.
            return baseTransform * Flange(robotDescriptor, jointValues) * toolTransform;
        }

        /// <summary>Frames of the base, the shoulder, the column top, the elbow and the wrist.</summary>
        public override void CalculateJointPositions(RobotDescriptor robotDescriptor, double[] jointValues, out GplTransform[] jointLocations)
        {
            double[] k = robotDescriptor.KinematicConstants;
            GplTransform shoulder = GplTransform.RZ(jointValues[JointShoulder]);
            GplTransform column = shoulder * new GplTransform(0, 0, k[KinematicConstantIndex.Y0C] + jointValues[JointZ]);
            GplTransform elbow = column * new GplTransform(k[KinematicConstantIndex.Y1C], 0, 0) * GplTransform.RZ(jointValues[JointElbow]);
            GplTransform wrist = elbow * new GplTransform(k[KinematicConstantIndex.Y2C], 0, 0) * Wrist(jointValues);
            jointLocations = new[] { new GplTransform(), shoulder, column, elbow, wrist };
        }

        public override int GetConfiguration(RobotDescriptor robotDescriptor, GplTransform toolTransform, double[] jointValues)
        {
            // An elbow of exactly 0 (mod 180) counts as Right.
            return Mod180(jointValues[JointElbow]) >= 0.0 ? JointConfiguration.Right : JointConfiguration.Left;
        }

        /// <summary>
        /// Solves shoulder, column and elbow for the wrist centre as the planar arm does, then the
        /// wrist angles from the orientation left after the arm's turn about Z. With the wrist
        /// pitch at zero the first wrist axis keeps its value and the last takes the rest.
        /// </summary>
        public override int InverseKinematics(RobotDescriptor robotDescriptor, GplTransform baseTransform, GplTransform toolTransform,
            GplTransform transformation, SolutionMode solutionMode, int configuration, double[] cartesianSetPoints, ref double[] Angles)
        {
            int limits = 0;
            int result = ErrorDefines.None;
            double[] k = robotDescriptor.KinematicConstants;
            double a1 = k[KinematicConstantIndex.Y1C];
            double a2 = k[KinematicConstantIndex.Y2C];

            // This strips the base and tool from the target, mirroring ForwardKinematics.
            GplTransform flange = -baseTransform * transformation * -toolTransform;
            // The column only follows height, so it is solved before the planar arm. It is already
            // written to Angles when the reach check below returns an error.
            Angles[JointZ] = CheckJtLimSimple(robotDescriptor, JointZ, flange.Z - k[KinematicConstantIndex.Y0C], ref limits);

            double r2 = flange.X * flange.X + flange.Y * flange.Y;
            // This is the law of cosines. At full reach, r² = 750² = 562500, and (562500 − 160000
            // − 122500) / 280000 = 1, so the elbow is 0.
            double cosElbow = (r2 - a1 * a1 - a2 * a2) / (2.0 * a1 * a2);
            // A cosine above 1 means the point is beyond reach; below −1 means it is inside the
            // inner radius. Each gives its own error code.
            if (Math.Abs(cosElbow) > 1.0 || r2 < TXYS_MIN)
                return cosElbow > 0.0 ? ErrorDefines.errRobKinGHSingularity : ErrorDefines.errRobKinGHSingularity2;

            double elbow = Math.Acos(cosElbow) * TODEG;
            // This matches GetConfiguration: Right gives a non-negative elbow.
            if ((configuration & JointConfiguration.Right) == 0)
                elbow = -elbow;
            double e = elbow * TORAD;
            // The shoulder is the target's heading minus the angle the elbow adds at the wrist
            // centre.
            double shoulder = (Math.Atan2(flange.Y, flange.X) - Math.Atan2(a2 * Math.Sin(e), a1 + a2 * Math.Cos(e))) * TODEG;
            Angles[JointShoulder] = CheckJtLim360(robotDescriptor, JointShoulder, Angles[JointShoulder], shoulder, ref limits);
            Angles[JointElbow] = CheckJtLim360(robotDescriptor, JointElbow, Angles[JointElbow], elbow, ref limits);

            // Orientation left for the wrist, without position.
            GplTransform wrist = GplTransform.RZ(-(Angles[JointShoulder] + Angles[JointElbow])) * new GplTransform(0, 0, 0, flange.Yaw, flange.Pitch, flange.Roll);
            GplTransform zAxis = wrist * new GplTransform(0, 0, 1);
            // The pitch comes from atan2 of a non-negative value, so it lies between 0 and 180.
            // Wrist 2 is never given a negative angle here.
            double pitch = Math.Atan2(Math.Sqrt(zAxis.X * zAxis.X + zAxis.Y * zAxis.Y), zAxis.Z) * TODEG;
            // Near zero pitch the first wrist axis keeps its incoming value from Angles.
            double first = pitch < WristSingularAngle ? Angles[JointWrist1] : Math.Atan2(zAxis.Y, zAxis.X) * TODEG;
            // After the first Z turn and the pitch are undone, only a Z turn remains, and its
            // heading is the last axis.
            double last = SolverPRRR.Heading(GplTransform.RY(-pitch) * GplTransform.RZ(-first) * wrist);

            Angles[JointWrist1] = CheckJtLim360(robotDescriptor, JointWrist1, Angles[JointWrist1], first, ref limits);
            Angles[JointWrist2] = CheckJtLimSimple(robotDescriptor, JointWrist2, pitch, ref limits);
            Angles[JointWrist3] = CheckJtLim360(robotDescriptor, JointWrist3, Angles[JointWrist3], last, ref limits);

            // The limit error is reported only after every joint has been checked and written.
            if (limits != 0)
                result = ErrorDefines.errRobKinGHSJointLimits;
            return result;
        }

        public override GplVector GetKinematicCartesianOffset(RobotDescriptor robotDescriptor)
        {
            return new GplVector(0.0, 0.0, robotDescriptor.KinematicConstants[KinematicConstantIndex.Y0C]);
        }

        public override GplTransform GetDefaultTool(RobotDescriptor robotDescriptor)
        {
            return GplTransform.Identity;
        }

        public override GplJointPosition GetDefaultPosition(RobotDescriptor robotDescriptor)
        {
            // The column joint keeps the base default. Only the rotary joints are set.
            GplJointPosition position = base.GetDefaultPosition(robotDescriptor);
            position[JointShoulder] = 0.0;
            position[JointElbow] = 90.0;
            position[JointWrist1] = 0.0;
            position[JointWrist2] = 90.0;
            position[JointWrist3] = 0.0;
            return position;
        }

        public override int[] GetValidCartesianConfigurations(RobotDescriptor robotDescriptor)
        {
            return new[] { JointConfiguration.Right, JointConfiguration.Left };
        }

        #endregion

        private static GplTransform Flange(RobotDescriptor robotDescriptor, double[] jointValues)
        {
            double[] k = robotDescriptor.KinematicConstants;
            double shoulder = jointValues[JointShoulder] * TORAD;
            double reach = (jointValues[JointShoulder] + jointValues[JointElbow]) * TORAD;
            double x = k[KinematicConstantIndex.Y1C] * Math.Cos(shoulder) + k[KinematicConstantIndex.Y2C] * Math.Cos(reach);
            double y = k[KinematicConstantIndex.Y1C] * Math.Sin(shoulder) + k[KinematicConstantIndex.Y2C] * Math.Sin(reach);
            double z = k[KinematicConstantIndex.Y0C] + jointValues[JointZ];
            return new GplTransform(x, y, z) * GplTransform.RZ(jointValues[JointShoulder] + jointValues[JointElbow]) * Wrist(jointValues);
        }

        private static GplTransform Wrist(double[] jointValues)
        {
            return GplTransform.RZ(jointValues[JointWrist1]) * GplTransform.RY(jointValues[JointWrist2]) * GplTransform.RZ(jointValues[JointWrist3]);
        }
    }
}

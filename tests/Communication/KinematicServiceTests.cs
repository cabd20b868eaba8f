using System.Linq;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Core.Util;
using Xunit;

namespace Ralvenia.Tests.Communication
{
    /// <summary>
    /// The kinematic service App.xaml.cs registers, on the default robot of the descriptor
    /// contexts (a standard PF400 with a gripper).
    /// </summary>
    public class KinematicServiceTests
    {
        private readonly KinematicService service = new KinematicService();
        private readonly RobotDescriptor pf400 = SolverPRRR.CreatePF400RobotDescriptor(
            PF400ZColumnLength.Short, PF400Size.Standard, PF400TransverseLength.None, PF400TransverseMount.Standard, PF400Head.SingleHead23N);

        [Fact]
        public void JointPositionGoesToCartesianAndBack()
        {
            // These joints are also taught in the pallet test, with the same last two values.
            double[] joints = { 300.0, 20.0, 70.0, -30.0, 100.0 };
            GplTransform tool = this.service.GetDefaultTool(this.pf400);

            GplTransform cartesian = this.service.ForwardKinematics(this.pf400, new GplTransform(), tool, joints);
            // The seed differs from the input, so a match cannot come from the array being left as
            // it was.
            double[] solved = { 0.0, 0.0, 90.0, 0.0, 100.0 };
            // The configuration is read from the input joints and passed in, so the inverse picks
            // the same arm solution.
            int configuration = this.service.GetConfiguration(this.pf400, tool, joints);
            int status = this.service.InverseKinematics(this.pf400, new GplTransform(), tool, cartesian, configuration, ref solved);

            Assert.Equal(KinematicErrors.NoError, status);
            Assert.Equal(JointConfiguration.Right, configuration);
            for (int i = 0; i < joints.Length; i++)
                Assert.Equal(joints[i], solved[i], 6);
            // 0 means no joint's bit is set in the out-of-range mask.
            Assert.Equal(0, this.service.InRange(this.pf400, solved));
        }

        [Fact]
        public void OtherArmConfigurationReachesTheSamePoint()
        {
            double[] joints = { 250.0, 10.0, 60.0, 15.0, 100.0 };
            // An identity tool here, unlike the default tool above.
            GplTransform target = this.service.ForwardKinematics(this.pf400, new GplTransform(), new GplTransform(), joints);
            // ToArray copies, so joints keeps the input values while left is overwritten.
            double[] left = joints.ToArray();

            int status = this.service.InverseKinematics(this.pf400, new GplTransform(), new GplTransform(), target, JointConfiguration.Left, ref left);
            GplTransform reached = this.service.ForwardKinematics(this.pf400, new GplTransform(), new GplTransform(), left);

            Assert.Equal(KinematicErrors.NoError, status);
            Assert.Equal(JointConfiguration.Left, this.service.GetConfiguration(this.pf400, new GplTransform(), left));
            // The joints of the other configuration differ, but forward kinematics must give back
            // the same transform.
            Assert.True(GplTransform.IsEqual(target, reached));
        }

        [Fact]
        public void UnreachablePointAndJointsOutsideLimitsAreReported()
        {
            double[] angles = new double[5];
            // The target is out of reach; failures are negative, below NoError.
            int status = this.service.InverseKinematics(this.pf400, new GplTransform(), new GplTransform(), new GplTransform(1000.0, 0.0, 100.0), JointConfiguration.Right, ref angles);

            Assert.True(status < KinematicErrors.NoError);
            // The mask ORs one bit per joint outside its limits; exactly JT1 and JT3 must be set
            // for these values.
            Assert.Equal(SolverBase.JT1MSK | SolverBase.JT3MSK, this.service.InRange(this.pf400, new[] { -5.0, 0.0, 5.0, 0.0, 100.0 }));
            Assert.True(this.service.IsSupported(this.pf400));
        }

        /// <summary>The stereo calibration defaults tell the standard sizes apart by the size read back.</summary>
        [Fact]
        public void DescriptorKeepsSizeAndRailOptions()
        {
            RobotDescriptor descriptor = SolverPRRR.CreatePF400RobotDescriptor(
                PF400ZColumnLength.Tall, PF400Size.Standard1266, PF400TransverseLength.TwoMeter, PF400TransverseMount.Rotated, PF400Head.SingleHead23N);

            // All five options are recovered from the descriptor alone.
            SolverPRRR.GetPF400DescriptorDetails(descriptor, out var column, out var size, out var rail, out var mount, out var head);

            Assert.Equal((PF400ZColumnLength.Tall, PF400Size.Standard1266, PF400TransverseLength.TwoMeter, PF400TransverseMount.Rotated, PF400Head.SingleHead23N),
                (column, size, rail, mount, head));
        }

        /// <summary>Without a head axis the rail of a C5 is joint 4, and its range gives the length read back.</summary>
        [Fact]
        public void C5RailWithoutHeadAxisKeepsItsLength()
        {
            RobotDescriptor descriptor = SolverRPRR.CreateC5RobotDescriptor(
                C5ZColumnLength.Medium, C5TransverseLength.TwoMeter, C5TransverseMount.Standard, C5Head.Generic);

            SolverRPRR.GetC5DescriptorDetails(descriptor, out var column, out var rail, out var mount, out var head);

            Assert.Equal((C5ZColumnLength.Medium, C5TransverseLength.TwoMeter, C5TransverseMount.Standard, C5Head.Generic), (column, rail, mount, head));
            // Index 4 is the rail joint here, and its soft maximum is what the rail length is read
            // back from.
            Assert.Equal(1000.0, descriptor.JointSoftMaximumLimits[4]);
        }
    }
}

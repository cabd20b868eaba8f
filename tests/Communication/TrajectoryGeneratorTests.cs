using System.Linq;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Controllers.Trajectory;
using Ralvenia.Common.Core.Util;
using Xunit;

namespace Ralvenia.Tests.Communication
{
    /// <summary>The trajectory generator as App.xaml.cs builds it, over the kinematic service.</summary>
    public class TrajectoryGeneratorTests
    {
        private readonly KinematicService kinematics = new KinematicService();
        private readonly RobotDescriptor pf400 = SolverPRRR.CreatePF400RobotDescriptor(
            PF400ZColumnLength.Short, PF400Size.Standard, PF400TransverseLength.None, PF400TransverseMount.Standard, PF400Head.SingleHead23N);

        [Fact]
        public void PathRunsFromFirstToSecondLocation()
        {
            var start = new GplJointPosition(300.0, 0.0, 90.0, 0.0, 100.0);
            var end = new GplJointPosition(200.0, 30.0, 60.0, 45.0, 100.0);
            // The start position is passed both as the robot's current position and as the first
            // location, so the plan has no lead-in move.
            var parameters = new TrajectoryParameters(this.pf400, start, new TrajectoryLocation(start), new TrajectoryLocation(end));

            TrajectoryPlan plan = new TrajectoryGenerator(this.kinematics).Generate(parameters);

            Assert.True(plan.IsValid);
            // More than two points means the path is sampled between its ends rather than given
            // only as the two endpoints.
            Assert.True(plan.TrajectoryPoints.Count > 2);
            double[] first = plan.TrajectoryPoints.First().JointPosition.ToArray();
            double[] last = plan.TrajectoryPoints.Last().JointPosition.ToArray();
            // The fifth value is 100.0 at both ends, so only the first four joints are compared.
            for (int i = 0; i < 4; i++)
            {
                // A precision of 3 rounds both sides to three decimal places, so each end of the
                // plan must land within about 0.0005 of its location.
                Assert.Equal(start[i], first[i], 3);
                Assert.Equal(end[i], last[i], 3);
            }
        }

        /// <summary>A move too short for either ramp to finish, with a longer decel ramp than accel ramp.</summary>
        [Fact]
        public void ShortMoveWithUnequalRampsReachesItsEnd()
        {
            var start = new GplJointPosition(300.0, 0.0, 90.0, 0.0, 100.0);
            // The move is 0.01 on the first joint only.
            var end = new GplJointPosition(300.01, 0.0, 90.0, 0.0, 100.0);
            var parameters = new TrajectoryParameters(this.pf400, start, new TrajectoryLocation(start), new TrajectoryLocation(end));
            // An accel ramp of 0.02 and a decel ramp of 0.1 differ fivefold, and neither can
            // finish within the move.
            parameters.Profile.AccelRamp = 0.02f;
            parameters.Profile.DecelRamp = 0.1f;

            TrajectoryPlan plan = new TrajectoryGenerator(this.kinematics).Generate(parameters);

            Assert.True(plan.IsValid);
            Assert.NotEmpty(plan.TrajectoryPoints);
            // Only the first joint moves, so only its end value is checked.
            Assert.Equal(end[0], plan.TrajectoryPoints.Last().JointPosition[0], 3);
        }

        [Fact]
        public void LocationOutsideTheLimitsGivesNoPlan()
        {
            var start = new GplJointPosition(300.0, 0.0, 90.0, 0.0, 100.0);
            // Only the third joint changes, from 90.0 to 5.0, and this test expects 5.0 to fall
            // outside the PF400 descriptor's limits.
            var outside = new GplJointPosition(300.0, 0.0, 5.0, 0.0, 100.0);
            var parameters = new TrajectoryParameters(this.pf400, start, new TrajectoryLocation(start), new TrajectoryLocation(outside));

            TrajectoryPlan plan = new TrajectoryGenerator(this.kinematics).Generate(parameters);

            Assert.False(plan.IsValid);
        }
    }
}

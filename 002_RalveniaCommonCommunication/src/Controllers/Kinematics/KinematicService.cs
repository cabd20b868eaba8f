namespace Ralvenia.Common.Communication.Controllers.Kinematics
{
    using System.Collections.Generic;
    using System.Linq;

    using Ralvenia.Common.Core.Util;

    /// <summary>
    /// Class to provide Kinematic information for a robot
    /// </summary>
    public class KinematicService : IKinematicService
    {
        /// <summary>
        /// The collection of kinematic solvers indexed by model
        /// </summary>
        private Dictionary<KinematicModel, SolverBase> solvers;

        /// <summary>
        /// Initializes a new instance of the <see cref="KinematicService"/> class
        /// </summary>
        public KinematicService()
        {
            // Only these three kinematic models are served; every dispatch below uses First, which
            // throws InvalidOperationException for any other model, so callers should check
            // IsSupported first.
            this.solvers = new()
            {
                { KinematicModel.PRRR, new SolverPRRR() },
                { KinematicModel.RPRR, new SolverRPRR() },
                { KinematicModel.RP4R, new SolverRP4R() }
            };
        }
        
        /// <summary>
        /// Checks if the given descriptor is supported
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor</param>
        /// <returns><see langword="true"/> if the given robot descriptor is supported, <see langword="false"/> otherwise</returns>
        public bool IsSupported(RobotDescriptor robotDescriptor) => solvers.Any(s => s.Key == robotDescriptor.KinematicModel);

        /// <summary>
        /// Calculate the cartesian position for a given configuration
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor</param>
        /// <param name="baseTransform">The base transfrom</param>
        /// <param name="toolTransform">The tool transform</param>
        /// <param name="jointValues">The joint values</param>
        /// <returns>A <see cref="GplTransform"/> to represent the location in cartesian space</returns>
        public GplTransform ForwardKinematics(RobotDescriptor robotDescriptor, GplTransform baseTransform, GplTransform toolTransform, double[] jointValues)
        {
            // Dispatch picks the solver by the descriptor's kinematic model on every call; the
            // dictionary is searched item by item rather than looked up by key.
            return solvers.First(s => s.Key == robotDescriptor.KinematicModel).Value.ForwardKinematics(robotDescriptor, baseTransform, toolTransform, jointValues);
        }

        /// <summary>
        /// Calculate the current configuration
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor</param>
        /// <param name="toolTransform">The tool transform</param>
        /// <param name="jointValues">The joint values</param>
        /// <returns>The current configuration</returns>
        public int GetConfiguration(RobotDescriptor robotDescriptor, GplTransform toolTransform, double[] jointValues)
        {
            return solvers.First(s => s.Key == robotDescriptor.KinematicModel).Value.GetConfiguration(robotDescriptor, toolTransform, jointValues);
        }

        /// <summary>
        /// Calculate the joint positions for a given set of joint values
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor</param>
        /// <param name="jointValues">The joint values</param>
        /// <param name="jointLocations">The calculated transforms</param>
        public void CalculateJointPositions(RobotDescriptor robotDescriptor, double[] jointValues, out GplTransform[] jointLocations)
        {
            solvers.First(s => s.Key == robotDescriptor.KinematicModel).Value.CalculateJointPositions(robotDescriptor, jointValues, out jointLocations);
        }

        /// <summary>
        /// Calculate the safe joint values for the inverse kinematics of the given robot
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor</param>
        /// <param name="baseTransform">The base transform</param>
        /// <param name="toolTransform">The tool transform</param>
        /// <param name="transformation">The target location</param>
        /// <param name="solutionMode">The solution mode</param>
        /// <param name="configuration">The configuration</param>
        /// <param name="cartesianSetPoints">The cartesian set points for the plan</param>
        /// <param name="Angles">The calculated joint values</param>
        /// <returns>An integer representing the status of the calculation</returns>
        public int InverseKinematics(RobotDescriptor robotDescriptor, GplTransform baseTransform, GplTransform toolTransform, GplTransform transformation, SolutionMode solutionMode, int configuration, double[] cartesianSetPoints, ref double[] Angles)
        {
            return solvers.First(s => s.Key == robotDescriptor.KinematicModel).Value.InverseKinematics(robotDescriptor, baseTransform, toolTransform, transformation, solutionMode, configuration, cartesianSetPoints, ref Angles);
        }

        /// <summary>
        /// Calculate the safe joint values for the inverse kinematics of the given robot
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor</param>
        /// <param name="baseTransform">The base transform</param>
        /// <param name="toolTransform">The tool transform</param>
        /// <param name="transformation">The target location</param>
        /// <param name="solutionMode">The solution mode</param>
        /// <param name="configuration">The configuration</param>
        /// <param name="Angles">The calculated joint values</param>
        /// <returns>An integer representing the status of the calculation</returns>
        public int InverseKinematics(RobotDescriptor robotDescriptor, GplTransform baseTransform, GplTransform toolTransform, GplTransform transformation, SolutionMode solutionMode, int configuration, ref double[] Angles)
        {
            // This overload gives the solver a fresh 10-slot set point array, so any set points
            // the solver writes are discarded.
            var cartesianSetPoints = new double[10];
            return this.InverseKinematics(robotDescriptor, baseTransform, toolTransform, transformation, solutionMode, configuration, cartesianSetPoints, ref Angles);
        }

        /// <summary>
        /// Calculate the safe joint values for the inverse kinematics of the given robot
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor</param>
        /// <param name="baseTransform">The base transform</param>
        /// <param name="toolTransform">The tool transform</param>
        /// <param name="transformation">The target location</param>
        /// <param name="configuration">The configuration</param>
        /// <param name="Angles">The calculated joint values</param>
        /// <returns>An integer representing the status of the calculation</returns>
        public int InverseKinematics(RobotDescriptor robotDescriptor, GplTransform baseTransform, GplTransform toolTransform, GplTransform transformation, int configuration, ref double[] Angles)
        {
            // With no solution mode given, SolutionMode.None is passed.
            return this.InverseKinematics(robotDescriptor, baseTransform, toolTransform, transformation, SolutionMode.None, configuration, ref Angles);
        }

        /// <summary>
        /// Calculate the offset along the kinematic
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor</param>
        /// <returns>A <see cref="GplVector"/> representing the offset</returns>
        public GplVector GetKinematicCartesianOffset(RobotDescriptor robotDescriptor)
        {
            return solvers.First(s => s.Key == robotDescriptor.KinematicModel).Value.GetKinematicCartesianOffset(robotDescriptor);
        }

        /// <summary>
        /// Calculate the offset from the mounting point
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor</param>
        /// <returns>A <see cref="GplVector"/> representing the offset</returns>
        public GplVector GetMountingOffset(RobotDescriptor robotDescriptor)
        {
            return solvers.First(s => s.Key == robotDescriptor.KinematicModel).Value.GetMountingOffset(robotDescriptor);
        }

        /// <summary>
        /// Remove the kinematic offset from the given location
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor</param>
        /// <param name="gplTransform">The location to remove the offset from</param>
        /// <returns>A <see cref="GplTransform"/> representing the new position</returns>
        public GplTransform RemoveKinematicCartesianOffset(RobotDescriptor robotDescriptor, GplTransform gplTransform)
        {
            // Only X, Y and Z (the first three values) are shifted; the orientation values are
            // copied unchanged.
            var offset = this.GetKinematicCartesianOffset(robotDescriptor);
            double[] pointData = gplTransform.ToArray();
            pointData[0] -= offset.X;
            pointData[1] -= offset.Y;
            pointData[2] -= offset.Z;
            return new GplTransform(pointData);
        }

        /// <summary>
        /// Add the kinematic offset for the given location
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor</param>
        /// <param name="gplTransform">The location to add the offset too</param>
        /// <returns>A <see cref="GplTransform"/> representing the new position</returns>
        public GplTransform AddKinematicCartesianOffset(RobotDescriptor robotDescriptor, GplTransform gplTransform)
        {
            // This is the inverse of RemoveKinematicCartesianOffset: only the first three values
            // change, so applying both returns the original position.
            var offset = this.GetKinematicCartesianOffset(robotDescriptor);
            double[] pointData = gplTransform.ToArray();
            pointData[0] += offset.X;
            pointData[1] += offset.Y;
            pointData[2] += offset.Z;
            return new GplTransform(pointData);
        }

        /// <summary>
        /// Gets the default position for the given robot
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor</param>
        /// <returns>A <see cref="GplJointPosition"/> representing the position</returns>
        public GplJointPosition GetDefaultPosition(RobotDescriptor robotDescriptor)
        {
            return solvers.First(s => s.Key == robotDescriptor.KinematicModel).Value.GetDefaultPosition(robotDescriptor);
        }

        /// <summary>
        /// Gets the default tool transform for the given robot
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor</param>
        /// <returns>A <see cref="GplTransform"/> representing the tool transform</returns>
        public GplTransform GetDefaultTool(RobotDescriptor robotDescriptor)
        {
            return solvers.First(s => s.Key == robotDescriptor.KinematicModel).Value.GetDefaultTool(robotDescriptor);
        }

        /// <summary>
        /// Plans a rotary interpolation
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor</param>
        /// <param name="baseTransform">The base transform</param>
        /// <param name="toolTransform">The tool transform</param>
        /// <param name="trajectoryInformation">The trajectory information</param>
        /// <param name="previousMotionTrajectoryInformation">The previous motion information</param>
        /// <returns>An integer representing the status of the rotary interpolation</returns>
        public int PlanRotaryInterpolation(RobotDescriptor robotDescriptor, GplTransform baseTransform, GplTransform toolTransform, ITrajectoryInformation trajectoryInformation, ITrajectoryInformation previousMotionTrajectoryInformation)
        {
            return solvers.First(s => s.Key == robotDescriptor.KinematicModel).Value.PlanRotaryInterpolation(robotDescriptor, baseTransform, toolTransform, trajectoryInformation, previousMotionTrajectoryInformation);
        }

        /// <summary>
        /// Calculates the rotary interpolation transform
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor</param>
        /// <param name="baseTransform">The base transform</param>
        /// <param name="toolTransform">The tool transform</param>
        /// <param name="cartesianSetPoints">The cartesian setpoints</param>
        /// <param name="trajectoryInformation">The trajectory information</param>
        /// <returns>A <see cref="GplTransform"/> representing the result calculation</returns>
        public virtual GplTransform CalculateRotaryInterpolationTransform(RobotDescriptor robotDescriptor, GplTransform baseTransform, GplTransform toolTransform, double[] cartesianSetPoints, ITrajectoryInformation trajectoryInformation)
        {
            return solvers.First(s => s.Key == robotDescriptor.KinematicModel).Value.CalculateRotaryInterpolationTransform(robotDescriptor, baseTransform, toolTransform, cartesianSetPoints, trajectoryInformation);
        }

        /// <summary>
        /// Figure out the number of cartesian axis' based on kinematic model
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor.</param>
        /// <param name="numberOfCartesianAxes">The number of cartesian axes</param>
        /// <param name="numberOfIndependentCartesianAxes">The number of independent cartesian axes</param>
        /// <param name="numberOfCartesianDegreesOfFreedom">Number of Cartesian degrees of freedom</param>
        public void GetCartesianAxisDetails(RobotDescriptor robotDescriptor, out int numberOfCartesianAxes, out int numberOfIndependentCartesianAxes, out int numberOfCartesianDegreesOfFreedom)
        {
            solvers.First(s => s.Key == robotDescriptor.KinematicModel).Value.GetCartesianAxisDetails(robotDescriptor, out numberOfCartesianAxes, out numberOfIndependentCartesianAxes, out numberOfCartesianDegreesOfFreedom);
        }

        /// <summary>
        /// Gets a bitmask of the axes whose joint values are outside the joint soft limits
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor.</param>
        /// <param name="jointValues">The joint values.</param>
        /// <returns>An integer with a bit set for each axis that is out of range; 0 if all values are within the soft limits.</returns>
        public int InRange(RobotDescriptor robotDescriptor, double[] jointValues)
        {
            // Bit n of the result marks joint n; a joint outside its limits on joints 0 and 2
            // gives 1 + 4 = 5.
            int outOfRangeMask = 0;
            int jointIndex = 0;
            int jointBit = 1;
            // The loop runs over every joint value given, but joints whose bit is missing from the
            // axis mask are never flagged.
            while (jointIndex < jointValues.Length)
            {
                if ((robotDescriptor.AxisMask & jointBit) == jointBit)
                {
                    // A joint with no soft-limit entry gets 0 for both limits, so any non-zero
                    // value for it is reported as out of range.
                    double minimumLimit = 0.0;
                    if (jointIndex < robotDescriptor.JointSoftMinimumLimits.Length)
                    {
                        minimumLimit = robotDescriptor.JointSoftMinimumLimits[jointIndex];
                    }

                    double maximumLimit = 0.0;
                    if (jointIndex < robotDescriptor.JointSoftMaximumLimits.Length)
                    {
                        maximumLimit = robotDescriptor.JointSoftMaximumLimits[jointIndex];
                    }

                    if (jointValues[jointIndex] < minimumLimit || jointValues[jointIndex] > maximumLimit)
                    {
                        outOfRangeMask += jointBit;
                    }
                }

                jointIndex++;
                // The bit doubles with each joint, so past 31 joints it overflows and later joints
                // cannot be reported.
                jointBit *= 2;
            }

            return outOfRangeMask;
        }

        /// <summary>
        /// Gets which axis the rail is on for a prisamtic robot
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor</param>
        /// <returns>An integer representing the rail axis based on the robot descriptor</returns>
        public int GetRailAxis(RobotDescriptor robotDescriptor)
        {
            return solvers.First(s => s.Key == robotDescriptor.KinematicModel).Value.GetRailAxis(robotDescriptor);
        }

        /// <summary>
        /// Gets a value indicating if the robot is Gen 5 or Gen 6 rotary robot
        /// </summary>
        /// <param name="robotDescriptor">the robot descriptor</param>
        /// <returns><see langword="true"/> if the robot is a Gen 5 or Gen 6 rotary robot; otherwise, <see langword="false"/></returns>
        public bool IsRotaryGen6(RobotDescriptor robotDescriptor)
        {
            return solvers.First(s => s.Key == robotDescriptor.KinematicModel).Value.IsRotaryGen6(robotDescriptor);
        }

        /// <summary>
        /// Gets the valid cartesian configurations for the current robot
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor</param>
        /// <returns>An array of integers representing the configurations</returns>
        public int[] GetValidCartesianConfigurations(RobotDescriptor robotDescriptor)
        {
            return solvers.First(s => s.Key == robotDescriptor.KinematicModel).Value.GetValidCartesianConfigurations(robotDescriptor);
        }
    }
}

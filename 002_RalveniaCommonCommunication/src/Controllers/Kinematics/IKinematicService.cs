/*
 * Declares a kinematics service in which every member takes a RobotDescriptor as its first
 * parameter. It covers forward and inverse kinematics with base and tool transforms, configuration
 * numbers, Cartesian and mounting offsets, default positions and tools, rotary interpolation
 * planning, range checks and axis details. Rotary interpolation is split between
 * PlanRotaryInterpolation and CalculateRotaryInterpolationTransform, which both take
 * ITrajectoryInformation objects.
 */
using Ralvenia.Common.Communication.Controllers.Trajectory;
using Ralvenia.Common.Core.Util;
using System;

namespace Ralvenia.Common.Communication.Controllers.Kinematics
{
    public interface IKinematicService
    {
        bool IsSupported(RobotDescriptor robotDescriptor);

        /// <summary>
        /// ForwardKinematics takes both base and tool transforms, while GetConfiguration takes only
        /// the tool transform with the same joint values.
        /// </summary>
        GplTransform ForwardKinematics(RobotDescriptor robotDescriptor, GplTransform baseTransform, GplTransform toolTransform, Double[] jointValues);

        Int32 GetConfiguration(RobotDescriptor robotDescriptor, GplTransform toolTransform, Double[] jointValues);

        void CalculateJointPositions(RobotDescriptor robotDescriptor, Double[] jointValues, out GplTransform[] jointLocations);

        /// <summary>
        /// The three overloads return an Int32 and pass the joint solution through ref Angles, so
        /// the array can be both read and replaced; the shorter overloads first drop the set points
        /// and then the solution mode.
        /// </summary>
        Int32 InverseKinematics(RobotDescriptor robotDescriptor, GplTransform baseTransform, GplTransform toolTransform, GplTransform transformation,
            SolutionMode solutionMode, Int32 configuration, Double[] cartesianSetPoints, ref Double[] Angles);

        Int32 InverseKinematics(RobotDescriptor robotDescriptor, GplTransform baseTransform, GplTransform toolTransform, GplTransform transformation,
            SolutionMode solutionMode, Int32 configuration, ref Double[] Angles);

        Int32 InverseKinematics(RobotDescriptor robotDescriptor, GplTransform baseTransform, GplTransform toolTransform, GplTransform transformation,
            Int32 configuration, ref Double[] Angles);

        GplVector GetKinematicCartesianOffset(RobotDescriptor robotDescriptor);

        GplVector GetMountingOffset(RobotDescriptor robotDescriptor);

        GplTransform RemoveKinematicCartesianOffset(RobotDescriptor robotDescriptor, GplTransform gplTransform);

        GplTransform AddKinematicCartesianOffset(RobotDescriptor robotDescriptor, GplTransform gplTransform);

        GplJointPosition GetDefaultPosition(RobotDescriptor robotDescriptor);

        GplTransform GetDefaultTool(RobotDescriptor robotDescriptor);

        /// <summary>
        /// PlanRotaryInterpolation takes trajectory information for both the current and the
        /// previous motion; CalculateRotaryInterpolationTransform takes Cartesian set points with a
        /// single trajectory information.
        /// </summary>
        int PlanRotaryInterpolation(RobotDescriptor robotDescriptor, GplTransform baseTransform, GplTransform toolTransform, ITrajectoryInformation trajectoryInformation, ITrajectoryInformation previousMotionTrajectoryInformation);

        GplTransform CalculateRotaryInterpolationTransform(RobotDescriptor robotDescriptor, GplTransform baseTransform, GplTransform toolTransform, double[] cartesianSetPoints, ITrajectoryInformation trajectoryInformation);

        void GetCartesianAxisDetails(RobotDescriptor robotDescriptor, out int numberOfCartesianAxes, out int numberOfIndependentCartesianAxes, out int numberOfCartesianDegreesOfFreedom);

        int InRange(RobotDescriptor robotDescriptor, double[] jointValues);

        int GetRailAxis(RobotDescriptor robotDescriptor);

        bool IsRotaryGen6(RobotDescriptor robotDescriptor);

        int[] GetValidCartesianConfigurations(RobotDescriptor robotDescriptor);
    }
}

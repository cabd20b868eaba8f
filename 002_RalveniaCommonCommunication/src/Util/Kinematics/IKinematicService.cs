using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Util.Kinematics
{
    /// <summary>
    /// Contract for robot geometry: support check, forward and inverse kinematics, configurations,
    /// per-joint frames, offsets and defaults. Every member takes the robot descriptor, so one
    /// instance can serve several robot models.
    /// </summary>
    public interface IKinematicService
    {
        /// <summary>
        /// Reports whether this service can compute kinematics for the described robot. Check it
        /// before calling the other members for that robot.
        /// </summary>
        bool IsSupported(Controllers.RobotDescriptor robotDescriptor);

        /// <summary>
        ///     Performs a forward kinematics calculation on the given robot
        /// </summary>
        /// <param name="robotDescriptor">The <see cref="Controllers.RobotDescriptor"/> of the robot</param>
        /// <param name="baseTransform">The Base point with respect to the World</param>
        /// <param name="toolTransform">The Tool point for the end effector</param>
        /// <param name="jointValues">The joint angles for the robot</param>
        /// <returns>The processed <see cref="GplTransform"/>.</returns>
        GplTransform ForwardKinematics(Controllers.RobotDescriptor robotDescriptor, GplTransform baseTransform, GplTransform toolTransform, double[] jointValues);

        /// <summary>
        ///     Performs a calculation on the given robot to get its kinematic configuration
        /// </summary>
        /// <param name="robotDescriptor">The <see cref="Controllers.RobotDescriptor"/> of the robot</param>
        /// <param name="toolTransform">The Tool point for the end effector</param>
        /// <param name="jointValues">The joint angles for the robot</param>
        /// <returns>The processed kinematic configuration</returns>
        int GetConfiguration(Controllers.RobotDescriptor robotDescriptor, GplTransform toolTransform, double[] jointValues);

        /// <summary>
        ///     Calculates the joint frames for a robot
        /// </summary>
        /// <param name="robotDescriptor">The <see cref="Controllers.RobotDescriptor"/> of the robot</param>
        /// <param name="jointValues">The array of joint angles between each joint</param>
        /// <param name="jointLocations">The calculated frames at each joint</param>
        void CalculateJointPositions(Controllers.RobotDescriptor robotDescriptor, double[] jointValues, out GplTransform[] jointLocations);

        /// <summary>
        ///     Performs a inverse kinematics calculation on the given robot
        /// </summary>
        /// <param name="robotDescriptor">The <see cref="Controllers.RobotDescriptor"/> of the robot</param>
        /// <param name="baseTransform">The Base point with respect to the World</param>
        /// <param name="toolTransform">The Tool point for the end effector</param>
        /// <param name="transformation">The desired pose of the robot</param>
        /// <param name="configuration">The kinematic configuration for the robot</param>
        /// <param name="Angles">The calculated Joint angles for the desired pose of the robot</param>
        /// <returns>The processed <see cref="int"/></returns>
        int InverseKinematics(Controllers.RobotDescriptor robotDescriptor, GplTransform baseTransform, GplTransform toolTransform, GplTransform transformation, int configuration, ref double[] Angles);

        /// <summary>
        ///     Gets the kinematic offset in the robots native cartesian space, defined by the kinematic parameters
        /// </summary>       
        /// <param name="robotDescriptor">The <see cref="Controllers.RobotDescriptor"/> of the robot</param>
        /// <returns>Kinematic cartesian offset</returns>
        GplVector GetKinematicCartesianOffset(Controllers.RobotDescriptor robotDescriptor);

        /// <summary>
        ///     Gets the controller's kinematic offset off the robot's mounting surface
        /// </summary>
        /// <param name="robotDescriptor">The <see cref="Controllers.RobotDescriptor"/> of the robot</param>
        /// <returns>Mounting offset</returns>
        GplVector GetMountingOffset(Controllers.RobotDescriptor robotDescriptor);

        /// <summary>
        ///     Removes kinematic offset to user cartesian space
        /// </summary>
        /// <param name="robotDescriptor">The <see cref="Controllers.RobotDescriptor"/> of the robot</param>
        /// <param name="gplTransform">The cartesian transform to remove the offset from</param>
        /// <returns>Pose in native cartesian space</returns>
        GplTransform RemoveKinematicCartesianOffset(Controllers.RobotDescriptor robotDescriptor, GplTransform gplTransform);

        /// <summary>
        ///     Adds kinematic offset to user cartesian space
        /// </summary>
        /// <param name="robotDescriptor">The <see cref="Controllers.RobotDescriptor"/> of the robot</param>
        /// <param name="gplTransform">The cartesian transform to add the offset to</param>
        /// <returns>Pose in user cartesian space</returns>
        GplTransform AddKinematicCartesianOffset(Controllers.RobotDescriptor robotDescriptor, GplTransform gplTransform);

        /// <summary>
        /// Returns the default joint position for the described robot. Only the return type is
        /// fixed here; the values depend on the implementation.
        /// </summary>
        Controllers.GplJointPosition GetDefaultPosition(Controllers.RobotDescriptor robotDescriptor);

        /// <summary>
        /// Returns the default tool transform for the described robot. It is the kind of value
        /// passed as the tool transform to the kinematics members.
        /// </summary>
        GplTransform GetDefaultTool(Controllers.RobotDescriptor robotDescriptor);
    }
}

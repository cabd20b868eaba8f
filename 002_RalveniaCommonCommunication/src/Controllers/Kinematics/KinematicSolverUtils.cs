namespace Ralvenia.Common.Communication.Controllers.Kinematics
{
    using Ralvenia.Common.Communication.Controllers.Trajectory;
    using Ralvenia.Common.Core.Util;

    /// <summary>
    /// Class to encapsulate all possible solver functionality - These were pulled out as they represented unique 
    /// commands for the robot.
    /// </summary>
    public static class KinematicSolverUtils
    {
        /// <summary>
        /// Defines how much to adjust the half gripper height for RPRR/RP4R in order to reduce the number for collisions with payload
        /// </summary>
        public const double SingleHead23N_HalfGripperHeight = 15.0;

        /// <summary>
        /// Defines how much to adjust the half gripper height for RPRR/RP4R in order to reduce the number for collisions with payload
        /// </summary>
        public const double DualHead23N_HalfGripperHeight = 25.0;
        
        /// <summary>
        /// Defines how much to adjust the half gripper height for RPRR/RP4R in order to reduce the number for collisions with payload
        /// </summary>
        public const double SingleHead60N_HalfGripperHeight = 27.0;

        /// <summary>
        /// Checks if robot based on passed in descriptor is a PF400 robot
        /// </summary>
        /// <param name="descriptor">The robot descriptor</param>
        /// <returns>bool</returns>
        public static bool IsPf400Robot(RobotDescriptor descriptor) => descriptor.RobotModel == RobotModel.SollaRa400 &&
            descriptor.KinematicModel == KinematicModel.PRRR &&
            descriptor.RobotModelExtraInfo == 0;

        /// <summary>
        /// Checks if robot based on passed in descriptor is a PF3400 robot
        /// </summary>
        /// <param name="descriptor">The robot descriptor</param>
        /// <returns>bool</returns>
        public static bool IsPf3400Robot(RobotDescriptor descriptor) => descriptor.RobotModel == RobotModel.SollaRa400 &&
            descriptor.KinematicModel == KinematicModel.PRRR &&
            (descriptor.RobotModelExtraInfo & 1) == 1;

        /// <summary>
        /// Checks if robot based on passed in descriptor is a C3 robot
        /// </summary>
        /// <param name="descriptor">The robot descriptor</param>
        /// <returns>bool</returns>
        public static bool IsC3Robot(RobotDescriptor descriptor) => descriptor.RobotModel == RobotModel.SollaRaDirectDrive &&
            descriptor.KinematicModel == KinematicModel.PRRR &&
            (descriptor.RobotModelExtraInfo & 2) == 2;

        /// <summary>
        /// Checks if robot based on passed in descriptor is a C10 robot
        /// </summary>
        /// <param name="descriptor">The robot descriptor</param>
        /// <returns>bool</returns>
        public static bool IsC10Robot(RobotDescriptor descriptor) => descriptor.RobotModel == RobotModel.SollaRaDirectDrive &&
            descriptor.KinematicModel == KinematicModel.RPRR &&
            (descriptor.RobotModelExtraInfo & 2) == 2 &&
            (descriptor.RobotModelExtraInfo & 4) == 0;

        /// <summary>
        /// Checks if robot based on passed in descriptor is a C5 robot
        /// </summary>
        /// <param name="descriptor">The robot descriptor</param>
        /// <returns>bool</returns>
        public static bool IsC5Robot(RobotDescriptor descriptor) => descriptor.RobotModel == RobotModel.SollaRaDirectDrive &&
            descriptor.KinematicModel == KinematicModel.RPRR &&
            (descriptor.RobotModelExtraInfo & 2) == 2 &&
            (descriptor.RobotModelExtraInfo & 4) == 4;

        /// <summary>
        /// Checks if robot based on passed in descriptor is a C8 robot
        /// </summary>
        /// <param name="descriptor">The robot descriptor</param>
        /// <returns>True for C8 Robot</returns>
        public static bool IsC8Robot(RobotDescriptor descriptor) => descriptor.RobotModel == RobotModel.SollaRaDirectDrive &&
            descriptor.KinematicModel == KinematicModel.RP4R &&
            (descriptor.RobotModelExtraInfo & 2) == 2;
    }
}

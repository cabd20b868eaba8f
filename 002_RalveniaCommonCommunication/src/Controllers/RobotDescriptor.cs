using System.Linq;

namespace Ralvenia.Common.Communication.Controllers
{
    /// <summary>
    /// Immutable description about a specific controller robot.
    /// </summary>
    public class RobotDescriptor
    {
        #region Properties

        /// <summary>
        /// Gets controller-wide robot identification number.
        /// </summary>
        public int RobotNumber { get; private set; }

        /// <summary>
        /// Gets the name (for example Robot1) of this robot.
        /// </summary>
        public string RobotName { get; private set; }

        /// <summary>
        /// Gets the robot model.
        /// </summary>
        public RobotModel RobotModel { get; private set; }

        /// <summary>
        /// Gets a model-specific information.
        /// </summary>
        public int RobotModelExtraInfo { get; private set; }

        /// <summary>
        /// Gets the kinematic model this robot uses.
        /// </summary>
        public KinematicModel KinematicModel { get; private set; }

        /// <summary>
        /// Gets the kinematic constants for this robot.
        /// </summary>
        public double[] KinematicConstants { get; private set; }

        /// <summary>
        /// Gets model-specific option flags.
        /// </summary>
        public int OptionFlags { get; private set; }

        /// <summary>
        /// Gets a bit field that represents which axes of this robot are servo-driven.
        /// </summary>
        public int AxisMask { get; private set; }

        /// <summary>
        /// Gets a number of joints (servo-driven axes) of this robot.
        /// </summary>
        public int JointCount { get; private set; }

        /// <summary>
        /// Gets an array of minimum angles for each joint.
        /// </summary>
        public double[] JointSoftMinimumLimits { get; private set; }

        /// <summary>
        /// Gets an array of maximum angles for each joint.
        /// </summary>
        public double[] JointSoftMaximumLimits { get; private set; }

        /// <summary>
        /// Gets an array of encoder types for each joint.
        /// </summary>
        public EncoderType[] EncoderTypes { get; private set; }

        /// <summary>
        /// Gets an array of maximum speeds for each joint
        /// </summary>
        public double[] JointMaxSpeeds { get; private set; }

        /// <summary>
        /// Gets an array of maximum accelerations for each joint.
        /// </summary>
        public double[] JointMaxAccelerations { get; private set; }

        /// <summary>
        /// Gets an array of maximum speed for each Cartesian axis.
        /// </summary>
        public double[] CartesianMaxSpeeds { get; private set; }

        /// <summary>
        /// Gets an array of maximum accelerations for each Cartesian axis.
        /// </summary>
        public double[] CartesianMaxAccelerations { get; private set; }

        /// <summary>
        /// Gets a factor described how much <see cref="JointMaxAccelerations"/> and <see cref="CartesianMaxAccelerations"/> are constrained.
        /// </summary>
        public double CoupleAccelerationDecelerationToSpeedFactor { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RobotDescriptor"/> class.
        /// </summary>
        /// <param name="robotNumber">The robot number.</param>
        /// <param name="robotName">The name of the robot.</param>
        /// <param name="robotModel">The robot model.</param>
        /// <param name="robotModelExtraInfo">The robot model extra info.</param>
        /// <param name="kinematicModel">The kinematic model.</param>
        /// <param name="kinematicConstants">The kinematic constants.</param>
        /// <param name="optionFlags">The option flags.</param>
        /// <param name="axisMask">The axis mask.</param>
        /// <param name="jointSoftMinLimits">The joint soft minimum limits.</param>
        /// <param name="jointSoftMaxLimits">The joint soft maximum limits.</param>
        /// <param name="encoderTypes">The encoder types.</param>
        /// <param name="jointMaxSpeeds">The joint maximum speeds.</param>
        /// <param name="jointMaxAccelerations">The joint maximum accelerations.</param>
        /// <param name="cartesianMaxSpeeds">The Cartesian maximum speeds.</param>
        /// <param name="cartesianMaxAccelerations">The Cartesian maximum accelerations.</param>
        /// <param name="coupleAccelerationDecelerationToSpeedFactor">The couple acceleration deceleration to speed factor.</param>
        public RobotDescriptor(int robotNumber, string robotName, RobotModel robotModel, int robotModelExtraInfo, KinematicModel kinematicModel, double[] kinematicConstants, int optionFlags, int axisMask, double[] jointSoftMinLimits, double[] jointSoftMaxLimits, EncoderType[] encoderTypes, double[] jointMaxSpeeds, double[] jointMaxAccelerations, double[] cartesianMaxSpeeds, double[] cartesianMaxAccelerations, double coupleAccelerationDecelerationToSpeedFactor)
        {
            this.RobotNumber = robotNumber;
            this.RobotName = robotName;
            this.RobotModel = robotModel;
            this.RobotModelExtraInfo = robotModelExtraInfo;
            this.KinematicModel = kinematicModel;
            // The array is stored as passed, so later changes by the caller show through this
            // instance; only the copy constructor takes its own arrays.
            this.KinematicConstants = kinematicConstants;
            this.OptionFlags = optionFlags;
            this.AxisMask = axisMask;
            this.JointSoftMinimumLimits = jointSoftMinLimits;
            this.JointSoftMaximumLimits = jointSoftMaxLimits;
            // JointCount is always derived from AxisMask and never taken from the caller, so it
            // can disagree with the lengths of the per-joint arrays. For example, a mask of 0x0B
            // (binary 1011) gives three joints.
            this.JointCount = CountBits(this.AxisMask);
            this.EncoderTypes = encoderTypes;
            this.JointMaxSpeeds = jointMaxSpeeds;
            this.JointMaxAccelerations = jointMaxAccelerations;
            this.CartesianMaxSpeeds = cartesianMaxSpeeds;
            this.CartesianMaxAccelerations = cartesianMaxAccelerations;
            this.CoupleAccelerationDecelerationToSpeedFactor = coupleAccelerationDecelerationToSpeedFactor;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RobotDescriptor"/> class as a copy.
        /// </summary>
        /// <param name="copy">The object to copy.</param>
        public RobotDescriptor(RobotDescriptor copy)
        {
            this.RobotNumber = copy.RobotNumber;
            this.RobotName = copy.RobotName;
            this.RobotModel = copy.RobotModel;
            this.RobotModelExtraInfo = copy.RobotModelExtraInfo;
            this.KinematicModel = copy.KinematicModel;
            // ToArray gives the copy its own arrays, so changing an element in one descriptor
            // leaves the other unchanged. A null array in the source throws here.
            this.KinematicConstants = copy.KinematicConstants.ToArray();
            this.OptionFlags = copy.OptionFlags;
            this.AxisMask = copy.AxisMask;
            this.JointSoftMinimumLimits = copy.JointSoftMinimumLimits.ToArray();
            this.JointSoftMaximumLimits = copy.JointSoftMaximumLimits.ToArray();
            // This is recomputed from the mask rather than copied, which gives the same result
            // because both come from AxisMask.
            this.JointCount = CountBits(this.AxisMask);
            this.EncoderTypes = copy.EncoderTypes.ToArray();
            this.JointMaxSpeeds = copy.JointMaxSpeeds.ToArray();
            this.JointMaxAccelerations = copy.JointMaxAccelerations.ToArray();
            this.CartesianMaxSpeeds = copy.CartesianMaxSpeeds.ToArray();
            this.CartesianMaxAccelerations = copy.CartesianMaxAccelerations.ToArray();
            this.CoupleAccelerationDecelerationToSpeedFactor = copy.CoupleAccelerationDecelerationToSpeedFactor;
        }

        #endregion

        /// <summary>
        /// Determines whether two <see cref="RobotDescriptor"/> are effectively the same.
        /// </summary>
        /// <param name="left">The left object.</param>
        /// <param name="right">The right object.</param>
        /// <returns>True if objects are effectively identical.</returns>
        public static bool IsEquivalent(RobotDescriptor left, RobotDescriptor right)
        {
            // This is a reference comparison, since the class defines no == operator. It also
            // makes two nulls count as equivalent.
            if (left == right)
                return true;

            if (left == null || right == null)
                return false;

            // Only the model, model info, option flags and axis layout are compared. Names,
            // numbers, limits, speeds and kinematics may differ between two descriptors that still
            // count as equivalent.
            return left.AxisMask == right.AxisMask &&
                left.RobotModelExtraInfo == right.RobotModelExtraInfo &&
                left.RobotModel == right.RobotModel &&
                left.JointCount == right.JointCount &&
                left.OptionFlags == right.OptionFlags;
        }

        #region Private Methods

        /// <summary>
        /// Counts the <b>set</b> bits of the specified mask.
        /// In other words, returns a number of bits that are <b>1</b>.
        /// </summary>
        /// <param name="n">The mask to count bits of.</param>
        /// <returns>A number of 1-bits in the given mask.</returns>
        private static int CountBits(int n)
        {
            int count = 0;
            // The loop is written for masks that are zero or positive. With a negative mask the
            // arithmetic shift keeps copying the sign bit into n, so n never reaches zero and the
            // loop never ends.
            while (n != 0)
            {
                // Each pass adds the lowest bit and then drops it. For example, 5 (binary 101)
                // takes three passes and gives 2.
                count += n & 1;
                n >>= 1;
            }

            return count;
        }

        #endregion
    }
}

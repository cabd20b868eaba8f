namespace Ralvenia.Common.Communication.Controllers.Kinematics
{
    /// <summary>
    /// Class to determine the number of axis in use
    /// </summary>
    internal static class CartesianAxisUtils
    {
        /// <summary>
        /// The Universal Cartesian Description
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor</param>
        /// <param name="independentAxisMask">The independent axis mask</param>
        /// <param name="bRotGen6"><see langword="true"/> if it the rotary gen 6</param>
        /// <param name="numberOfCartesianAxes">The number of cartesian axes</param>
        /// <param name="numberOfIndependentCartesianAxes">The number of independent axis</param>
        /// <param name="numberOfCartesianDegreesOfFreedom">The number of cartesian degrees of freedom</param>
        public static void Universal(RobotDescriptor robotDescriptor, int independentAxisMask, bool bRotGen6, out int numberOfCartesianAxes, out int numberOfIndependentCartesianAxes, out int numberOfCartesianDegreesOfFreedom)
        {
            // All three outputs are written on every path, as out parameters require.
            numberOfIndependentCartesianAxes = 0;
            int jointCount = robotDescriptor.JointCount;
            if (bRotGen6)
            {
                // For rotary gen 6 at least 4 cartesian axes are counted, so 5 joints give max(3,
                // 4) = 4; otherwise at least 1, so 2 joints give max(0, 1) = 1.
                numberOfCartesianAxes = iMAX(jointCount - 2, 4);
            } else
            {
                numberOfCartesianAxes = iMAX(jointCount - 2, 1);
            }

            // Degrees of freedom are always two more than the cartesian axis count, so 4 axes give
            // 6.
            numberOfCartesianDegreesOfFreedom = numberOfCartesianAxes + 2;
            numberOfIndependentCartesianAxes = 0;
            // Only axes that are both present on the robot and marked independent are counted; a
            // mask of 0b1010 against 0b0110 counts one bit.
            int presentIndependentMask = independentAxisMask & robotDescriptor.AxisMask;
            // Shifting an int right keeps the sign bit, so a negative combined mask would never
            // reach 0 and this loop would not end.
            while (presentIndependentMask != 0)
            {
                numberOfIndependentCartesianAxes += presentIndependentMask & 1;
                presentIndependentMask >>= 1;
            }
        }
        
        /// <summary>
        /// The XYZ Kinematic Description
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor</param>
        /// <param name="independentAxisMask">The independent axis mask</param>
        /// <param name="numberOfCartesianAxes">The number of cartesian axes</param>
        /// <param name="numberOfIndependentCartesianAxes">The number of independent axis</param>
        /// <param name="numberOfCartesianDegreesOfFreedom">The number of cartesian degrees of freedom</param>
        public static void XYZ(RobotDescriptor robotDescriptor, int independentAxisMask, out int numberOfCartesianAxes, out int numberOfIndependentCartesianAxes, out int numberOfCartesianDegreesOfFreedom)
        {
            numberOfCartesianAxes = 1;
            numberOfIndependentCartesianAxes = 0;
            // Bit value 8 is the fourth axis; the loop tests the five bits 8, 16, 32, 64 and 128,
            // adding each present axis to the base count of 1.
            int axisBit = SolverBase.JT4MSK;
            for (int i = 0; i < 5; i++)
            {
                if ((robotDescriptor.AxisMask & axisBit) == axisBit)
                {
                    numberOfCartesianAxes++;
                    // An axis counts as independent only when it is also present on the robot.
                    if ((independentAxisMask & axisBit) == axisBit)
                    {
                        numberOfIndependentCartesianAxes++;
                    }
                }

                axisBit *= 2;
            }

            numberOfCartesianDegreesOfFreedom = numberOfCartesianAxes + 2;
        }

        /// <summary>
        /// A Kinematic Description for PRRR, RPRN, and E
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor</param>
        /// <param name="independentAxisMask">The independent axis mask</param>
        /// <param name="numAxesMin">the minimum number of axes</param>
        /// <param name="numberOfCartesianAxes">The number of cartesian axes</param>
        /// <param name="numberOfIndependentCartesianAxes">The number of independent axis</param>
        /// <param name="numberOfCartesianDegreesOfFreedom">The number of cartesian degrees of freedom</param>
        public static void PRRR_RPRNE(RobotDescriptor robotDescriptor, int independentAxisMask, int numAxesMin, out int numberOfCartesianAxes, out int numberOfIndependentCartesianAxes, out int numberOfCartesianDegreesOfFreedom)
        {
            int jointCount = robotDescriptor.JointCount;
            // This count does not check the axis mask, so a joint count below 2 gives a negative
            // number of cartesian axes.
            numberOfCartesianAxes = (jointCount - 2);
            numberOfCartesianDegreesOfFreedom = jointCount;
            // These models, and any robot without the fourth axis (bit 8), subtract only the
            // minimum axis count; the rest subtract one more, so 5 joints with a minimum of 3 give
            // 2 or 1.
            if (robotDescriptor.KinematicModel == KinematicModel.RPRNE || robotDescriptor.KinematicModel == KinematicModel.PRSRR || robotDescriptor.KinematicModel == KinematicModel.RPR || (robotDescriptor.AxisMask & 8) == 0)
            {
                numberOfIndependentCartesianAxes = (jointCount - numAxesMin);
            } else
            {
                numberOfIndependentCartesianAxes = (jointCount - numAxesMin - 1);
            }
        }

        /// <summary>
        /// A Kinematic Description for SCARA-like robots (e.g. RR) - S is RRR
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor</param>
        /// <param name="independentAxisMask">The independent axis mask</param>
        /// <param name="numberOfCartesianAxes">The number of cartesian axes</param>
        /// <param name="numberOfIndependentCartesianAxes">The number of independent axis</param>
        /// <param name="numberOfCartesianDegreesOfFreedom">The number of cartesian degrees of freedom</param>
        public static void SCARA(RobotDescriptor robotDescriptor, int independentAxisMask, out int numberOfCartesianAxes, out int numberOfIndependentCartesianAxes, out int numberOfCartesianDegreesOfFreedom)
        {
            // The independent axis mask has no effect here; the independent count is always 0.
            numberOfIndependentCartesianAxes = 0;
            numberOfCartesianAxes = 1;
            // Only the fourth axis (bit 8) adds a cartesian axis, so the count is 1 or 2 and the
            // degrees of freedom 3 or 4.
            if ((robotDescriptor.AxisMask & 8) == 8)
            {
                numberOfCartesianAxes++;
            }

            numberOfCartesianDegreesOfFreedom = numberOfCartesianAxes + 2;
        }

        /// <summary>
        /// Rotary gen 6 description
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor</param>
        /// <param name="independentAxisMask">The independent axis mask</param>
        /// <param name="numberOfCartesianAxes">The number of cartesian axes</param>
        /// <param name="numberOfIndependentCartesianAxes">The number of independent axis</param>
        /// <param name="numberOfCartesianDegreesOfFreedom">The number of cartesian degrees of freedom</param>
        public static void ART56(RobotDescriptor robotDescriptor, int independentAxisMask, out int numberOfCartesianAxes, out int numberOfIndependentCartesianAxes, out int numberOfCartesianDegreesOfFreedom)
        {
            int jointCount = robotDescriptor.JointCount;
            // At least 4 cartesian axes are counted, so 6 joints give 4 and 7 joints give 5.
            numberOfCartesianAxes = iMAX(jointCount - 2, 4);
            numberOfCartesianDegreesOfFreedom = (numberOfCartesianAxes + 2);
            numberOfIndependentCartesianAxes = 0;
            // This loop shifts the combined mask right until it is 0, so a negative mask would
            // keep it running.
            for (int axisMask = robotDescriptor.AxisMask & independentAxisMask; axisMask != 0; axisMask >>= 1)
            {
                if ((axisMask & 1) == 1)
                {
                    numberOfIndependentCartesianAxes++;
                }
            }
        }

        /// <summary>
        /// Rotary gen 4 description
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor</param>
        /// <param name="independentAxisMask">The independent axis mask</param>
        /// <param name="numberOfCartesianAxes">The number of cartesian axes</param>
        /// <param name="numberOfIndependentCartesianAxes">The number of independent axis</param>
        /// <param name="numberOfCartesianDegreesOfFreedom">The number of cartesian degrees of freedom</param>
        public static void ART4(RobotDescriptor robotDescriptor, int independentAxisMask, out int numberOfCartesianAxes, out int numberOfIndependentCartesianAxes, out int numberOfCartesianDegreesOfFreedom)
        {
            int jointCount = robotDescriptor.JointCount;
            // Degrees of freedom equal the joint count here rather than the axis count plus two,
            // which comes to the same value.
            numberOfCartesianAxes = (jointCount - 2);
            numberOfCartesianDegreesOfFreedom = jointCount;
            // The independent mask has no effect; only the sixth axis (bit 32) makes one axis
            // independent.
            if ((robotDescriptor.AxisMask & 32) == 32)
            {
                numberOfIndependentCartesianAxes = 1;
                return;
            }

            numberOfIndependentCartesianAxes = 0;
        }

        /// <summary>
        /// Returns the larger of two values
        /// </summary>
        /// <param name="A">The A</param>
        /// <param name="B">The B</param>
        /// <returns>The value</returns>
        private static int iMAX(int A, int B)
        {
            // On a tie the first argument is returned.
            if (A >= B)
            {
                return A;
            }

            return B;
        }
    }
}

/*
 * Declares the per-motion data taken by the kinematic service's rotary interpolation methods:
 * motion type, final joint and set point arrays, their differences, the final transform and
 * rotation factors, all of them readable and settable.
 */
using Ralvenia.Common.Communication.Controllers.Trajectory;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Controllers.Kinematics
{
    public interface ITrajectoryInformation
    {
        TrajectoryMotionType MotionType { get; set; }
        bool CantCP { get; set; }
        double[] ActualJointFinal { get; set; }
        double[] PlanJointDifference { get; set; }

        double[] SetPointFinal { get; set; }

        double[] SetPointDifferential { get; set; }

        GplTransform ActualTransformFinal { get; set; }

        double[] R6_RotationFactors { get; set; }
    }
}

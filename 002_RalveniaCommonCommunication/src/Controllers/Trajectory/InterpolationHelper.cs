/*
 * Turns a motion factor into joint set points, either within one motion block or across the
 * overlap of two consecutive blocks. Interpolate works inside a single block, in joint space or in
 * Cartesian space followed by inverse kinematics. Blend picks a routine from the pair of
 * joint/Cartesian block types and mixes a deceleration term from the current block with an
 * acceleration term from the next. Each Cartesian step goes through the kinematic service. All
 * results are written into the current block's SetPointCurrent.
 */
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Core.Util;
using System;
using System.Linq;

namespace Ralvenia.Common.Communication.Controllers.Trajectory
{
    internal class InterpolationHelper
    {
        /// <summary>
        /// Supplies configuration lookup, inverse kinematics, the IsRotaryGen6 check and the rotary
        /// interpolation transform; it is the only state the helper keeps.
        /// </summary>
        private readonly IKinematicService kinematicService;

        /// <summary>
        /// Stores the service as given, with no null check, so a null service fails only on a path
        /// that calls it, not on plain joint interpolation or joint-to-joint blending.
        /// </summary>
        public InterpolationHelper(IKinematicService kinematicService)
        {
            this.kinematicService = kinematicService;
        }

        /// <summary>
        /// Any motion type other than CartesianInterpolated, including unknown values, falls to the
        /// joint branch. This switch reads the type from parameters, while Blend reads it from the
        /// blocks.
        /// </summary>
        public void Interpolate(TrajectoryParameters parameters, TrajectoryPlan plan, TrajectoryMotionBlock motionBlock, double factor)
        {
            switch (parameters.MotionType)
            {
                default:
                    HandleJointInterpolation(parameters, motionBlock, factor);
                    break;

                case TrajectoryMotionType.CartesianInterpolated:
                    HandleCartesianInterpolation(parameters, plan, motionBlock, factor);
                    break;
            }
        }

        /// <summary>
        /// Linear joint-space step from ActualJointFinal along PlanJointDifference over the first
        /// JointCount joints; for example a final of 10, a difference of 20 and a factor of 0.5
        /// give 10 + 20 * 0.5 = 20.
        /// </summary>
        private void HandleJointInterpolation(TrajectoryParameters parameters, TrajectoryMotionBlock motionBlock, double factor)
        {
            var actualJointFinal = motionBlock.ActualJointFinal;
            var planJointDifference = motionBlock.PlanJointDifference;
            var setPointCurrent = motionBlock.SetPointCurrent;
            int jointCount = parameters.Descriptor.JointCount;
            for (int i = 0; i < jointCount; i++)
            {
                setPointCurrent[i] = actualJointFinal[i] + planJointDifference[i] * factor;
            }
        }

        /// <summary>
        /// Interpolates linearly from SetPointFinal along SetPointDifferential, then converts the
        /// point to joints through TGSolveAngles, passing the same block as both block arguments.
        /// </summary>
        private void HandleCartesianInterpolation(TrajectoryParameters parameters, TrajectoryPlan plan, TrajectoryMotionBlock motionBlock, double factor)
        {
            var setPointCurrent = motionBlock.SetPointCurrent;
            var setPointFinal = motionBlock.SetPointFinal;
            var setPointDifferential = motionBlock.SetPointDifferential;
            // Caps the count at the six slots of the buffer, and with fewer degrees of freedom the
            // trailing entries stay 0; for example a final of 100, a differential of -40 and a
            // factor of 0.25 give 90.
            int numberOfCartesianDegreesOfFreedom = Math.Min(6, parameters.NumberOfCartesianDegreesOfFreedom);
            var ctSetPoints = new double[6];
            for (int i = 0; i < numberOfCartesianDegreesOfFreedom; i++)
            {
                ctSetPoints[i] = setPointFinal[i] + setPointDifferential[i] * factor;
            }
            // TGSolveAngles writes the array element by element and never replaces it, so the ref
            // on the local has no further effect.
            TGSolveAngles(parameters, plan, motionBlock, motionBlock, ctSetPoints, ref setPointCurrent);
        }

        /// <summary>
        /// If the current block is neither joint- nor Cartesian-interpolated, or the next block is
        /// neither, nothing is written and SetPointCurrent keeps its previous contents.
        /// </summary>
        public void Blend(TrajectoryParameters parameters, TrajectoryPlan plan, TrajectoryMotionBlock motionBlock, TrajectoryMotionBlock nextMotionBlock, double decelFactor, double accelFactor)
        {
            TrajectoryMotionType motionType = motionBlock.MotionType;
            if (motionType != TrajectoryMotionType.JointInterpolated)
            {
                if (motionType != TrajectoryMotionType.CartesianInterpolated)
                {
                    return;
                }
                switch (nextMotionBlock.MotionType)
                {
                    case TrajectoryMotionType.JointInterpolated:
                        BlendCtJt(parameters, plan, motionBlock, nextMotionBlock, decelFactor, accelFactor);
                        break;

                    case TrajectoryMotionType.CartesianInterpolated:
                        BlendCtCt(parameters, plan, motionBlock, nextMotionBlock, decelFactor, accelFactor);
                        break;
                }
            }
            else
            {
                switch (nextMotionBlock.MotionType)
                {
                    case TrajectoryMotionType.JointInterpolated:
                        BlendJtJt(parameters, plan, motionBlock, nextMotionBlock, decelFactor, accelFactor);
                        break;

                    case TrajectoryMotionType.CartesianInterpolated:
                        BlendJtCt(parameters, plan, motionBlock, nextMotionBlock, decelFactor, accelFactor);
                        break;
                }
            }
        }

        /// <summary>
        /// Starts at the next block's ActualJointFinal, then adds its PlanJointDifference scaled by
        /// AFact and the current block's PlanJointDifference scaled by DFact; for example 5 + 10 *
        /// 0.2 + 30 * (-0.1) = 4.
        /// </summary>
        private void BlendJtJt(TrajectoryParameters parameters, TrajectoryPlan plan, TrajectoryMotionBlock motionBlock, TrajectoryMotionBlock nextMotionBlock, double DFact, double AFact)
        {
            var jtSetPoints = motionBlock.SetPointCurrent;
            var nextPlanJtPos = nextMotionBlock.ActualJointFinal;
            var nextJtDifferential = nextMotionBlock.PlanJointDifference;
            var jtDifferential = motionBlock.PlanJointDifference;
            for (int i = 0; i < parameters.Descriptor.JointCount; i++)
            {
                jtSetPoints[i] = nextPlanJtPos[i] + nextJtDifferential[i] * AFact + jtDifferential[i] * DFact;
            }
        }

        /// <summary>
        /// The next block's acceleration term is formed in Cartesian space and solved to joints.
        /// The deceleration term is then added afterwards in joint space.
        /// </summary>
        private void BlendJtCt(TrajectoryParameters parameters, TrajectoryPlan plan, TrajectoryMotionBlock motionBlock, TrajectoryMotionBlock nextMotionBlock, double DFact, double AFact)
        {
            var jtSetPoints = motionBlock.SetPointCurrent;
            var nextPlanCtPos = nextMotionBlock.SetPointFinal;
            var nextCtDifferential = nextMotionBlock.SetPointDifferential;
            var ctDifferential = motionBlock.SetPointDifferential;
            var ctSetPoints = new double[parameters.NumberOfCartesianDegreesOfFreedom];
            for (int i = 0; i < parameters.NumberOfCartesianDegreesOfFreedom; i++)
            {
                ctSetPoints[i] = nextPlanCtPos[i] + nextCtDifferential[i] * AFact;
            }

            var transform = new GplTransform(ctSetPoints);
            // Seeds the solver with the last joint position already produced for this block, or
            // with the block's joint origin before any point exists.
            var previousJointPosition = motionBlock.TrajectoryPoints.Any()
                ? motionBlock.TrajectoryPoints.Last().JointPosition.ToArray()
                : motionBlock.ActualJointOrigin.ToArray();

            // A stored configuration of 0 is replaced by one the kinematic service derives from
            // the seed joints and the tool transform.
            int configuration = motionBlock.StartLocation.Configuration;
            if (configuration == 0)
            {
                configuration = kinematicService.GetConfiguration(parameters.Descriptor, parameters.ToolTransform, previousJointPosition);
            }

            var solutionMode = (SolutionMode)(parameters.Profile.Straight ? 8 : 0);
            kinematicService.InverseKinematics(parameters.Descriptor, parameters.BaseTransform, parameters.ToolTransform, transform, solutionMode, configuration, ref previousJointPosition);

            for (int i = 0; i < parameters.Descriptor.JointCount; i++)
            {
                jtSetPoints[i] = previousJointPosition[i] + ctDifferential[i] * DFact;
            }
        }

        /// <summary>
        /// Builds a point from the current block's ActualJointFinal and PlanJointDifference scaled
        /// by DFact, and solves it to joints from the same seed as the other routines. It then adds
        /// the next block's SetPointDifferential, scaled by AFact minus one.
        /// </summary>
        private void BlendCtJt(TrajectoryParameters parameters, TrajectoryPlan plan, TrajectoryMotionBlock motionBlock, TrajectoryMotionBlock nextMotionBlock, double DFact, double AFact)
        {
            var ctSetPoints = motionBlock.SetPointCurrent;
            var jtSetPoints = motionBlock.ActualJointFinal;
            var jtDifferential = motionBlock.PlanJointDifference;
            var nextCtDifferential = nextMotionBlock.SetPointDifferential;
            var newCtSetPoints = new double[parameters.NumberOfCartesianDegreesOfFreedom];
            for (int i = 0; i < parameters.NumberOfCartesianDegreesOfFreedom; i++)
            {
                newCtSetPoints[i] = jtSetPoints[i] + jtDifferential[i] * DFact;
            }

            var transform = new GplTransform(newCtSetPoints);
            var previousJointPosition = motionBlock.TrajectoryPoints.Any()
                ? motionBlock.TrajectoryPoints.Last().JointPosition.ToArray()
                : motionBlock.ActualJointOrigin.ToArray();

            int configuration = motionBlock.StartLocation.Configuration;
            if (configuration == 0)
            {
                configuration = kinematicService.GetConfiguration(parameters.Descriptor, parameters.ToolTransform, previousJointPosition);
            }

            var solutionMode = (SolutionMode)(parameters.Profile.Straight ? 8 : 0);
            kinematicService.InverseKinematics(parameters.Descriptor, parameters.BaseTransform, parameters.ToolTransform, transform, solutionMode, configuration, ref previousJointPosition);
            // After the decrement a factor of 1 contributes nothing and smaller factors subtract;
            // for example 0.75 becomes -0.25.
            AFact--;
            for (int i = 0; i < parameters.Descriptor.JointCount; i++)
            {
                ctSetPoints[i] = previousJointPosition[i] + nextCtDifferential[i] * AFact;
            }
        }

        /// <summary>
        /// Sums both blocks' Cartesian terms into a six-slot buffer and hands it to TGSolveAngles.
        /// The IsRotaryGen6 check chooses between a plain per-axis sum and a rearranged layout.
        /// </summary>
        private void BlendCtCt(TrajectoryParameters parameters, TrajectoryPlan plan, TrajectoryMotionBlock motionBlock, TrajectoryMotionBlock nextMotionBlock, double DFact, double AFact)
        {
            var jtSetPoints = motionBlock.SetPointCurrent;
            var nextCtBPOrigin = nextMotionBlock.SetPointFinal;
            var nextCtDifferential = nextMotionBlock.SetPointDifferential;
            var ctDifferential = motionBlock.SetPointDifferential;
            var ctSetPoints = new double[6];
            RobotDescriptor descriptor = parameters.Descriptor;
            if (!kinematicService.IsRotaryGen6(descriptor))
            {
                // Per-axis sum over at most six axes; for example 50 + 20 * 0.5 + 40 * (-0.25) =
                // 50.
                int axisCount = Math.Min(6, parameters.NumberOfCartesianDegreesOfFreedom);
                for (int i = 0; i < axisCount; i++)
                {
                    ctSetPoints[i] = nextCtBPOrigin[i] + nextCtDifferential[i] * AFact + ctDifferential[i] * DFact;
                }
            }
            else
            {
                // The first four axes are summed as in the plain branch. Index 4 then takes only
                // the next block's term, and index 5 takes only the current block's index-4 term
                // scaled by DFact.
                for (int i = 0; i < 4; i++)
                {
                    ctSetPoints[i] = nextCtBPOrigin[i] + nextCtDifferential[i] * AFact + ctDifferential[i] * DFact;
                }

                ctSetPoints[4] = nextCtBPOrigin[4] + nextCtDifferential[4] * AFact;
                ctSetPoints[5] = ctDifferential[4] * DFact;
                for (int i = 6; i < parameters.NumberOfIndependentCartesianAxes; i++)
                {
                    ctSetPoints[i + 1] = nextCtBPOrigin[i + 1] + nextCtDifferential[i + 1] * AFact + ctDifferential[i + 1] * DFact;
                }
            }

            TGSolveAngles(parameters, plan, motionBlock, motionBlock, ctSetPoints, ref jtSetPoints);
        }
        /// <summary>
        /// Gets a transform from the service's rotary interpolation routine, then solves inverse
        /// kinematics with the OnPath, CartesianSetPoints and CartesianSetPointArray flags plus the
        /// raw set points. It copies the first JointCount results into jtSetPoints, using the same
        /// seed and configuration rules as the blend routines.
        /// </summary>
        private void TGSolveAngles(TrajectoryParameters parameters, TrajectoryPlan plan,
            TrajectoryMotionBlock motionBlock, TrajectoryMotionBlock nextMotionBlock, double[] ctSetPoints, ref double[] jtSetPoints)
        {


            SolutionMode solutionMode = SolutionMode.OnPath | SolutionMode.CartesianSetPoints | SolutionMode.CartesianSetPointArray;
            RobotDescriptor descriptor = parameters.Descriptor;
            GplTransform baseTransform = parameters.BaseTransform;
            GplTransform toolTransform = parameters.ToolTransform;
            GplTransform transform = kinematicService.CalculateRotaryInterpolationTransform(descriptor, baseTransform, toolTransform, ctSetPoints, motionBlock);
            var previousJointSetPoints = motionBlock.TrajectoryPoints.Any()
             ? motionBlock.TrajectoryPoints.Last().JointPosition.ToArray()
             : motionBlock.ActualJointOrigin.ToArray();

            int configuration = motionBlock.StartLocation.Configuration;
            if (configuration == 0)
            {
                configuration = kinematicService.GetConfiguration(parameters.Descriptor, parameters.ToolTransform, previousJointSetPoints);
            }
            // The solver is given the seed array, not jtSetPoints, so the target is written only
            // by the copy loop below.
            kinematicService.InverseKinematics(descriptor, baseTransform, toolTransform, transform, solutionMode, configuration, ctSetPoints, ref previousJointSetPoints);
            for (int i = 0; i < parameters.Descriptor.JointCount; i++)
            {
                jtSetPoints[i] = previousJointSetPoints[i];
            }
        }
    }
}

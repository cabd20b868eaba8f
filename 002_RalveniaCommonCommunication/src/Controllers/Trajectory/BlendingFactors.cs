/*
 * Plain mutable holder for a trajectory time offset, three public double fields and the S-curve
 * phases of the current and next motion.
 */
namespace Ralvenia.Common.Communication.Controllers.Trajectory
{
    internal class BlendingFactors
    {
        public double TrajectoryTimeOffset { get; set; }

        public double StretchTimeS;

        public double StretchTimeO;

        public double StretchFactor;

        public SCurvePhases CurrentMotionSCurveState { get; set; }

        public SCurvePhases NextMotionSCurveState { get; set; }
    }
}

/*
 * Holds the running state of a trajectory: current state, speed, time, stretch values and S-curve
 * phase. Changing CurrentState to a different value sets FirstTime, and IsComplete reports whether
 * the state is Idle.
 */
namespace Ralvenia.Common.Communication.Controllers.Trajectory
{
    internal class TrajectoryCalculationState
    {
        private TrajectoryStates currentState;

        public double Speed { get; set; }

        public bool FirstTime { get; set; }

        public TrajectoryStates CurrentState
        {
            get
            {
                return currentState;
            }
            set
            {
                // Assigning the same state leaves FirstTime as it is, so only a real change sets
                // it.
                if (currentState == value)
                    return;
                currentState = value;
                FirstTime = true;
            }
        }

        public double TrajectoryTime { get; set; }

        public double StretchTimeS { get; set; }

        public double StretchTimeO { get; set; }

        public double StretchFactor { get; set; }

        public double TrajectoryFactor { get; set; }

        public SCurvePhases CurrentSCurvePhase { get; set; }

        public bool IsComplete
        {
            get
            {
                return CurrentState == TrajectoryStates.Idle;
            }
        }

        public TrajectoryCalculationState()
        {
            // A new object starts with FirstTime set before any state change.
            FirstTime = true;
        }
    }
}

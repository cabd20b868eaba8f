/*
 * Declares a generator that turns trajectory parameters into a trajectory plan.
 */
namespace Ralvenia.Common.Communication.Controllers.Trajectory
{
    public interface ITrajectoryGenerator
    {
        TrajectoryPlan Generate(TrajectoryParameters parameters);
    }
}

/*
 * Plays a precomputed trajectory by moving the robot model through its points on a fixed time
 * step. Process polls a stopwatch. It maps elapsed time to a point index and repositions the robot
 * only when the index changes. Playback stops when the total duration passes, when Cancel sets the
 * flag, or once the connection manager reports a connection.
 */
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Trajectory;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Visualization;
using Ralvenia.Wpf.Common.Resources.Visualization.Selection;
using System.Diagnostics;

namespace Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Commands
{
    /// <summary>
    /// Represents an background operation that moves the robot along a trajectory
    /// </summary>
    public class MoveAlongTrajectoryBackgroundOperation : VisualizerContextBackgroundOperation
    {
        readonly IRobotDescriptorContext robotDescriptorContext;
        readonly ConnectionManager       connectionManager;
        readonly TrajectoryPoint[]       points;
        /// <summary>
        /// Time per point in milliseconds, because Process compares it with
        /// Stopwatch.ElapsedMilliseconds.
        /// </summary>
        readonly double                  tick;
        readonly double                  totalTime;
        bool                             cancel;

        /// <summary>
        /// Initializes the <see cref="MoveAlongTrajectoryBackgroundOperation"/>
        /// </summary>
        public MoveAlongTrajectoryBackgroundOperation(IRobotDescriptorContext robotDescriptorContext,
                                                      ConnectionManager       connectionManager,
                                                      TrajectoryPoint[]       Points,
                                                      double tick)
        {
            this.robotDescriptorContext = robotDescriptorContext;
            this.connectionManager      = connectionManager;
            this.points                 = Points;
            this.tick                   = tick;
            // For example, 50 points at a tick of 20 ms gives a total time of 1000 ms.
            totalTime                   = Points.Length *  tick;
        }

        public override void Cancel()
        {
            // Process reads this flag on each loop pass, so playback stops on the next check after
            // Cancel is called.
            cancel = true;
        }

        public override void Process()
        {
            Stopwatch stopWatch = Stopwatch.StartNew();
            int       lastIndex = 0;
            while (stopWatch.ElapsedMilliseconds < totalTime && cancel == false)
            {
                // Integer division of elapsed time by tick picks the point; at 130 ms with a 20 ms
                // tick the index is 6.
                int index = (int)(stopWatch.ElapsedMilliseconds / tick);
                if (index != lastIndex)
                {
                    // The bounds check keeps the final step from going past the array when elapsed
                    // time reaches the end of the last tick.
                    if (index >= 0 && index < points.Length)
                    {
                        TrajectoryPoint point = points[index];
                        robotDescriptorContext.RepositionRobot(point.JointPosition);
                    }
                    lastIndex = index;
                }

                // Once a connection exists, playback ends at once and the robot stays at the last
                // point shown.
                if (connectionManager.IsConnected)
                    break;
            }
        }
    }
}

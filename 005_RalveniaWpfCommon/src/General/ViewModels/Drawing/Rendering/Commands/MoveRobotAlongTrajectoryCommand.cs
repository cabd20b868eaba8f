/*
 * Plays back a selected robot trajectory by starting a MoveAlongTrajectoryBackgroundOperation in
 * the visualizer context. The command is offered only while no connection exists, the robot
 * descriptor is valid, no background operation is running, and exactly one trajectory with points
 * is selected. Execution selects the trajectory again, converts its tick to milliseconds and
 * passes its points to the background operation. Exceptions raised while setting up the operation
 * are reported through the notification service.
 */
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Drawing;
using Ralvenia.Common.Communication.Drawing.References;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Visualization;
using Ralvenia.Wpf.Common.Resources.Visualization.Selection;
using System;
using System.Linq;

namespace Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Commands
{
    /// <summary>
    /// Purpose of the command is to move the robot along the given trajectory
    /// </summary>
    public class MoveRobotAlongTrajectoryCommand : VisualizerCommandBase
    {
        readonly IKinematicService      kinematicService;
        readonly INotificationService   notificationService;
        readonly IRobotDescriptorContext  robotDescriptorContext;
        readonly ConnectionManager      connectionManager;

        /// <summary>
        /// Initializes the <see cref="MoveRobotAlongTrajectoryCommand"/>
        /// </summary>
        public MoveRobotAlongTrajectoryCommand(ILogService              logService,
                                               ILanguageService         languageService,
                                               INotificationService     notificationService,
                                               IVisualizerContext       visualizerContext,
                                               IRobotDescriptorContext  robotDescriptorContext,
                                               IKinematicService        kinematicService,
                                               ConnectionManager        connectionManager) : base(logService, languageService, visualizerContext)
        {
            this.notificationService     = notificationService;
            this.robotDescriptorContext  = robotDescriptorContext;
            this.kinematicService        = kinematicService;
            this.connectionManager       = connectionManager;

            // Image path and translated text that the visualizer shows for this command.
            ImageName   = "iconshock/visualizer_move_trajectory.png";
            Description = Translate("CALVOBEX_VisualizerControl_MoveRobotAlongTrajectory");
            ShortName   = Translate("CALVOBEX_VisualizerControl_MoveRobotAlongTrajectory_ShortName");
        }

        protected override void OnCheckAvailability()
        {
            // The connection check matches the background operation, which stops playback once a
            // connection exists.
            IsAvailable = connectionManager.IsConnected == false && robotDescriptorContext.IsValid && VisualizerContext.IsBackgroundOperationRunning == false && IsTrajectorySelected();
        }

        protected override void OnExecute()
        {
            try
            {
                // The selection is read again at execution time, because it may have changed since
                // availability was computed.
                if (GetSelectedTrajectory(out RobotTrajectoryVisualObject trajectory) == false)
                    return;

                // Multiplying TrajectoryTick by 1000 gives the millisecond unit the operation
                // compares against; a tick of 0.004 becomes 4 ms per point.
                MoveAlongTrajectoryBackgroundOperation bgOperation = new MoveAlongTrajectoryBackgroundOperation(robotDescriptorContext, connectionManager, trajectory.Points, trajectory.TrajectoryLink.TrajectoryTick * 1000);
                VisualizerContext.Process(bgOperation);
            }
            catch (Exception ex)
            {
                notificationService.DisplayError(ex, true);
            }
        }

        private bool IsTrajectorySelected()
        {
            return GetSelectedTrajectory(out RobotTrajectoryVisualObject _);
        }

        private bool GetSelectedTrajectory(out RobotTrajectoryVisualObject trajectory)
        {
            trajectory = null;
            // Object selections are reduced to distinct visual objects, so several selections on
            // the same trajectory still count as one object.
            VisualObjectBase[] selectedObjects = VisualizerContext.VisualizerProperties.Scene.Selections.OfType<ObjectSelection>().ToArray().Select((os) => os.VisualObject).Distinct().ToArray();
            // Two or more distinct objects, or a single object that is not a trajectory, leaves
            // trajectory null.
            if (selectedObjects.Length == 1)
            {
                trajectory = selectedObjects.First() as RobotTrajectoryVisualObject;
            }

            // A trajectory with no points is treated as not selected, because playback would have
            // nothing to show.
            return (trajectory != null && trajectory.Points.Any());
        }
    }
}

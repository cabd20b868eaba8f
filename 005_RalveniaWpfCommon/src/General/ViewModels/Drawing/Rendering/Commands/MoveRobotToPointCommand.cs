/*
 * Moves the robot so its tool point sits at the mean position of the point selections in the
 * visualizer scene, keeping its current yaw, pitch and roll. The command is offered only when
 * there is no connection, the robot descriptor is valid, no background operation is running and at
 * least one point is selected. On execution it averages the points, applies the descriptor's
 * kinematic offset, solves joint positions with the current configuration and repositions the
 * robot. The points are then deselected, and any error is shown through the notification service.
 */
using System;
using System.Linq;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Visualization;
using Ralvenia.Wpf.Common.Resources.Visualization.Selection;

namespace Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Commands
{
    public class MoveRobotToPointCommand : VisualizerCommandBase
    {
        private readonly IKinematicService kinematicService;
        private readonly INotificationService notificationService;
        private readonly IRobotDescriptorContext robotDescriptorContext;
        private readonly ConnectionManager connectionManager;

        public MoveRobotToPointCommand(ILogService logService, ILanguageService languageService, INotificationService notificationService, IVisualizerContext visualizerContext, IRobotDescriptorContext robotDescriptorContext, IKinematicService kinematicService, ConnectionManager connectionManager) : base(logService, languageService, visualizerContext)
        {
            this.notificationService = notificationService;
            this.robotDescriptorContext = robotDescriptorContext;
            this.kinematicService = kinematicService;
            this.connectionManager = connectionManager;
            ImageName = "iconshock/visualizer_move_click.png";
            Description = Translate("CALVOBEX_VisualizerControl_MoveRobotToPoint");
            ShortName = Translate("CALVOBEX_VisualizerControl_MoveRobotToPoint_ShortName");
            Category = Translate("CALVOBEX_VisualizerControl_Category_Robot");
        }

        protected override void OnCheckAvailability()
        {
            // All four conditions must hold. IsPointSelected queries the scene on every check.
            IsAvailable = !connectionManager.IsConnected && robotDescriptorContext.IsValid && !VisualizerContext.IsBackgroundOperationRunning && IsPointSelected();
        }

        protected override void OnExecute()
        {
            // Errors are caught here and shown through DisplayError, so they never leave the
            // command. This includes the InvalidOperationException thrown for a failed solve.
            try
            {
                OnExecuteInternal();
            }
            catch (Exception e)
            {
                notificationService.DisplayError(e, true);
            }
        }

        private void OnExecuteInternal()
        {
            // The selection is read again at execution time. If it is empty, the method returns
            // silently, which also keeps Average below from throwing on an empty sequence.
            if (!GetSelectedPoints(out var selections))
            {
                return;
            }

            var pointPositions = selections.Select(p => p.Position).ToArray();
            // Each axis is averaged separately. For example, points (0,0,0) and (2,4,6) give the
            // target (1,2,3).
            var x = pointPositions.Average(s => s.X);
            var y = pointPositions.Average(s => s.Y);
            var z = pointPositions.Average(s => s.Z);

            // success carries through both steps. If it is false here, the solve is skipped and
            // the method ends in the InvalidKinematics exception.
            var success = robotDescriptorContext.GetCurrentCartesianPosition(out var currentCartesianPosition);
            var configuration = robotDescriptorContext.RobotConfiguration;

            if (success)
            {
                // Orientation is copied from the current Cartesian pose, so only the position
                // changes.
                var tcpCenter = new GplTransform(x, y, z, currentCartesianPosition.Yaw, currentCartesianPosition.Pitch, currentCartesianPosition.Roll);
                var kinematicCenter = kinematicService.AddKinematicCartesianOffset(robotDescriptorContext.RobotDescriptor, tcpCenter);
                // This overload returns no error code, so a failed solve is reported as
                // InvalidKinematics, the same as a failed pose read.
                success = robotDescriptorContext.ToJointPosition(kinematicCenter, configuration, out var jointPosition);
                if (success)
                {
                    robotDescriptorContext.RepositionRobot(jointPosition);
                }
            }

            // This runs before the success check, so the points are deselected even when the move
            // fails.
            VisualizerContext.VisualizerProperties.Scene.RemoveSelection(selections);
            if (!success)
            {
                throw new InvalidOperationException(TranslateEnumeration(ControllerError.InvalidKinematics));
            }
        }

        private bool IsPointSelected()
        {
            return GetSelectedPoints(out _);
        }

        private bool GetSelectedPoints(out PointSelection[] points)
        {
            points = VisualizerContext.VisualizerProperties.Scene.Selections.OfType<PointSelection>().ToArray();
            return points.Length > 0;
        }
    }
}

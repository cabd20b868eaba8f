/*
 * Moves the robot so its tool point sits at the mean centroid of the surface selections in the
 * visualizer scene, keeping its current yaw, pitch and roll. The command is offered only when
 * there is no connection, the robot descriptor is valid, no background operation is running and at
 * least one surface is selected. Execution deselects the surfaces first, then builds the target,
 * applies the descriptor's kinematic offset and solves joint positions with the current
 * configuration. Errors from the solve or the pose read are thrown and then shown through the
 * notification service.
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
    public class MoveRobotToSurfaceCommand : VisualizerCommandBase
    {
        private readonly IKinematicService kinematicService;
        private readonly INotificationService notificationService;
        private readonly IRobotDescriptorContext robotDescriptorContext;
        private readonly ConnectionManager connectionManager;

        public MoveRobotToSurfaceCommand(ILogService logService, ILanguageService languageService, INotificationService notificationService, IVisualizerContext visualizerContext, IRobotDescriptorContext robotDescriptorContext, IKinematicService kinematicService, ConnectionManager connectionManager) : base(logService, languageService, visualizerContext)
        {
            this.notificationService = notificationService;
            this.robotDescriptorContext = robotDescriptorContext;
            this.kinematicService = kinematicService;
            this.connectionManager = connectionManager;
            ImageName = "iconshock/visualizer_move_surface.png";
            Description = Translate("CALVOBEX_VisualizerControl_MoveRobotToSurface");
            ShortName = Translate("CALVOBEX_VisualizerControl_MoveRobotToSurface_ShortName");
        }

        protected override void OnCheckAvailability()
        {
            // All four conditions must hold. IsSurfaceSelected queries the scene on every check.
            IsAvailable = !connectionManager.IsConnected && robotDescriptorContext.IsValid && !VisualizerContext.IsBackgroundOperationRunning && IsSurfaceSelected();
        }

        protected override void OnExecute()
        {
            try
            {
                // Errors, including the two InvalidOperationException cases below, are caught here
                // and shown through DisplayError.
                OnExecuteInternal();
            }
            catch (Exception e)
            {
                notificationService.DisplayError(e, true);
            }
        }

        private void OnExecuteInternal()
        {
            // If no surface is selected, the method returns without error, which also keeps the
            // Average calls from throwing on an empty sequence.
            if (!GetSelectedSurfaces(out var selections))
            {
                return;
            }

            // Each surface contributes only its centroid. For example, centroids (0,0,10) and
            // (4,0,20) give the target (2,0,15).
            var surfacePositions = selections.Select(s => s.CentroidPosition).ToArray();
            var x = surfacePositions.Average(s => s.X);
            var y = surfacePositions.Average(s => s.Y);
            var z = surfacePositions.Average(s => s.Z);

            var jointPositionSuccess = robotDescriptorContext.GetCurrentCartesianPosition(out var currentCartesianPosition);
            var configuration = robotDescriptorContext.RobotConfiguration;

            // Deselection happens before any computation, so the surfaces are cleared even if the
            // pose read or the solve fails.
            VisualizerContext.VisualizerProperties.Scene.RemoveSelection(selections);
            if (jointPositionSuccess)
            {
                // Orientation is copied from the current Cartesian pose, so only the position
                // changes.
                var tcpCenter = new GplTransform(x, y, z, currentCartesianPosition.Yaw, currentCartesianPosition.Pitch, currentCartesianPosition.Roll);
                var kinematicCenter = kinematicService.AddKinematicCartesianOffset(robotDescriptorContext.RobotDescriptor, tcpCenter);

                // This overload also returns an error value.
                if (robotDescriptorContext.ToJointPosition(kinematicCenter, configuration, out var jointPosition, out var err))
                {
                    robotDescriptorContext.RepositionRobot(jointPosition);
                }
                else
                {
                    // The error value is cast to ControllerError, so the translated message names
                    // the solver's actual failure rather than a generic one.
                    throw new InvalidOperationException(TranslateEnumeration((ControllerError)err));
                }
            }
            else
            {
                // Reached only when the current Cartesian position cannot be read.
                throw new InvalidOperationException(TranslateEnumeration(ControllerError.InvalidKinematics));
            }
        }

        private bool IsSurfaceSelected()
        {
            return GetSelectedSurfaces(out _);
        }

        /// <summary>
        /// Takes a snapshot of the SurfaceSelection entries as an array and returns true when at
        /// least one exists.
        /// </summary>
        private bool GetSelectedSurfaces(out SurfaceSelection[] surfaces)
        {
            surfaces = VisualizerContext.VisualizerProperties.Scene.Selections.OfType<SurfaceSelection>().ToArray();
            return surfaces.Length > 0;
        }
    }
}

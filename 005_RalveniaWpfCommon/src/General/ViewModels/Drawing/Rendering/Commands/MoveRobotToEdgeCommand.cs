/*
 * Moves the robot model to the average centroid of the selected edges while keeping the tool's
 * current orientation. The command is available when at least one edge is selected, no connection
 * exists, the robot descriptor is valid and no background operation is running. Execution averages
 * the edge centroids into one position and takes yaw, pitch and roll from the current Cartesian
 * pose. It applies the kinematic Cartesian offset, converts the result to joints using the current
 * robot configuration and repositions the robot. If the pose or the joint conversion fails, the
 * error is translated and shown through the notification service.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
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
    /// 'Move Robot To Edge' command - Moves the robot to the center of the selected edges, keeping the current tool orientation
    /// </summary>
    public class MoveRobotToEdgeCommand : VisualizerCommandBase
    {
        readonly IKinematicService      kinematicService;
        readonly INotificationService   notificationService;
        readonly IRobotDescriptorContext  robotDescriptorContext;
        readonly ConnectionManager      connectionManager;

        /// <summary>
        /// Initializes the <see cref="MoveRobotToEdgeCommand"/>
        /// </summary>
        public MoveRobotToEdgeCommand(ILogService              logService,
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
            ImageName   = "iconshock/visualizer_move_edge.png";
            Description = Translate("CALVOBEX_VisualizerControl_MoveRobotToEdge");
            ShortName   = Translate("CALVOBEX_VisualizerControl_MoveRobotToEdge_ShortName");
        }

        protected override void OnCheckAvailability()
        {
            IsAvailable = connectionManager.IsConnected == false && robotDescriptorContext.IsValid && VisualizerContext.IsBackgroundOperationRunning == false && IsEdgeSelected();
        }

        protected override void OnExecute()
        {
            try
            {
                OnExecuteInternal();
            }
            catch (Exception ex)
            {
                notificationService.DisplayError(ex, true);
            }
        }

        private void OnExecuteInternal()
        {
            if (GetSelectedEdges(out EdgeSelection[] edges) == false)
                return;

            // Only centroid X, Y and Z are averaged; edges centred at (0,0,0) and (10,20,30) give
            // a target of (5,10,15).
            GplTransform[] positions = edges.Select((s)=>s.CentroidPosition).ToArray();
            double        avgX      = positions.Average((s) => s.X);
            double        avgY      = positions.Average((s) => s.Y);
            double        avgZ      = positions.Average((s) => s.Z);

            // Get current tool tcp, we will need to maintain orientation...
            GplTransform currentCartesianPosition;
            // The current pose supplies the orientation to keep, and the current configuration is
            // reused so the joint solution stays in the same arm configuration.
            bool rc = robotDescriptorContext.GetCurrentCartesianPosition(out currentCartesianPosition);
            int Cfg = robotDescriptorContext.RobotConfiguration;



            // The edges are deselected before the move is attempted, so they stay deselected even
            // when the conversion below throws.
            VisualizerContext.VisualizerProperties.Scene.RemoveSelection(edges);

            if (rc)
            {
                GplTransform centerT = new GplTransform(avgX, avgY, avgZ, currentCartesianPosition.Yaw, currentCartesianPosition.Pitch, currentCartesianPosition.Roll);
                // The target pose is passed through AddKinematicCartesianOffset with the robot
                // descriptor before it is converted to joints.
                GplTransform center  = kinematicService.AddKinematicCartesianOffset(robotDescriptorContext.RobotDescriptor, centerT); 

                if (robotDescriptorContext.ToJointPosition(center, Cfg, out GplJointPosition joint, out int status))
                {
                    robotDescriptorContext.RepositionRobot(joint);
                }
                else
                {
                    // The status from the failed joint conversion is cast to ControllerError so
                    // the user sees its translated message.
                    throw new InvalidOperationException(TranslateEnumeration((ControllerError)status));
                }
            }
            else
            {
                // A missing current pose is reported with the out-of-work-space controller error.
                throw new InvalidOperationException(TranslateEnumeration((ControllerError)InfoControllerError.CartRejectOutOfWork));
            }
        }

        private bool IsEdgeSelected()
        {
            return GetSelectedEdges(out EdgeSelection[] _);
        }

        private bool GetSelectedEdges(out EdgeSelection[] edges)
        {
            edges = VisualizerContext.VisualizerProperties.Scene.Selections.OfType<EdgeSelection>().ToArray();
            // Any non-empty set of edge selections qualifies, so a single edge moves the robot to
            // that edge's own centroid.
            return edges.Length > 0;
        }
    }
}

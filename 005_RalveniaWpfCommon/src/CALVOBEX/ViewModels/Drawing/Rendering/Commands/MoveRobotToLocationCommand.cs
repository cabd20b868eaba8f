/*
 * Moves the robot model to the single robot location selected in the visualizer scene. The command
 * is available only when there is no controller connection, the robot descriptor is valid and
 * exactly one location visual is selected. Execution reads the location's LocationData and takes
 * one of two paths. A joint location is checked by converting it to cartesian and back, then
 * applied as stored. A cartesian location is resolved through LocationTeachUtils and converted to
 * joints with its stored configuration. Any failure, including a failed conversion, ends as an
 * error shown by the notification service.
 */
using System;
using System.Linq;
using Ralvenia.Common.Communication;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Drawing.Primitives.Geometry.Instances;
using Ralvenia.Common.Communication.Drawing.References;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Diagnostics;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Drawing.Primitives.Geometry;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Notification;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands
{
    /// <summary>
    /// Moves robot to location.
    /// </summary>
    public class MoveRobotToLocationCommand : VisualizerCommandBase
    {
        #region Private Fields

        /// <summary>
        /// Shows exceptions raised during execution.
        /// </summary>
        private readonly INotificationService notificationService;
        /// <summary>
        /// Supplies the validity check, the kinematic conversions and the robot move.
        /// </summary>
        private readonly IRobotDescriptorContext robotDescriptorContext;
        /// <summary>
        /// Supplies the project data used to resolve cartesian locations.
        /// </summary>
        private readonly GpoDataManager gpoDataManager;
        /// <summary>
        /// Used only for availability: the command is disabled while connected.
        /// </summary>
        private readonly ConnectionManager connectionManager;

        #endregion

        #region Construction       

        /// <summary>
        /// Creates a new <see cref="MoveRobotToLocationCommand"/> instance.
        /// </summary>
        public MoveRobotToLocationCommand(Ralvenia.Common.Core.Logging.ILogService logService, Ralvenia.Common.Core.Language.ILanguageService languageService, INotificationService notificationService, IVisualizerService visualizerService, IRobotDescriptorContext robotDescriptorContext, GpoDataManager gpoDataManager, ConnectionManager connectionManager)
            : base(logService, languageService, visualizerService)
        {
            this.notificationService = notificationService;
            this.robotDescriptorContext = robotDescriptorContext;
            this.gpoDataManager = gpoDataManager;
            this.connectionManager = connectionManager;

            ImageName = "iconshock/visualizer_move_robot.png";
            Description = Translate("CALVOBEX_VisualizerControl_MoveRobotToLocation");
            ShortName = Translate("CALVOBEX_VisualizerControl_MoveRobotToLocation_ShortName");
        }

        #endregion

        #region Protected Methods

        protected override void OnCheckAvailability()
        {
            // Example: a connected controller, or two selected locations, makes this false.
            IsAvailable = !connectionManager.IsConnected && robotDescriptorContext.IsValid && IsLocationSelected();
        }

        /// <summary>
        /// Catches everything from OnExecuteInternal, including the InvalidOperationException it
        /// throws when a conversion fails, so failures reach the user as an error display and do
        /// not propagate.
        /// </summary>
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

        #endregion

        #region Private Methods

        private void OnExecuteInternal()
        {
            // Has a suitable selection?
            if (!GetSelectedLocation(out RobotLocationVisualObject locationVisualObject))
            {
                // No single selected location: the method returns quietly, with no error.
                return;
            }

            // Update robot location
            var locationData = locationVisualObject.LocationLink.ProjectData as LocationData;
            // ProjectData of any other type also ends the command quietly.
            if (locationData == null)
            {
                return;
            }

            // Stays false if any step of the chosen branch fails, and decides whether the error is
            // thrown at the end.
            bool updatedRobot;
            if (locationData.Type == LocationType.JointLocation)
            {
                // Convert to cartesian position
                updatedRobot = robotDescriptorContext.ToCartesianPosition(locationData.JointPosition, out GplTransform cartesianPosition);
                // The round trip only gates the move. The jointPosition it produces is not used;
                // the robot is moved to the stored JointPosition.
                if (updatedRobot)
                {
                    // Convert back to joint position
                    updatedRobot = robotDescriptorContext.ToJointPosition(cartesianPosition, out GplJointPosition jointPosition);
                    if (updatedRobot)
                    {
                        //Reposition the robot.
                        //Note that when moving to a location, we do not want to auto adjust the turn numbers. We want to use the ones that were stored in the location, so we do not auto adjust for turns for either path or location.
                        robotDescriptorContext.RepositionRobot(locationData.JointPosition);
                    }
                }
            }
            else
            {
                // Convert to cartesian position
                LocationTeachUtils locationTeachUtils = new LocationTeachUtils(gpoDataManager.GetProjectData(locationVisualObject.LocationLink.Project, locationVisualObject.LocationLink.File));
                // Resolves the location within the project data for the location's project and
                // file. Any status other than Ok counts as failure, and cartesianPosition is then
                // ignored.
                updatedRobot = locationTeachUtils.ResolvePosition(locationData, out var cartesianPosition) == LocationTeachStatus.Ok;
                // The inverse conversion uses locationData.Config, so the joint solution follows
                // the configuration stored with the location.
                if (updatedRobot)
                {
                    // Convert back to joint position
                    updatedRobot = robotDescriptorContext.ToJointPosition(cartesianPosition, locationData.Config, out var jointPosition);
                    if (updatedRobot)
                    {
                        //Reposition the robot
                        robotDescriptorContext.RepositionRobot(jointPosition);
                    }
                }
            }

            // Clear selection
            locationVisualObject.IsSelected = false;

            // Notify if failed to update robot
            if (!updatedRobot)
            {
                // The selection is cleared above even on failure, so the location must be selected
                // again to retry. The message is the translated ControllerError value.
                throw new InvalidOperationException(TranslateEnumeration(ControllerError.GplTransformInitializationFailed));
            }
        }

        /// <summary>
        /// Availability uses the same selection rule as execution.
        /// </summary>
        private bool IsLocationSelected() => GetSelectedLocation(out _);

        /// <summary>
        /// Ignores non-location objects in the selection. Example: one location plus other objects
        /// selected returns that location; two locations return null and false.
        /// </summary>
        private bool GetSelectedLocation(out RobotLocationVisualObject locationVisualObject)
        {
            // Any locations?
            var locationVisualObjects = VisualizerService.Scene.SelectedVisualObjects
                .Where(vo => vo is RobotLocationVisualObject)
                .Cast<RobotLocationVisualObject>()
                .ToArray();

            // Use only if a single selection
            locationVisualObject = locationVisualObjects.Length == 1 ? locationVisualObjects.First() : null;

            // Return true if suitable
            return locationVisualObject != null;
        }

        #endregion
    }
}

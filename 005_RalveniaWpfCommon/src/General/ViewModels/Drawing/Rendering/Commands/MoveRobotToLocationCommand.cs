/*
 * Visualizer command that repositions the robot through the robot descriptor context to a single
 * selected robot location. It is offered only while no connection is open, the descriptor is
 * valid, no background visualizer operation is running and exactly one location object is
 * selected. Joint-angle locations are range-checked and applied directly; other locations are
 * resolved to a transform through the project data and then converted to joint positions. Any
 * failure is thrown as an exception carrying a translated controller error and is shown by the
 * notification service.
 */
using System;
using System.Linq;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Drawing.References;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Visualization;
using Ralvenia.Wpf.Common.Resources.Visualization.Selection;
using Ralvenia.Common.Core.Drawing;

namespace Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Commands
{
	public class MoveRobotToLocationCommand : VisualizerCommandBase
	{
		private readonly INotificationService notificationService;
		private readonly IRobotDescriptorContext robotDescriptorContext;
		private readonly GpoDataManager gpoDataManager;
		private readonly ConnectionManager connectionManager;

		public MoveRobotToLocationCommand(ILogService logService, ILanguageService languageService, INotificationService notificationService,
				IVisualizerContext visualizerContext, IRobotDescriptorContext robotDescriptorContext, GpoDataManager gpoDataManager,
				ConnectionManager connectionManager)
			: base(logService, languageService, visualizerContext)
		{
			this.notificationService = notificationService;
			this.robotDescriptorContext = robotDescriptorContext;
			this.gpoDataManager = gpoDataManager;
			this.connectionManager = connectionManager;

			ImageName = @"iconshock/visualizer_move_robot.png";
			Description = Translate("CALVOBEX_VisualizerControl_MoveRobotToLocation");
			ShortName = Translate("CALVOBEX_VisualizerControl_MoveRobotToLocation_ShortName");
		}

		protected override void OnCheckAvailability()
		{
			IsAvailable = !connectionManager.IsConnected && robotDescriptorContext.IsValid && !VisualizerContext.IsBackgroundOperationRunning &&
				IsLocationSelected();
		}

		protected override void OnExecute()
		{
			// Exceptions from the move, including the ones thrown deliberately below, become an
			// error notification instead of reaching the caller.
			try
			{
				OnExecuteInternal();
			}
			catch(Exception exception)
			{
				notificationService.DisplayError(exception, true);
			}
		}

		private void OnExecuteInternal()
		{
			RobotLocationVisualObject locationVisualObject;

			if(GetSelectedLocation(out locationVisualObject) == false)
			{
				return;
			}

			LocationData locationData = locationVisualObject.LocationLink.LocationData;
			if(locationData == null)
			{
				return;
			}

			// Deselection happens even if the move then fails, because it comes before every check
			// that can throw.
			VisualizerContext.VisualizerProperties.Scene.RemoveSelection(locationVisualObject);

			if(locationData.Type == LocationType.Angles)
			{
				string messages;
				int errorIndex;

				// The messages text from the range check is appended in parentheses after the
				// translated NOT_IN_RANGE text.
				if(robotDescriptorContext.IsInRange(locationData.JointPosition, out errorIndex, out messages))
				{
					robotDescriptorContext.RepositionRobot(locationData.JointPosition);
				}
				else
				{
					throw new InvalidOperationException($"{TranslateEnumeration(ControllerError.NOT_IN_RANGE)} ({messages})");
				}
			}
			else
			{
				// Project data is looked up by the project and file the location link points to,
				// so the position is resolved in that file's context.
				LocationTeachUtils locationDataUtils = new LocationTeachUtils(gpoDataManager.GetProjectData(locationVisualObject.LocationLink.Project, locationVisualObject.LocationLink.File));

				GplTransform position;
				if(locationDataUtils.ResolvePosition(locationData, out position) == LocationTeachStatus.Success)
				{
					GplJointPosition jointPosition;
					int errorIndex;
					if(robotDescriptorContext.ToJointPosition(position, locationData.Config, out jointPosition, out errorIndex))
					{
						robotDescriptorContext.RepositionRobot(jointPosition);
					}
					else
					{
						// Here the index returned by the conversion is cast directly to a
						// ControllerError to build the message.
						throw new InvalidOperationException(TranslateEnumeration((ControllerError)errorIndex));
					}
				}
				else
				{
					throw new InvalidOperationException(TranslateEnumeration(ControllerError.INV_DISP_LOC));
				}
			}
		}

		private bool IsLocationSelected()
		{
			RobotLocationVisualObject robotLocationVisualObject;
			return GetSelectedLocation(out robotLocationVisualObject);
		}
		private bool GetSelectedLocation(out RobotLocationVisualObject locationVisualObject)
		{
			locationVisualObject = null;

			// Selections are reduced to their distinct visual objects, so several selections on
			// one object count as one. The result is non-null only when exactly one object is
			// selected and it is a RobotLocationVisualObject.
			var robotLocationVisuals = VisualizerContext.VisualizerProperties.Scene.Selections.OfType<ObjectSelection>().ToArray()
				.Select(os => os.VisualObject).Distinct().ToArray();

			if(robotLocationVisuals.Length == 1)
			{
				locationVisualObject = robotLocationVisuals.First() as RobotLocationVisualObject;
			}

			return locationVisualObject != null;
		}
	}
}

/*
 * Adds a named robot location, taken from the robot's current pose, to the active project and
 * links it into the project's scene so it can be drawn. The project comes from a delegate at run
 * time. The code finds the first Scene file and the first Object file, asks the user for a
 * location type and name, and builds a LocationData from the robot context. It references both
 * files through their data managers, saves the location into the object file, then saves a
 * location link into the scene file. Both files are dereferenced in a finally block.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Drawing.References;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Visualization;
using System;
using System.Linq;

namespace Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Commands
{
    /// <summary>
    /// 'Add Robot Location' command
    /// </summary>
    public class AddRobotLocationCommand : VisualizerCommandBase
    {
        readonly INotificationService      notificationService;
        readonly IRobotDescriptorContext   robotDescriptorContext;
        readonly IGDSPromptService         calvoBexPromptService;
        readonly GpoDataManager            gpoDataManager;
        readonly VisualDisplayDataManager  visualDisplayDataManager;
        readonly Func<GplProject>          visualizerProjectHelper;


        /// <summary>
        /// Initializes the <see cref="AddRobotLocationCommand"/>
        /// </summary>
        public AddRobotLocationCommand(ILogService              logService,
                                       ILanguageService         languageService,
                                       INotificationService     notificationService,
                                       IVisualizerContext       visualizerContext,
                                       IRobotDescriptorContext  robotDescriptorContext,
                                       IGDSPromptService        calvoBexPromptService,
                                       GpoDataManager           gpoDataManager,
                                       VisualDisplayDataManager visualDisplayDataManager,
                                       Func<GplProject>         visualizerProjectHelper) : base(logService, languageService, visualizerContext)
        {
            this.notificationService      = notificationService;
            this.robotDescriptorContext   = robotDescriptorContext;
            this.calvoBexPromptService         = calvoBexPromptService;
            this.gpoDataManager           = gpoDataManager;
            this.visualDisplayDataManager = visualDisplayDataManager;
            this.visualizerProjectHelper  = visualizerProjectHelper;

            // Image path and translated text that the visualizer shows for this command.
            ImageName   = "iconshock/visualizer_add_robot_location.png";
            Description = Translate("CALVOBEX_VisualizerControl_AddRobotLocationCommand");
            ShortName   = Translate("CALVOBEX_VisualizerControl_AddRobotLocationCommand_ShortName");
        }


        /// <summary>
        /// The command is offered only when a display is active, the robot descriptor is valid and
        /// no background operation (such as trajectory playback) is running.
        /// </summary>
        protected override void OnCheckAvailability()
        {
            IsAvailable = (VisualizerContext.ActiveDisplay != null && robotDescriptorContext.IsValid && !VisualizerContext.IsBackgroundOperationRunning);
        }

        /// <summary>
        /// Any exception from the add sequence, including file I/O errors, is reported through the
        /// notification service rather than passed on to the caller.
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

        private void OnExecuteInternal()
        {
            // The project is resolved on each execution, so the command follows whichever project
            // is current; a null project ends the command silently.
            GplProject project = visualizerProjectHelper();
            if (project == null)
                return;

            // A project with no Scene file ends silently; a missing Object file is reported to the
            // user below, because it is the file that will receive the location.
            GplFile displayFile = project.Files.FirstOrDefault((f) => f.Kind == GplFileType.Scene);
            if (displayFile == null)
                return;

            GplFile objFile = project.Files.FirstOrDefault((f) => f.Kind == GplFileType.Object);
            if (objFile == null)
            {
                calvoBexPromptService.NotifyMissingObjectFile(project.Name);
                return;
            }

            // A false result means the user cancelled the configuration dialog, so nothing is
            // created.
            if (calvoBexPromptService.ShowLocationConfigurationUI(project, out LocationType locationType, out string name) == false)
            {
                return;
            }

            LocationData locationData = new LocationData(objFile.Name);
            locationData.Type = locationType;
            // Angles stores a copy of the current joint position; any other type stores the
            // current Cartesian transform from the robot context.
            if (locationData.Type == LocationType.Angles)
            {
                locationData.JointPosition = new GplJointPosition(robotDescriptorContext.RobotPosition);
            }
            else
            {
                robotDescriptorContext.GetCurrentCartesianPosition(out GplTransform transform);
                locationData.CartesianLocation = transform;
            }
            locationData.Name = name;

            try
            {
                // Both files are referenced before their data is read or written and released in
                // the finally block, which also runs on the duplicate-name return.
                gpoDataManager.ReferenceFile(project, objFile);
                visualDisplayDataManager.ReferenceFile(project, displayFile);

                // Names are compared case-insensitively, so "Pick1" is rejected when "pick1"
                // already exists in the object file.
                if (gpoDataManager.GetProjectData(project, objFile).Any((pd) => string.Compare(pd.Name, locationData.Name, true) == 0))
                {
                    calvoBexPromptService.NotifyVariableExists(project, locationData.Name);
                    return;
                }
                // The object file is saved before the scene link is created; if linking or saving
                // the scene then fails, the location stays saved in the object file without a
                // link.
                gpoDataManager.AddData(project, objFile, locationData);
                gpoDataManager.SaveFile(project, objFile);


                VisualProjectDataLinkLocation link = new VisualProjectDataLinkLocation();
                link.LocationData = locationData;
                link.Project = project;
                link.File = objFile;
                visualDisplayDataManager.AddProjectDataLink(project, displayFile, new VisualProjectDataLinkBase[] { link });
                visualDisplayDataManager.SaveFile(project, displayFile);
            }
            finally
            {
                gpoDataManager.DereferenceFile(project, objFile);
                visualDisplayDataManager.DereferenceFile(project, displayFile);
            }
        }
    }
}

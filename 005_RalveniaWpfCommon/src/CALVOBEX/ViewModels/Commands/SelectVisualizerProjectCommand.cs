/*
 * Lets the user pick a project that has a scene file for the visualizer, then applies the choice
 * on a background thread. OnBeforeExecution shows the selection prompt and stores the chosen
 * project and its first scene file in fields. OnExecute reads those fields and first refreshes the
 * project's cache if it is invalid. The static SelectVisualizerProject then compares the robot
 * descriptor saved in the scene file, when the file says to use one, with the first connected
 * robot. It calls one of two caller-supplied helpers depending on whether the two descriptors are
 * equivalent.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    public class SelectVisualizerProjectCommand : BackgroundCommandBase
    {
        private readonly IWorkingSource workingSource;

        private readonly IGDSPromptService promptService;
        private readonly ConnectionManager connectionManager;
        private readonly ProjectManager projectManager;
        private readonly VisualDisplayDataManager visualDisplayDataManager;

        /// <summary>
        /// Called with the project and scene file when the project is judged compatible.
        /// </summary>
        private readonly Action<GplProject, GplFile> setVisualizerProjectHelper;
        /// <summary>
        /// Called instead when the scene's stored robot descriptor is not equivalent to the
        /// connected one.
        /// </summary>
        private readonly Action<GplProject, GplFile> incompatibleProjectSelectedHelper;

        /// <summary>
        /// Written in OnBeforeExecution and copied to locals in OnExecute, so that execution works
        /// on one consistent pair of values.
        /// </summary>
        private GplProject projectToSelect;
        private GplFile fileToSelect;

        public SelectVisualizerProjectCommand(
            ILogService logService,
            IWorkingSource workingSource,
            IGDSPromptService promptService,
            ConnectionManager connectionManager,
            ProjectManager projectManager,
            VisualDisplayDataManager visualDisplayDataManager,
            Action<GplProject, GplFile> setVisualizerProjectHelper,
            Action<GplProject, GplFile> incompatibleProjectSelectedHelper
            )
            : base(logService)
        {
            this.workingSource = workingSource;

            this.promptService = promptService;
            this.projectManager = projectManager;
            this.connectionManager = connectionManager;
            this.visualDisplayDataManager = visualDisplayDataManager;

            this.setVisualizerProjectHelper = setVisualizerProjectHelper;
            this.incompatibleProjectSelectedHelper = incompatibleProjectSelectedHelper;
        }

        protected override bool OnBeforeExecution()
        {
            GplProject selectedProject;
            if (!promptService.ShowSceneProjectSelectionUI(out selectedProject))
            {
                return false;
            }

            projectToSelect = selectedProject;
            fileToSelect = selectedProject.Files.FirstOrDefault(f => f.Kind == GplFileType.Scene);

            // A project without a scene file cancels execution.
            return projectToSelect != null && fileToSelect != null;
        }

        protected override bool OnCanExecute()
        {
            return !workingSource.IsRunning;
        }

        protected override void OnExecute()
        {
            GplProject projectToSelectLocal = projectToSelect;
            GplFile fileToSelectLocal = fileToSelect;
            if (projectToSelectLocal == null || fileToSelectLocal == null)
            {
                return;
            }

            // A stale cache is refreshed before the scene file is inspected, with 20000 passed as
            // the limit.
            if (!projectToSelectLocal.IsCacheValid)
            {
                projectManager.UpdateCache(projectToSelectLocal, 20000);
            }

            SelectVisualizerProject(
                connectionManager,
                visualDisplayDataManager, 
                projectToSelectLocal,
                fileToSelectLocal,
                setVisualizerProjectHelper,
                incompatibleProjectSelectedHelper);
        }

        /// <summary>
        /// Static, so it uses only its arguments and no state of the command.
        /// </summary>
        public static void SelectVisualizerProject(
            ConnectionManager connectionManager,
            VisualDisplayDataManager visualDisplayDataManager,
            GplProject project,
            GplFile file,
            Action<GplProject, GplFile> setVisualizerProjectHelper,
            Action<GplProject, GplFile> incompatibleProjectSelectedHelper)
        {
            // Starts as compatible. With no connection, no descriptor, or a scene file that does
            // not use a descriptor context, the set helper runs.
            bool projectIsCompatibleWithConnectedRobot = true;
            RobotDescriptor connectedRobotDescriptor = connectionManager.IsConnected ? connectionManager.RobotDescriptors.FirstOrDefault() : null;

            if (connectedRobotDescriptor != null)
            {
                // The file is referenced only for the two reads below and is dereferenced right
                // after them.
                visualDisplayDataManager.ReferenceFile(project, file);

                if (visualDisplayDataManager.GetUseDescriptorContext(project, file))
                {
                    // Compatibility then rests only on RobotDescriptor.IsEquivalent applied to the
                    // stored descriptor and the connected one.
                    projectIsCompatibleWithConnectedRobot = RobotDescriptor.IsEquivalent(visualDisplayDataManager.GetRobotDescriptorContext(project, file).RobotDescriptor, connectedRobotDescriptor);
                }

                visualDisplayDataManager.DereferenceFile(project, file);
            }

            if (projectIsCompatibleWithConnectedRobot)
            {
                setVisualizerProjectHelper(project, file);
            }
            else
            {
                incompatibleProjectSelectedHelper(project, file);
            }
        }
    }
}

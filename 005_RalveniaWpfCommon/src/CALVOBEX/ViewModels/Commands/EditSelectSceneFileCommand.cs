/*
 * Opens the currently selected scene file and makes it the visualizer's project. The selection is
 * read through delegates on every call, so the command follows the caller's current selection
 * instead of holding a copy. Opening and the visualizer change are passed to the caller through
 * callbacks. The visualizer selection itself is delegated to SelectVisualizerProjectCommand,
 * together with helpers for the compatible and incompatible outcomes.
 */
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    public class EditSelectSceneFileCommand : BackgroundCommandBase
    {
        private readonly ConnectionManager connectionManager;
        private readonly ProjectManager projectManager;
        private readonly VisualDisplayDataManager visualDisplayDataManager;
        private readonly IWorkingSource workingSource;
        /// <summary>
        /// These getters may return null, and both CanExecute and Execute check for that.
        /// </summary>
        private readonly Func<GplProject> getSelectedProject;
        private readonly Func<GplFile> getSelectedFile;
        /// <summary>
        /// The openAction callback handles opening the file. The other two callbacks are passed on
        /// unchanged to SelectVisualizerProject.
        /// </summary>
        private readonly Action<GplProject, GplFile> openAction;
        private readonly Action<GplProject, GplFile> setVisualizerProjectHelper;
        private readonly Action<GplProject, GplFile> incompatibleProjectSelectedHelper;


        public EditSelectSceneFileCommand(ILogService logService, 
            ConnectionManager connectionManager,
            ProjectManager projectManager,
            VisualDisplayDataManager visualDisplayDataManager,
            IWorkingSource workingSource,
            Func<GplProject> getSelectedProject, 
            Func<GplFile> getSelectedFile,
            Action<GplProject, GplFile> openAction,
            Action<GplProject, GplFile> setVisualizerProjectHelper,
            Action<GplProject, GplFile> incompatibleProjectSelectedHelper) : base(logService)
        {
            this.connectionManager = connectionManager;
            this.projectManager = projectManager;
            this.visualDisplayDataManager = visualDisplayDataManager;
            this.workingSource = workingSource;
            this.getSelectedProject = getSelectedProject;
            this.getSelectedFile = getSelectedFile;
            this.openAction = openAction;
            this.setVisualizerProjectHelper = setVisualizerProjectHelper;
            this.incompatibleProjectSelectedHelper = incompatibleProjectSelectedHelper;
        }

        protected override bool OnCanExecute()
        {
            var selectedFile = getSelectedFile();
            var selectedProject = getSelectedProject();
            // The command is enabled only for a Scene file with a project selected and nothing
            // running.
            return !workingSource.IsRunning && selectedProject is not null && selectedFile is not null && selectedFile.Kind == GplFileType.Scene;
        }

        protected override void OnExecute()
        {
            var selectedProject = getSelectedProject();
            var selectedFile = getSelectedFile();
            // The selection is read again and checked again because it may have changed after
            // CanExecute. Unlike CanExecute, this check does not consult the working source.
            if (selectedProject is null || selectedFile is null || selectedFile.Kind != GplFileType.Scene)
            {
                return;
            }

            // The project's cache is refreshed first when it is not valid. The result of
            // UpdateCache is discarded, and execution continues whatever it returns.
            if (!selectedProject.IsCacheValid)
            {
                var _ = projectManager.UpdateCache(selectedProject, 20000);
            }

            // The file is opened before the visualizer project is selected, so the selection step
            // runs after openAction has finished.
            openAction(selectedProject, selectedFile);
            SelectVisualizerProjectCommand.SelectVisualizerProject(connectionManager, visualDisplayDataManager, selectedProject, selectedFile, 
                setVisualizerProjectHelper, incompatibleProjectSelectedHelper);
        }
    }
}

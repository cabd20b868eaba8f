/*
 * Saves the selected project. OnBeforeExecution passes each of its files to saveProjectFileHelper
 * and turns save mode on through saveModeChangedHelper. OnExecute calls SaveProject, waits for
 * ProjectManager's background work, and turns save mode off in a finally block, so it goes off
 * even when the save throws.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class SaveProjectCommand : BackgroundCommandBase
    {
        public SaveProjectCommand(ILogService logService, ProjectManager projectManager, IWorkingSource workingSource, Func<GplProject> getSelectedProject, Action<GplProject, GplFile> saveProjectFileHelper, Action<bool> saveModeChangedHelper) : base(logService)
        {
            this.projectManager = projectManager;
            this.workingSource = workingSource;
            this.getSelectedProject = getSelectedProject;
            this.saveProjectFileHelper = saveProjectFileHelper;
            this.saveModeChangedHelper = saveModeChangedHelper;
        }

        private readonly ProjectManager projectManager;
        private readonly IWorkingSource workingSource;
        private readonly Func<GplProject> getSelectedProject;
        private readonly Action<GplProject, GplFile> saveProjectFileHelper;
        private readonly Action<bool> saveModeChangedHelper;

        protected override bool OnCanExecute()
        {
            var selectedProject = this.getSelectedProject();
            // The command is on only for a selected project with unsaved changes, while the
            // working source is not running.
            return !this.workingSource.IsRunning && selectedProject != null && selectedProject.IsModified;
        }

        protected override bool OnBeforeExecution()
        {
            var project = this.getSelectedProject();
            if (project is null)
            {
                // Returning false here comes before save mode is turned on, so no file has been
                // passed to the helper.
                return false;
            }

            foreach (var file in project.Files)
            {
                this.saveProjectFileHelper(project, file);
            }

            this.saveModeChangedHelper(true);

            return true;
        }

        protected override void OnExecute()
        {
            // The project is read again rather than stored. If the selection has become empty
            // since OnBeforeExecution, the method returns before the try block, so this call does
            // not turn save mode off.
            var project = this.getSelectedProject();
            if (project is null)
            {
                return;
            }

            try
            {
                this.projectManager.SaveProject(project);

                // The wait for ProjectManager's background work is bounded by the 10000 argument.
                // Save mode is turned off only after that wait.
                this.Wait(() => !this.projectManager.IsBackgroundExecuting, 10000);
            }
            finally
            {
                this.saveModeChangedHelper(false);
            }
        }
    }
}

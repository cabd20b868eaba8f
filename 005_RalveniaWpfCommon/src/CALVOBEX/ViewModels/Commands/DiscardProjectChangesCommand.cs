/*
 * Discards the unsaved changes of the selected project. OnBeforeExecution asks the user to confirm
 * and, only if confirmed, closes all of the project's files. OnExecute clears and then rebuilds
 * ProjectManager's cache for the project, waiting for its background work after each step. It then
 * makes each active GPO, code and visual display file, through that file's data manager, discard
 * its changes. Unlike DeleteProjectCommand, this command reads the project from getSelectedProject
 * in each step instead of storing it.
 */
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class DiscardProjectChangesCommand : BackgroundCommandBase
    {
        public DiscardProjectChangesCommand(ILogService logService, IGDSPromptService calvoBexPromptService, ProjectManager projectManager, GpoDataManager gpoDataManager, GplProgramFileManager gplProgramFileManager,
            VisualDisplayDataManager visualDisplayDataManager, IWorkingSource workingSource, Func<GplProject> getSelectedProject, Action<GplProject, GplFile> closeFileHelper) : base(logService)
        {
            this.calvoBexPromptService = calvoBexPromptService;
            this.projectManager = projectManager;
            this.gpoDataManager = gpoDataManager;
            this.gplProgramFileManager = gplProgramFileManager;
            this.visualDisplayDataManager = visualDisplayDataManager;
            this.workingSource = workingSource;
            this.getSelectedProject = getSelectedProject;
            this.closeFileHelper = closeFileHelper;
        }

        private readonly IGDSPromptService calvoBexPromptService;
        private readonly ProjectManager projectManager;
        private readonly GpoDataManager gpoDataManager;
        private readonly GplProgramFileManager gplProgramFileManager;
        private readonly VisualDisplayDataManager visualDisplayDataManager;
        private readonly IWorkingSource workingSource;
        private readonly Func<GplProject> getSelectedProject;
        private readonly Action<GplProject, GplFile> closeFileHelper;

        protected override bool OnCanExecute()
        {
            var selectedProject = this.getSelectedProject();
            // The command is on only for a selected project that has unsaved changes, and only
            // when the working source is not running.
            return !this.workingSource.IsRunning && selectedProject != null && selectedProject.IsModified;
        }
        protected override bool OnBeforeExecution()
        {
            var project = this.getSelectedProject();
            if (project is null)
            {
                return false;
            }

            // The answer decides whether files are closed and is also the return value, so a
            // refusal closes nothing.
            var userConfirm =
                this.calvoBexPromptService.ConfirmProjectDiscard(project);

            if (userConfirm)
            {
                foreach (var file in project.Files)
                {
                    this.closeFileHelper(project, file);
                }
            }

            return userConfirm;
        }
        protected override void OnExecute()
        {
            // The project is read again here, not carried over from OnBeforeExecution. If the
            // selection is now empty, nothing is done.
            var project = this.getSelectedProject();
            if (project is null)
            {
                return;
            }
            // clear the cache for the selected project
            this.projectManager.ClearCache(project);
            // Each wait lets ProjectManager's background work end before the next step starts, so
            // the cache rebuild does not overlap the clear. This wait is bounded by 10000.
            this.Wait(() => !this.projectManager.IsBackgroundExecuting, 10000);

            // update the cache
            this.projectManager.UpdateCache(project, 20000);
            this.Wait(() => !this.projectManager.IsBackgroundExecuting, 10000);

            // fix GPO, GPL and GDI file information for discarded project
            foreach (var file in project.Files.Where(f => f.Kind == GplFileType.Gpo).ToArray())
            {
                // Each active file gets ReferenceFile before DiscardChanges and DereferenceFile
                // right after, so every reference taken here is paired with a release.
                if (this.gpoDataManager.IsActive(project, file))
                {
                    this.gpoDataManager.ReferenceFile(project, file);
                    this.gpoDataManager.DiscardChanges(project, file);
                    this.gpoDataManager.DereferenceFile(project, file);
                }
            }
            foreach (var file in project.Files.Where(f => f.Kind == GplFileType.Code).ToArray())
            {
                // Code files follow the same reference, discard, dereference order through
                // gplProgramFileManager.
                if (this.gplProgramFileManager.IsActive(project, file))
                {
                    this.gplProgramFileManager.ReferenceFile(project, file);
                    this.gplProgramFileManager.DiscardChanges(project, file);
                    this.gplProgramFileManager.DereferenceFile(project, file);
                }
            }
            // Visual display files are handled last in the same way. ToArray takes a copy of the
            // filtered list before the loop, as in the two loops above.
            foreach (var file in project.Files.Where(f => f.Kind == GplFileType.VisualDisplay).ToArray())
            {
                if (this.visualDisplayDataManager.IsActive(project, file))
                {
                    this.visualDisplayDataManager.ReferenceFile(project, file);
                    this.visualDisplayDataManager.DiscardChanges(project, file);
                    this.visualDisplayDataManager.DereferenceFile(project, file);
                }
            }
        }
    }
}

/*
 * Saves a modified execution project and then asks the ExecutionManager to compile it. The project
 * is fetched afresh through getExecutionProject in each step, so each step rechecks for null.
 * OnBeforeExecution asks the user before saving a modified project and raises the save-mode flag
 * through saveModeChangedHelper(true). OnExecute lowers the flag again in its finally block, so
 * the two helpers act as a pair around the operation.
 */
using System;

using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    /// <summary>
    /// Dynamic Command
    /// </summary>
    internal class CompileProjectCommand : BackgroundCommandBase
    {
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly ProjectManager projectManager;
        private readonly ExecutionManager executionManager;
        private readonly IWorkingSource workingSource;
        /// <summary>
        /// Called on every check rather than cached, so the command follows whichever project is
        /// current when it runs.
        /// </summary>
        private readonly Func<GplProject> getExecutionProject;
        private readonly Action<GplProject, GplFile> saveProjectFileHelper;
        private readonly Action<bool> saveModeChangedHelper;

        public CompileProjectCommand(
            ILogService logService,
            IGDSPromptService calvoBexPromptService,
            ProjectManager projectManager,
            ExecutionManager executionManager,
            IWorkingSource workingSource,
            Func<GplProject> getExecutionProject,
            Action<GplProject, GplFile> saveProjectFileHelper,
            Action<bool> saveModeChangedHelper) : base(logService)
        {
            this.calvoBexPromptService = calvoBexPromptService;
            this.projectManager = projectManager;
            this.executionManager = executionManager;
            this.workingSource = workingSource;
            this.getExecutionProject = getExecutionProject;
            this.saveProjectFileHelper = saveProjectFileHelper;
            this.saveModeChangedHelper = saveModeChangedHelper;
        }

        protected override bool OnCanExecute()
        {
            var project = this.getExecutionProject();

            // Enabled only when nothing else is working, a project exists and the ExecutionManager
            // reports that project idle, so a project that is executing can't be recompiled.
            return !this.workingSource.IsRunning && project != null && this.executionManager.IsProjectIdle(project.Name);
        }

        protected override bool OnBeforeExecution()
        {
            var project = this.getExecutionProject();
            if (project == null)
            {
                return false;
            }

            if (project.IsModified)
            {
                // Declining cancels the operation without saving and without raising the save-mode
                // flag; accepting saves every file of the project through the helper first.
                var save = this.calvoBexPromptService.ConfirmProjectSaveForOperation(project);
                if (save)
                {
                    foreach (var file in project.Files)
                    {
                        this.saveProjectFileHelper(project, file);
                    }

                    this.saveModeChangedHelper(true);
                }

                return save;
            }

            this.saveModeChangedHelper(true);

            return true;
        }

        protected override void OnExecute()
        {
            try
            {
                var project = this.getExecutionProject();
                if (project == null)
                {
                    return;
                }

                if (project.IsModified)
                {
                    this.projectManager.SaveProject(project);
                    // Compiling waits for the background save to finish, with a limit of 15000
                    // passed to WaitCondition.
                    this.WaitCondition(() => !this.projectManager.IsBackgroundExecuting, 15000);
                }

                this.executionManager.CompileProject(project.Name);
            }
            finally
            {
                // Runs even when the project is null or compiling throws, so the save-mode flag
                // raised before execution is lowered again.
                this.saveModeChangedHelper(false);
            }
        }
    }
}

/*
 * Opens the resource manager dialog for the project returned by the selected-project delegate. If
 * the project's cache is marked invalid, execution first asks the project manager to update it and
 * waits until its background work ends. The dialog is then queued onto the WPF application
 * dispatcher. Exceptions thrown by the dialog are caught there and passed to OnErrorDetected.
 */
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class ManageProjectResourcesCommand : BackgroundCommandBase
    {
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly IWorkingSource workingSource;
        private readonly ProjectManager projectManager;
        /// <summary>
        /// Called on every CanExecute check and again at execution, so the project used is the one
        /// selected at that moment.
        /// </summary>
        private readonly Func<GplProject> getSelectedProject;

        public ManageProjectResourcesCommand(
            ILogService logService,
            IGDSPromptService calvoBexPromptService,
            IWorkingSource workingSource,
            ProjectManager projectManager,
            Func<GplProject> getSelectedProject) : base(logService)
        {
            this.calvoBexPromptService = calvoBexPromptService;
            this.projectManager = projectManager;
            this.workingSource = workingSource;
            this.getSelectedProject = getSelectedProject;
        }

        protected override bool OnCanExecute()
        {
            var project = getSelectedProject();
            return !workingSource.IsRunning && project != null;
        }

        protected override void OnExecute()
        {
            var project = getSelectedProject();
            // The selection may have changed since CanExecute, so a null project is checked again
            // here.
            if (project == null) return;
            if(!project.IsCacheValid)
            {
                // The cache update gets 20000 as its own limit, and the wait afterwards uses
                // 10000, so the dialog may open before a slow update has finished.
                projectManager.UpdateCache(project, 20000);
                Wait(() => !projectManager.IsBackgroundExecuting, 10000);
            }

            // The local function captures the project so the queued dialog uses the same project
            // that was checked above.
            void Operation() { EditResources(project); }
            System.Windows.Application.Current.Dispatcher.SafeBeginInvoke(Operation);
        }

        private void EditResources(GplProject project)
        {
            try
            {
                calvoBexPromptService.ShowResourceManagerUI(project);
            }
            catch (Exception e)
            {
                // An exception is reported through the base class handler here because it is
                // raised inside the dispatcher callback, after OnExecute has already returned.
                OnErrorDetected(e);
            }
        }
    }
}

/*
 * Opens the properties editor for the selected project after compiling it. CanExecute blocks the
 * command while background work runs. It also blocks the command when a project held in remote
 * memory is running on the controller. OnExecute compiles first and then queues the dialog on the
 * application dispatcher. Exceptions thrown by the dialog are caught and handed to OnErrorDetected
 * from the base class, so they do not escape the dispatcher callback.
 */
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Compilation;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;
using System.Windows;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class EditProjectPropertiesCommand : BackgroundCommandBase
    {
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly IProjectManagerCompilationHelper projectManagerCompilationHelper;
        private readonly IWorkingSource workingSource;
        private readonly ExecutionManager executionManager;

        private readonly Func<GplProject> getSelectedProject;

        public EditProjectPropertiesCommand(ILogService logService,
                                            IGDSPromptService calvoBexPromptService,
                                            IProjectManagerCompilationHelper projectManagerCompilationHelper,
                                            IWorkingSource workingSource,
                                            ExecutionManager executionManager,
                                            Func<GplProject> getSelectedProject)
            : base(logService)
        {
            this.calvoBexPromptService = calvoBexPromptService;
            this.projectManagerCompilationHelper = projectManagerCompilationHelper;
            this.workingSource = workingSource;
            this.executionManager = executionManager;

            this.getSelectedProject = getSelectedProject;
        }

        protected override bool OnCanExecute()
        {
            var project = getSelectedProject();

            if (workingSource.IsRunning || project == null)
            {
                return false;
            }

            // Local and other non-remote projects pass once the first check succeeds. A
            // remote-memory project passes only when ExecutionManager reports it is not running.
            return project.Source != ProjectSource.RemoteMemory || !executionManager.IsProjectRunning(project.Name);
        }

        protected override void OnExecute()
        {
            // The selection is read again because it may have changed since CanExecute, and a null
            // selection ends execution quietly.
            var project = getSelectedProject();

            if (project == null)
            {
                return;
            }

            // CompileProject returns before the dialog is queued, so the editor is shown only
            // after compilation has been requested.
            projectManagerCompilationHelper.CompileProject(project);
            // The lambda captures the project read above, so the dialog edits that project even if
            // the selection changes before the dispatcher runs the callback.
            Application.Current.Dispatcher.SafeBeginInvoke(new System.Action(() => { EditProject(project); }));
        }

        /// <summary>
        /// Shows the editor and routes any exception to OnErrorDetected instead of letting it
        /// propagate out of the dispatcher callback.
        /// </summary>
        private void EditProject(GplProject project)
        {
            try
            {
                calvoBexPromptService.ShowEditProjectPropertiesUI(project);
            }
            catch (Exception e)
            {
                OnErrorDetected(e);
            }
        }
    }
}

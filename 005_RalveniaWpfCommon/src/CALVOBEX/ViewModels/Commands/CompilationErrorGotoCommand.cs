/*
 * Navigates to the location of a compilation error obtained from an injected getter. The error's
 * own project and file are used directly; if either is null nothing happens, otherwise the
 * project's cache is updated when it is invalid and the error is passed to the navigation
 * callback.
 */
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Compilation;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class CompilationErrorGotoCommand : BackgroundCommandBase
    {
        private readonly ProjectManager projectManager;

        private readonly Func<CompilationErrorBase> getError;
        private readonly Action<CompilationErrorBase> navigateToCompilationError;

        public CompilationErrorGotoCommand(ILogService logService, ProjectManager projectManager, Func<CompilationErrorBase> getError, Action<CompilationErrorBase> navigateToCompilationError)
            : base(logService)
        {
            this.projectManager = projectManager;

            this.getError = getError;
            this.navigateToCompilationError = navigateToCompilationError;
        }

        protected override bool OnCanExecute()
        {
            // Always enabled; a missing error, or an error without a project or file, is handled
            // in OnExecute by doing nothing.
            return true;
        }

        protected override void OnExecute()
        {
            var compilationError = getError();
            if (compilationError != null)
            {
                GplProject project = compilationError.Project;
                GplFile file = compilationError.File;

                if (project == null || file == null)
                {
                    return;
                }

                // Only an invalid cache is updated, and this happens before the callback runs.
                if (!project.IsCacheValid)
                {
                    projectManager.UpdateCache(project, 20000);
                }

                navigateToCompilationError(compilationError);
            }
        }
    }
}

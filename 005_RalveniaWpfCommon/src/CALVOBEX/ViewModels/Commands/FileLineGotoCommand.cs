/*
 * Navigates to a line of the selected file in the selected project. The command is available
 * whenever both a project and a file are selected. On execution a stale project cache is refreshed
 * first, with 20000 passed as UpdateCache's second argument. The line number is then read, and
 * project, file and line are handed to the navigation callback supplied by the owner.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Gpl;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Sequence;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Reference;
using Ralvenia.Wpf.Common.Resources.Services.Find;
using System;
using System.Windows;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class FileLineGotoCommand : BackgroundCommandBase
    {
        private readonly ProjectManager projectManager;

        private readonly Func<GplProject> getSelectedProject;
        private readonly Func<GplFile> getSelectedFile;
        private readonly Func<int> getLineNumber;
        private readonly Action<GplProject, GplFile, int> navigateToLine;

        public FileLineGotoCommand(ILogService logService,
                                   ProjectManager projectManager,
                                   Func<GplProject> getSelectedProject,
                                   Func<GplFile> getSelectedFile,
                                   Func<int> getLineNumber,
                                   Action<GplProject, GplFile, int> navigateToLine)
            : base(logService)
        {
            this.projectManager = projectManager;

            this.getSelectedProject = getSelectedProject;
            this.getSelectedFile = getSelectedFile;
            this.getLineNumber = getLineNumber;
            this.navigateToLine = navigateToLine;
        }

        protected override bool OnCanExecute()
        {
            var project = getSelectedProject();
            var file = getSelectedFile();

            return project != null && file != null;
        }

        protected override void OnExecute()
        {
            var project = getSelectedProject();
            var file = getSelectedFile();

            // The selection is re-read and re-checked because it may have changed after CanExecute
            // ran.
            if (project == null || file == null)
            {
                return;
            }

            // Only a stale cache triggers UpdateCache. When IsCacheValid is true, navigation
            // proceeds immediately.
            if (!project.IsCacheValid)
            {
                projectManager.UpdateCache(project, 20000);
            }

            // The line number is read at execution time, after any cache refresh. It is not
            // range-checked here, so the callback receives the value exactly as the delegate
            // returns it.
            var lineNumber = getLineNumber();

            navigateToLine(project, file, lineNumber);
        }
    }
}

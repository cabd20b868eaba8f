using System;

using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    /// <summary>
    /// Command that opens the editor for the selected Project File.
    /// </summary>
    /// <remarks>
    /// This command uses a lambda function to handle the opening of the editor.  This
    /// avoids an inversion-of-dependency since this command can't call the editor
    /// controller directly without creating a reference.
    /// </remarks>
    internal class EditProjectFileCommand : BackgroundCommandBase
    {
        private readonly ProjectManager projectManager;
        private readonly IWorkingSource workingSource;
        private readonly Func<GplProject> getSelectedProject;
        private readonly Func<GplFile> getSelectedFile;
        private readonly Action<GplProject, GplFile> openAction;

        public EditProjectFileCommand(
            ILogService logService,
            ProjectManager projectManager,
            IWorkingSource workingSource,
            Func<GplProject> getSelectedProject,
            Func<GplFile> getSelectedFile,
            Action<GplProject, GplFile> openAction) : base(logService)
        {
            this.projectManager = projectManager;
            this.workingSource = workingSource;
            this.getSelectedProject = getSelectedProject;
            this.getSelectedFile = getSelectedFile;
            this.openAction = openAction;
        }

        /// <summary>
        /// Enabled only while no background work is running and both a project and a file are
        /// selected; variable files are never opened in the editor.
        /// </summary>
        protected override bool OnCanExecute()
        {
            var file = this.getSelectedFile();
            var project = this.getSelectedProject();

            return !this.workingSource.IsRunning && project != null && file != null && file.Kind != GplFileType.Variable;
        }

        protected override void OnExecute()
        {
            var project = this.getSelectedProject();
            var file = this.getSelectedFile();
            // The selection can change between the enable check and execution, so the same
            // conditions are tested again here.
            if (project == null || file == null || file.Kind == GplFileType.Variable)
            {
                return;
            }

            // The cache is refreshed before opening so the editor sees current project data; 20000
            // is passed to UpdateCache unchanged.
            if (!project.IsCacheValid)
            {
                this.projectManager.UpdateCache(project, 20000);
            }

            // The editor is opened through the injected delegate so this command holds no
            // reference to the editor controller.
            this.openAction(project, file);
        }
    }
}

/*
 * Exports the selected project into a folder the user picks, through ProjectManager.ExportProject.
 * When a subfolder named after the project already exists there, the user must confirm first;
 * otherwise the export goes ahead directly.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;
using System.IO;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class ExportProjectCommand : CommandBase
    {
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly ProjectManager projectManager;
        private readonly IWorkingSource workingSource;
        private readonly Func<GplProject> getSelectedProject;

        public ExportProjectCommand(
            IGDSPromptService calvoBexPromptService,
            ProjectManager projectManager,
            IWorkingSource workingSource,
            Func<GplProject> getSelectedProject)
        {
            this.calvoBexPromptService = calvoBexPromptService;
            this.projectManager = projectManager;
            this.workingSource = workingSource;
            this.getSelectedProject = getSelectedProject;
        }

        protected override bool OnCanExecute()
        {
            // Needs an idle working source and a selected project; OnExecute still checks the
            // selection again.
            return !workingSource.IsRunning && this.getSelectedProject() != null;
        }

        protected override void OnExecute()
        {
            GplProject project = getSelectedProject();
            if (project == null)
            {
                return;
            }

            // The title is passed as a language key; a false return means no folder was chosen.
            if (!calvoBexPromptService.SelectDirectory("CALVOBEX_ExportGplProjectToFolderCommand_Title", out string folderPath))
            {
                return;
            }

            // The check targets folderPath combined with the project name; for example, C:\Out and
            // a project named Cell give C:\Out\Cell. Declining the confirmation ends the command
            // without exporting.
            if (Directory.Exists(Path.Combine(folderPath, project.Name)))
            {
                if (!calvoBexPromptService.ConfirmProjectExport(project))
                {
                    return;
                }
            }

            projectManager.ExportProject(project, folderPath);
        }
    }
}

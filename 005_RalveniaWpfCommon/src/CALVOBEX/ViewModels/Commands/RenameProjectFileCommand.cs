/*
 * Renames the selected file of the selected project after asking the user for a new name. The
 * prompt runs in OnBeforeExecution and stores the entered name in a field that OnExecute reads, so
 * the two must run in that order on the same instance. For GPO and code files, the matching data
 * manager references the file before the rename and saves and dereferences it afterwards, and each
 * step waits for that manager's background work to end; the file is then parsed again. Other file
 * kinds are only renamed.
 */
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Compilation;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class RenameProjectFileCommand : BackgroundCommandBase
    {
        private readonly ILanguageService languageService;
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly ProjectManager projectManager;
        private readonly GpoDataManager gpoDataManager;
        private readonly GplProgramFileManager gplProgramFileManager;
        private readonly ExecutionManager executionManager;

        private readonly IProjectCompilationHelper projectCompilationHelper;
        private readonly IWorkingSource workingSource;

        private readonly Func<GplProject> getSelectedProject;
        private readonly Func<GplFile> getSelectedFile;

        /// <summary>
        /// Written by the rename prompt through its out parameter and read in OnExecute; it stays
        /// null until the prompt has run.
        /// </summary>
        private string fileName;

        public RenameProjectFileCommand(ILanguageService languageService, ILogService logService, IGDSPromptService calvoBexPromptService, ProjectManager projectManager, GpoDataManager gpoDataManager, GplProgramFileManager gplProgramFileManager, ExecutionManager executionManager, IProjectCompilationHelper projectCompilationHelper, IWorkingSource workingSource, Func<GplProject> getSelectedProject, Func<GplFile> getSelectedFile)
            : base(logService)
        {
            this.languageService = languageService;
            this.calvoBexPromptService = calvoBexPromptService;
            this.projectManager = projectManager;
            this.gpoDataManager = gpoDataManager;
            this.gplProgramFileManager = gplProgramFileManager;
            this.executionManager = executionManager;
            this.projectCompilationHelper = projectCompilationHelper;
            this.workingSource = workingSource;
            this.getSelectedProject = getSelectedProject;
            this.getSelectedFile = getSelectedFile;
        }

        protected override bool OnCanExecute()
        {
            var project = getSelectedProject();
            var file = getSelectedFile();
            // Disabled while the working source reports running, or when the project or file is
            // missing.
            if (workingSource.IsRunning || project == null || file == null)
            {
                return false;
            }

            // A project in remote memory can only be renamed while it is not running; other
            // sources skip this check.
            if (project.Source == ProjectSource.RemoteMemory)
            {
                return !(executionManager.IsProjectRunning(project.Name));
            }

            return true;
        }

        protected override bool OnBeforeExecution()
        {
            var project = getSelectedProject();
            var file = getSelectedFile();
            if (project == null || file == null)
            {
                return false;
            }

            // Returns the prompt's result and writes the entered name into fileName.
            return calvoBexPromptService.ShowRenameObjectUI(file.Name, file.Kind, out fileName);
        }

        protected override void OnExecute()
        {
            var project = getSelectedProject();
            var file = getSelectedFile();
            if (project == null || file == null)
            {
                return;
            }

            // The comparison ignores case and includes the file being renamed, so entering the
            // current name, or the same name in different case, also throws.
            if (project.Files.Any(f => string.Compare(f.Name, fileName, true) == 0))
            {
                throw new InvalidOperationException(string.Format(languageService.GetLanguageText("CALVOBEX_GplProjectFile_AlreadyExists_Message"), fileName, project.Name));
            }

            // The file is referenced with its manager before renaming, and the wait, given 15 *
            // 1000, is meant to let that manager's background work end before the rename starts.
            if (file.Kind == GplFileType.Gpo)
            {
                gpoDataManager.ReferenceFile(project, file);
                WaitCondition(() => !(gpoDataManager.IsBackgroundExecuting), 15 * 1000);
            }

            if (file.Kind == GplFileType.Code)
            {
                gplProgramFileManager.ReferenceFile(project, file);
                WaitCondition(() => !(gplProgramFileManager.IsBackgroundExecuting), 15 * 1000);
            }

            // Waiting after the rename lets the project manager's background work end before the
            // data managers save and release the file.
            projectManager.RenameProjectFile(project, file, fileName);
            WaitCondition(() => !(projectManager.IsBackgroundExecuting), 15 * 1000);

            if (file.Kind == GplFileType.Gpo)
            {
                gpoDataManager.SaveFile(project, file);
                gpoDataManager.DereferenceFile(project, file);
            }

            if (file.Kind == GplFileType.Code)
            {
                gplProgramFileManager.SaveFile(project, file);
                gplProgramFileManager.DereferenceFile(project, file);
            }

            // Only GPO and code files are parsed again, after they have been saved and
            // dereferenced.
            if (file.Kind == GplFileType.Gpo || file.Kind == GplFileType.Code)
            {
                projectCompilationHelper.ForceParse(project, file);
            }
        }
    }
}

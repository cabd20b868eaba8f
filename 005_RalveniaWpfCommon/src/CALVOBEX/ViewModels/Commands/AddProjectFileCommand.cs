/*
 * Adds a new file to the selected project in two phases. OnBeforeExecution picks up the selected
 * project, asks the user for a file name and kind, and rejects names the project already has,
 * storing the choices in fields. OnExecute then has the project manager create the file and waits
 * for its background work. For sequence or flow-chart files it then forces a parse of the matching
 * sequence file. The command is available only while the working source is idle and, for local
 * projects, while the project isn't running.
 */
using System;
using System.Linq;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Compilation;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class AddProjectFileCommand : BackgroundCommandBase
    {
        private readonly ILanguageService languageService;
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly IProjectCompilationHelper projectCompilationHelper;
        private readonly ProjectManager projectManager;
        private readonly ExecutionManager executionManager;
        private readonly IWorkingSource workingSource;
        /// <summary>
        /// Returns whichever project is selected at the moment of the call. It is read again on
        /// each can-execute check and before each run, and may return null.
        /// </summary>
        private readonly Func<GplProject> getSelectedProject;
        /// <summary>
        /// workingProject, workingFileName and workingFileKind hold the choices made in
        /// OnBeforeExecution for OnExecute to use.
        /// </summary>
        private GplProject workingProject;
        private string workingFileName;
        private GplFileType workingFileKind;

        public AddProjectFileCommand(ILogService logService, ILanguageService languageService, IGDSPromptService calvoBexPromptService, IProjectCompilationHelper projectCompilationHelper, ProjectManager projectManager, ExecutionManager executionManager, IWorkingSource workingSource, Func<GplProject> getSelectedProject) : base(logService)
        {
            this.languageService = languageService;
            this.calvoBexPromptService = calvoBexPromptService;
            this.projectCompilationHelper = projectCompilationHelper;
            this.projectManager = projectManager;
            this.executionManager = executionManager;
            this.workingSource = workingSource;
            this.getSelectedProject = getSelectedProject;
        }

        protected override bool OnCanExecute()
        {
            GplProject selectedProject = getSelectedProject();
            if (workingSource.IsRunning || selectedProject == null)
            {
                return false;
            }
            // Projects whose source isn't local skip the execution manager check and are enabled
            // whenever one is selected.
            if (selectedProject.Source != ProjectSource.Local)
            {
                return true;
            }
            return !executionManager.IsProjectRunning(selectedProject.Name);
        }

        protected override bool OnBeforeExecution()
        {
            workingProject = getSelectedProject();
            if (workingProject == null)
            {
                return false;
            }
            // True only when the project has no file of kind Main. It is passed to the prompt,
            // which returns the chosen name and kind through its out parameters.
            bool fileTypesContainsMain = !workingProject.Files.Any(f => f.Kind == GplFileType.Main);
            if (!calvoBexPromptService.ShowCreateNewObjectUI(out workingFileName, fileTypesContainsMain, out workingFileKind))
            {
                return false;
            }
            // Names are compared ignoring case, so adding "main" to a project that holds "Main"
            // throws with the localized message, formatted with the file and project names.
            if (workingProject.Files.Any(f => string.Compare(f.Name, workingFileName, true) == 0))
            {
                throw new InvalidOperationException(string.Format(languageService.GetLanguageText("CALVOBEX_GplProjectFile_AlreadyExists_Message"), workingFileName, workingProject.Name));
            }
            return true;
        }

        protected override void OnExecute()
        {
            // Reads only the fields that OnBeforeExecution set.
            GplProject project = workingProject;
            string fileName = workingFileName;
            GplFileType fileType = workingFileKind;
            projectManager.AddDefaultProjectFile(project, fileName, fileType);
            // Waits until the project manager reports no background work, with 10000 as the limit,
            // before project.Files is searched below.
            Wait(() => !projectManager.IsBackgroundExecuting, 10000);
            if (fileType == GplFileType.Sequence || fileType == GplFileType.FlowChart)
            {
                if (fileType == GplFileType.FlowChart)
                {
                    // A flow chart is matched to the sequence file with the same base name, e.g.
                    // "Pick" becomes "Pick.gpl".
                    fileName = System.IO.Path.ChangeExtension(fileName, ".gpl");
                }
                // This match is case-sensitive, unlike the duplicate check above. When no sequence
                // file matches, nothing is parsed.
                GplFile nameSequenceFile = project.Files.FirstOrDefault(f => f.Kind == GplFileType.Sequence && string.Compare(f.Name, fileName) == 0);
                if (nameSequenceFile != null)
                {
                    projectCompilationHelper.ForceParse(project, nameSequenceFile);
                }
            }
        }
    }
}

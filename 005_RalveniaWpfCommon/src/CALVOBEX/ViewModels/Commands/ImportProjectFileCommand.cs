/*
 * Adds an external file to a project and refuses a name the project already has. The file also
 * defines the argument objects passed as command parameters: one pairs a file with a project, the
 * other pairs a project folder or archive with a repository. Execution reads
 * ImportProjectFileArguments from the command parameter. It compares only the file-name part of
 * the path with the project's existing files, ignoring case, and then gives the full path to the
 * project manager.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;
using System.IO;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    /// <summary>
    /// A file path and the project to import it into, both set once in the constructor.
    /// </summary>
    public class ImportProjectFileArguments
    {
        public string FileName { get; private set; }
        public GplProject Project { get; private set; }

        public ImportProjectFileArguments(string fileName, GplProject project)
        {
            this.FileName = fileName;
            this.Project = project;
        }
    }

    /// <summary>
    /// A project folder or archive path and its target repository, both set once in the
    /// constructor.
    /// </summary>
    public class ImportProjectArguments
    {
        public string ProjectFolderOrArchiveFile { get; private set; }
        public ProjectRepository Repository { get; private set; }

        public ImportProjectArguments(string projectFolderOrArchiveFile, ProjectRepository repository)
        {
            this.ProjectFolderOrArchiveFile = projectFolderOrArchiveFile;
            this.Repository = repository;
        }
    }

    public class ImportProjectFileCommand : CommandBase
    {
        private readonly ILanguageService languageService;
        private readonly ProjectManager projectManager;
        private readonly IWorkingSource workingSource;

        public ImportProjectFileCommand(ILanguageService languageService, ProjectManager projectManager, IWorkingSource workingSource)
        {
            this.languageService = languageService;
            this.projectManager = projectManager;
            this.workingSource = workingSource;
        }

        protected override bool OnCanExecute()
        {
            return !workingSource.IsRunning;
        }

        protected override void OnExecute()
        {
            // Any other parameter type makes execution do nothing.
            ImportProjectFileArguments arguments = this.CommandParameter as ImportProjectFileArguments;
            if (arguments == null)
            {
                return;
            }

            string fileName = arguments.FileName;
            string name = Path.GetFileName(fileName);
            GplProject project = arguments.Project;
            // The comparison ignores case, so a path ending in Main.txt is rejected when the
            // project already holds main.txt.
            if (project.Files.Any(f => string.Compare(f.Name, name, true) == 0))
            {
                // The localized message is formatted with the file name and the project name as
                // its arguments.
                throw new InvalidOperationException(string.Format(this.languageService.GetLanguageText("CALVOBEX_GplProjectFile_AlreadyExists_Message"), name, project.Name));
            }

            this.projectManager.AddProjectFile(project, fileName);
        }
    }
}

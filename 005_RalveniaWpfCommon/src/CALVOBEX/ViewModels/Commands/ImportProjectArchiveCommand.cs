/*
 * Imports a project from a zip archive in two phases. OnBeforeExecution gets the archive and
 * target repository from an ImportProjectArguments parameter or from dialogs, and extracts the
 * archive into a new temporary folder. It then checks that the name is free and renames the
 * project folder to the chosen name. OnExecute imports that folder, waits for the project manager,
 * then adds the archive's statement definitions, statement resources and visual resources. The
 * temporary folder is deleted whether or not these steps succeed, and fields carry state between
 * the phases.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Ralvenia.Common.Code.Statements.Custom;
using Ralvenia.Common.Code.Statements.Custom.Definition;
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.DefaultProject;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    public class ImportProjectArchiveCommand : BackgroundCommandBase
    {
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IGDSPromptService calvobexPromptService;
        private readonly IStatementResourceManager statementResourceManager;
        private readonly ICustomStatementDefinitionManager customStatementDefinitionManager;
        private readonly ConnectionManager connectionManager;
        private readonly ProjectManager projectManager;
        private readonly VisualResourceManager visualResourceManager;
        private readonly Func<ProjectRepository> getSelectedRepository;
        private readonly IWorkingSource workingSource;

        /// <summary>
        /// Set in OnBeforeExecution and read in OnExecute. tempFolder holds the extracted archive,
        /// and projectFolderToImport holds the project folder inside it after any rename.
        /// </summary>
        private string tempFolder;
        private string projectFolderToImport;
        private ProjectRepository projectRepositopryToImport;

        public ImportProjectArchiveCommand(ILanguageService languageService, ILogService logService, IGDSPromptService calvobexPromptService, IStatementResourceManager statementResourceManager, ICustomStatementDefinitionManager customStatementDefinitionManager, ConnectionManager connectionManager, ProjectManager projectManager, VisualResourceManager visualResourceManager, Func<ProjectRepository> getSelectedRepository, IWorkingSource workingSource) : base(logService)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.calvobexPromptService = calvobexPromptService;
            this.statementResourceManager = statementResourceManager;
            this.customStatementDefinitionManager = customStatementDefinitionManager;
            this.projectManager = projectManager;
            this.visualResourceManager = visualResourceManager;
            this.connectionManager = connectionManager;
            this.getSelectedRepository = getSelectedRepository;
            this.workingSource = workingSource;
        }

        protected override bool OnCanExecute()
        {
            return !workingSource.IsRunning;
        }

        protected override bool OnBeforeExecution()
        {
            string fileName;
            // An ImportProjectArguments parameter skips both dialogs: its path and repository are
            // used as given, and the project keeps the name found in the archive.
            ImportProjectArguments args = CommandParameter as ImportProjectArguments;
            if (args != null)
            {
                fileName = args.ProjectFolderOrArchiveFile;
            } else if (!GetFileName(out fileName))
            {
                return false;
            }
            // On the cancel and duplicate-name exits below this folder is deleted at once;
            // otherwise OnExecute deletes it.
            tempFolder = FileUtils.CreateTempFolder();
            ZipFile.ExtractToDirectory(fileName, tempFolder);
            string projectName = GetProjectName(tempFolder);
            string verifiedProjectName;
            if (args != null)
            {
                verifiedProjectName = projectName;
                projectRepositopryToImport = args.Repository;
            }
            else
            {
                ProjectRepository futurePrms = this.getSelectedRepository();

                // The connection state is passed as the prompt's first argument. The prompt
                // returns the confirmed name, the target repository and a project type that isn't
                // used here.
                bool isLocal = this.connectionManager.IsConnected;
                if (!(this.calvobexPromptService.ShowImportProjectUI(isLocal, false, projectName, futurePrms, out verifiedProjectName, out projectRepositopryToImport, out DefaultProjectType type)))
                {
                    FileUtils.DeleteDirectory(tempFolder);
                    return false;
                }
            }

            // Existence is checked for the confirmed name in the chosen repository. The temporary
            // folder is removed before the localized message is thrown with the project name and
            // repository alias.
            if (this.projectManager.DoesProjectExist(this.projectRepositopryToImport, verifiedProjectName))
            {
                FileUtils.DeleteDirectory(tempFolder);
                string repositoryName = this.projectRepositopryToImport.Alias;
                throw new System.InvalidOperationException(string.Format(this.languageService.GetLanguageText("CALVOBEX_GplProject_AlreadyExists_Message"), verifiedProjectName, repositoryName));
            }

            this.projectFolderToImport = Path.Combine(tempFolder, verifiedProjectName);
            // Renames only when the names differ beyond case, e.g. an archive folder "Demo"
            // imported as "Demo2" is moved to tempFolder\Demo2.
            if (string.Compare(projectName, verifiedProjectName, true) != 0)
            {
                DirectoryInfo dfi = new DirectoryInfo(Path.Combine(tempFolder, projectName));
                dfi.MoveTo(projectFolderToImport);
            }
            return true;
        }

        protected override void OnExecute()
        {
            try
            {
                // The third argument is passed as true. The wait then gives the project manager's
                // background work up to 15000 before the support files are read.
                this.projectManager.ImportProject(this.projectFolderToImport, this.projectRepositopryToImport, true);
                this.WaitCondition(() => !this.projectManager.IsBackgroundExecuting, 15000);

                // Support folders are looked up at the root of the extracted archive, beside the
                // project folder rather than inside it.
                this.ImportGPFlowSupportFiles(this.tempFolder);
                this.ImportVisualResourceFiles(this.tempFolder);
            }
            finally
            {
                // Runs on success and on any exception, so the extracted files are removed after
                // the import either way.
                FileUtils.DeleteDirectory(this.tempFolder);
            }
        }

        private void ImportGPFlowSupportFiles(string projectFolderToImport)
        {
            string statementDefinitionFolder = Path.Combine(projectFolderToImport, "Statements");
            if (Directory.Exists(statementDefinitionFolder))
            {
                // A definition is added only if none with the same Identifier exists or the
                // existing one has a lower VersionNumber. For example, installed 2 with archived 3
                // adds it, while archived 2 or 1 skips it; files that deserialize to null are
                // skipped.
                foreach (string file in Directory.GetFiles(statementDefinitionFolder, "*.statement"))
                {
                    string statement = File.ReadAllText(file);
                    CustomStatementDefinition definition = CustomStatementDefinition.Deserialize(this.languageService, this.logService, statement);
                    if (definition != null)
                    {
                        CustomStatementDefinition current = this.customStatementDefinitionManager.Definitions.FirstOrDefault(d => d.Identifier == definition.Identifier);
                        if (current == null || current.VersionNumber < definition.VersionNumber)
                        {
                            this.customStatementDefinitionManager.AddCustomStatementDefinition(definition);
                        }
                    }
                }
            }

            string resourcesFolder = Path.Combine(projectFolderToImport, "Resources");
            if (Directory.Exists(resourcesFolder))
            {
                // Statement resources follow the same identifier and version rule as the statement
                // definitions above.
                foreach (string file in Directory.GetFiles(resourcesFolder, "*.resources"))
                {
                    string resource = File.ReadAllText(file);
                    StatementResource definition = StatementResource.Deserialize(this.languageService, this.logService, resource);
                    if (definition != null)
                    {
                        StatementResource current = this.statementResourceManager.StatementResources.FirstOrDefault(r => r.Identifier == definition.Identifier);
                        if (current == null || current.VersionNumber < definition.VersionNumber)
                        {
                            this.statementResourceManager.AddResource(definition);
                        }
                    }
                }
            }
        }

        private void ImportVisualResourceFiles(string projectFolderToImport)
        {
            string resourcesFolder = Path.Combine(projectFolderToImport, "CadResources");
            if (Directory.Exists(resourcesFolder))
            {
                // Searches every subfolder; each resource file's own folder supplies its companion
                // files.
                string[] resourceFiles = Directory.GetFiles(resourcesFolder, "*.vresouce", SearchOption.AllDirectories);
                foreach (string resourceFile in resourceFiles)
                {
                    VisualResource visualResource = VisualResource.LoadFromFile(this.visualResourceManager, resourceFile);
                    // A resource whose Identifier is already available is skipped regardless of
                    // version, unlike the statement imports.
                    if (!this.visualResourceManager.AvailableResources.Any(r => r.Identifier == visualResource.Identifier))
                    {
                        // All other files in the same folder, but not its subfolders, are passed
                        // along, with .obj first, then .mtl, then anything else.
                        List<string> visualFiles = Directory.GetFiles(Path.GetDirectoryName(resourceFile)).ToList();
                        visualFiles.Remove(resourceFile);

                        List<string> orderedFiles = SortByExtension(visualFiles);

                        this.visualResourceManager.Add(visualResource, false, orderedFiles.ToArray());
                    }
                }
            }
        }

        private static List<string> SortByExtension(List<string> fileNames)
        {
            // OrderBy is stable, so files of equal rank keep the order Directory.GetFiles
            // returned, e.g. [a.png, b.mtl, c.obj] becomes [c.obj, b.mtl, a.png].
            return (fileNames.OrderBy(file => GetCustomOrder(file))).ToList();
        }

        private static int GetCustomOrder(string fileName)
        {
            // Lower-casing makes the match ignore case, so "Part.OBJ" ranks 1.
            switch (Path.GetExtension(fileName).ToLower())
            {
                case ".obj":
                    return 1;
                case ".mtl":
                    return 2;
                default:
                    return 3;
            }
        }

        private string GetProjectName(string folderName)
        {
            string projectName;
            // The first Project.gpr found at any depth names the project after its parent folder.
            // Without one, the first subfolder of the extraction root is used, and First throws if
            // there is none.
            string[] files = Directory.GetFiles(folderName, "Project.gpr", SearchOption.AllDirectories);
            if (files.Length >= 1)
            {
                projectName = new DirectoryInfo(files.First() + "\\..").Name;
            }
            else
            {
                projectName = new DirectoryInfo(Directory.GetDirectories(folderName).First()).Name;
            }
            return projectName;
        }

        private bool GetFileName(out string fileName)
        {
            fileName = string.Empty;
            string[] fileNames;
            // The title and file-type label are language keys, and .zip is the only extension
            // offered. On cancel fileName stays empty and false is returned.
            bool result = this.calvobexPromptService.SelectFile("CALVOBEX_ImportGplProjectToFolderArchiveCommand_Title", new[]
            {
                "CALVOBEX_GplProjectArchiveFile"
            }, new[]
            {
                ".zip"
            }, ".zip", false, out fileNames);
            if (result)
            {
                fileName = fileNames[0];
            }
            return result;
        }
    }
}

/*
 * Packs the selected project and the support files it depends on into a single zip chosen by the
 * user. OnBeforeExecution captures the project and the target path in fields that OnExecute later
 * reads. OnExecute exports the project into a temporary folder, waits for ProjectManager's
 * background work and refreshes the project cache when it is invalid. It then adds the custom
 * statement definitions and resources found in sequence files, plus the visual resources linked
 * from the project's visual file, before zipping the folder. The temporary folder is deleted
 * whether or not zipping succeeds.
 */
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.Statements.Custom;
using Ralvenia.Common.Code.Statements.Custom.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class ExportProjectArchiveCommand : BackgroundCommandBase
    {
        /// <summary>
        /// Subfolder names inside the archive: Statements holds one .statement file per custom
        /// statement definition, Resources holds one .resources file per statement resource, and
        /// CadResources holds one folder per visual resource.
        /// </summary>
        public const string StatementFolder = "Statements";
        public const string ResourcesFolder = "Resources";
        public const string CadResourcesFolder = "CadResources";

        private readonly ILanguageService languageService;
        private readonly IStatementRegistry statementRegistry;
        private readonly IStatementResourceManager statementResourceManager;
        private readonly ICustomStatementDefinitionManager customStatementDefinitionManager;
        private readonly ProjectManager projectManager;
        private readonly SequenceDataManager sequenceDataManager;
        private readonly VisualResourceManager visualResourceManager;
        private readonly VisualDisplayDataManager visualDisplayDataManager;
        private readonly IWorkingSource workingSource;
        private readonly Func<GplProject> getSelectedProject;
        /// <summary>
        /// Both fields are set in OnBeforeExecution and read in OnExecute, so they carry state
        /// between the two phases of a single run.
        /// </summary>
        private GplProject projectToOperate;
        private string fileNameToExport;

        public ExportProjectArchiveCommand(
            ILanguageService languageService,
            ILogService logService,
            IStatementRegistry statementRegistry,
            IStatementResourceManager statementResourceManager,
            ICustomStatementDefinitionManager customStatementDefinitionManager,
            ProjectManager projectManager,
            SequenceDataManager sequenceDataManager,
            VisualResourceManager visualResourceManager,
            VisualDisplayDataManager visualDisplayDataManager,
            IWorkingSource workingSource, Func<GplProject> getSelectedProject) : base(logService)
        {
            this.languageService = languageService;
            this.statementRegistry = statementRegistry;
            this.statementResourceManager = statementResourceManager;
            this.customStatementDefinitionManager = customStatementDefinitionManager;
            this.projectManager = projectManager;
            this.sequenceDataManager = sequenceDataManager;
            this.visualResourceManager = visualResourceManager;
            this.visualDisplayDataManager = visualDisplayDataManager;
            this.workingSource = workingSource;
            this.getSelectedProject = getSelectedProject;
        }

        protected override bool OnCanExecute()
        {
            return !this.workingSource.IsRunning && this.getSelectedProject() != null;
        }

        /// <summary>
        /// Returns false when no project is selected or the save dialog is cancelled; on success
        /// both fields that OnExecute needs are filled.
        /// </summary>
        protected override bool OnBeforeExecution()
        {
            projectToOperate = getSelectedProject();
            if (projectToOperate == null)
            {
                return false;
            }

            if (!GetFileName(projectToOperate, out fileNameToExport))
            {
                return false;
            }

            return true;
        }

        protected override void OnExecute()
        {
            string tempFolder = FileUtils.CreateTempFolder();
            try
            {
                projectManager.ExportProject(projectToOperate, tempFolder);
                // WaitCondition is given a condition that holds once ProjectManager reports no
                // background work, with 15000 as its limit, so the cache check and the support
                // file steps come after that work.
                WaitCondition(() => !projectManager.IsBackgroundExecuting, 15000);
                if (!projectToOperate.IsCacheValid)
                {
                    // Only an invalid cache triggers UpdateCache; a valid one is used as is.
                    projectManager.UpdateCache(projectToOperate, 20000);
                }

                ExportGPFlowSupportFiles(tempFolder, projectToOperate);
                ExportVisualResourceFiles(tempFolder, projectToOperate);

                // ZipFile.CreateFromDirectory throws when the destination file already exists, and
                // the save dialog allows picking an existing file, so that path has to be cleared
                // first.
                FileUtils.DeleteFile(fileNameToExport);
                ZipFile.CreateFromDirectory(tempFolder, fileNameToExport);
            }
            finally
            {
                // Runs even when export or zipping throws, so the temporary folder is not left
                // behind.
                FileUtils.DeleteDirectory(tempFolder);
            }
        }

        /// <summary>
        /// Writes one file per definition into Statements and one per resource into Resources, each
        /// named by its identifier; for example, a definition with identifier X becomes
        /// Statements/X.statement. A folder is created only when there is something to put in it.
        /// </summary>
        private void ExportGPFlowSupportFiles(string folder, GplProject project)
        {
            GetAllCustomStatementDefinitions(project, out CustomStatementDefinition[] statementDefinitions, out StatementResource[] statementResources);
            if (statementDefinitions.Any())
            {
                string statementFolder = Path.Combine(folder, StatementFolder);
                Directory.CreateDirectory(statementFolder);
                foreach (CustomStatementDefinition def in statementDefinitions)
                {
                    string statementFile = Path.Combine(statementFolder, def.Identifier + ".statement");
                    string serializedDef = CustomStatementDefinition.Serialize(def);
                    // AppendAllText creates the file when it is absent and adds to it otherwise;
                    // the definitions passed through Distinct before reaching here.
                    File.AppendAllText(statementFile, serializedDef);
                }
            }

            if (statementResources.Any())
            {
                string resourcesFolder = Path.Combine(folder, ResourcesFolder);
                Directory.CreateDirectory(resourcesFolder);
                foreach (StatementResource res in statementResources)
                {
                    string resourceFile = Path.Combine(resourcesFolder, res.Identifier.ToString() + ".resources");
                    string serializedRes = StatementResource.Serialize(res);
                    File.AppendAllText(resourceFile, serializedRes);
                }
            }
        }

        /// <summary>
        /// Both outputs start as empty arrays, so callers can call Any on them even when the
        /// project has no Sequence files.
        /// </summary>
        private void GetAllCustomStatementDefinitions(GplProject project, out CustomStatementDefinition[] statementDefinitions, out StatementResource[] statementResources)
        {
            statementDefinitions = new CustomStatementDefinition[0];
            statementResources = new StatementResource[0];
            GplFile[] projectFiles = project.Files.Where(p => p.Kind == GplFileType.Sequence).ToArray();
            if (!projectFiles.Any())
            {
                return;
            }

            List<CustomStatementDefinition> definitions = new List<CustomStatementDefinition>();
            foreach (GplFile file in projectFiles)
            {
                // Each Sequence file is referenced before its shadow copy is read and dereferenced
                // after, keeping the two calls paired per file.
                sequenceDataManager.ReferenceFile(project, file);

                // Dopo aver controllato che ci sono CustomStatement vado a estrarle
                CustomStatementDefinition[] fileDefinitions = sequenceDataManager.GetShadowCopy(project, file).States.SelectMany(s => s.Instructions)
                                                                                                              .Where(i => IsCustomStatement(i))
                                                                                                              .Distinct()
                                                                                                              .Select(i => GetStatementDefinition(i))
                                                                                                              .Where(sd => sd != null)
                                                                                                              .Distinct()
                                                                                                              .ToArray();
                definitions.AddRange(fileDefinitions);

                sequenceDataManager.DereferenceFile(project, file);
            }

            // A definition used in several files is merged here; the resources of all definitions
            // are then gathered and reduced the same way.
            statementDefinitions = definitions.Distinct().ToArray();
            statementResources = statementDefinitions.SelectMany(sd => GetCustomResources(sd)).Distinct().ToArray();
        }

        /// <summary>
        /// Resolves each resource Guid listed in the definition against StatementResourceManager.
        /// An identifier with no matching resource is skipped, so the result can be shorter than
        /// definition.Resources.
        /// </summary>
        private StatementResource[] GetCustomResources(CustomStatementDefinition definition)
        {
            List<StatementResource> result = new List<StatementResource>();
            foreach (Guid resourceIdentifier in definition.Resources)
            {
                StatementResource foundResource = statementResourceManager.StatementResources.Where(r => r.Identifier == resourceIdentifier).FirstOrDefault();
                if (foundResource != null)
                {
                    result.Add(foundResource);
                }
            }
            return result.ToArray();
        }

        private bool IsCustomStatement(StatementInstance statementInstance)
        {
            // An identifier missing from the registry yields null, and null is never a
            // CustomStatement, so unknown statements count as not custom.
            return statementRegistry.Statements.FirstOrDefault(s => s.Identifier == statementInstance.StatementIdentifier) is CustomStatement;
        }

        private CustomStatementDefinition GetStatementDefinition(StatementInstance statementInstance)
        {
            // Returns null when no definition carries the instance's identifier; the caller
            // filters those out.
            return customStatementDefinitionManager.Definitions.FirstOrDefault(d => d.Identifier == statementInstance.StatementIdentifier);
        }

        /// <summary>
        /// Only the first Visual file of the project is considered; with none, no CadResources
        /// folder is made.
        /// </summary>
        private void ExportVisualResourceFiles(string folder, GplProject project)
        {
            GplFile visualDisplayFile = project.Files.FirstOrDefault(f => f.Kind == GplFileType.Visual);
            if (visualDisplayFile == null)
            {
                return;
            }

            visualDisplayDataManager.ReferenceFile(project, visualDisplayFile);

            visualDisplayDataManager.GetResourceLinks(project, visualDisplayFile, out VisualResourceLink[] visualResourceLinks);
            VisualResource[] visualResources = visualResourceLinks.Select(rl => rl.Resource).Distinct().ToArray();

            // The file is dereferenced as soon as the links are read; the copying that follows
            // uses only the VisualResource objects already collected.
            visualDisplayDataManager.DereferenceFile(project, visualDisplayFile);

            if (visualResources.Any())
            {
                string cadResourcesFolder = Path.Combine(folder, CadResourcesFolder);
                Directory.CreateDirectory(cadResourcesFolder);
                foreach (VisualResource res in visualResources)
                {
                    // Each resource is copied as a whole folder, from ResourceFolder/<Identifier>
                    // to CadResources/<Identifier>, with false passed to CopyFilesRecursively.
                    string resourceFolder = Path.Combine(visualResourceManager.ResourceFolder, res.Identifier);
                    string destFolder = Path.Combine(cadResourcesFolder, res.Identifier);
                    FileUtils.CopyFilesRecursively(resourceFolder, destFolder, false);
                }
            }
        }

        /// <summary>
        /// Shows a save dialog filtered to .zip that proposes the project name; for example, a
        /// project named Cell proposes Cell.zip. EnsureFileExists is false, so a new file name is
        /// accepted. Returns false on cancel, leaving fileName null.
        /// </summary>
        private bool GetFileName(GplProject project, out string fileName)
        {
            fileName = null;
            CommonSaveFileDialog dialog = new CommonSaveFileDialog();
            dialog.Title = languageService.GetLanguageText("CALVOBEX_ExportGplProjectToFolderArchiveCommand_Title");
            dialog.Filters.Add(new CommonFileDialogFilter(languageService.GetLanguageText("CALVOBEX_GplProjectArchiveFile"), ".zip"));
            dialog.DefaultExtension = ".zip";
            dialog.AddToMostRecentlyUsedList = false;
            dialog.EnsureFileExists = false;
            dialog.EnsurePathExists = true;
            dialog.EnsureReadOnly = false;
            dialog.EnsureValidNames = true;
            dialog.ShowPlacesList = true;
            dialog.DefaultFileName = project.Name + ".zip";

            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                fileName = dialog.FileName;
                return true;
            }

            return false;
        }
    }
}

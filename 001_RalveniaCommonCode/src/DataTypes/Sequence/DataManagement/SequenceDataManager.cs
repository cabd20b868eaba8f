using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.DataTypes.Sequence.Versioning;
using Ralvenia.Common.Code.Generation;

namespace Ralvenia.Common.Code.DataTypes.Sequence.DataManagement
{
    /// <summary>
    /// Describes a template data manager for project-based GPL file-derived data structures.
    /// </summary>
    public class SequenceDataManager : GplProjectFileDataManager<SequenceFileInformation>
    {
        #region Private Fields

        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IStatementRegistry statementRegistry;
        private readonly IGplFormatter gplFormatter;
        private readonly IModuleResourceFileHelper moduleResourceFileHelper;
        private readonly GplSequenceGenerator sequenceGenerator;
        private readonly GplProgramFileManager gplProgramFileManager;
        private readonly ProjectManager projectManager;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceDataManager"/> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        /// <param name="gplNameService">The service that determines legal symbol names and other GPL names.</param>
        /// <param name="statementRegistry">The statement registry.</param>
        /// <param name="gplFormatter">The gpl formatter.</param>
        /// <param name="moduleResourceFileHelper">The module resource file helper.</param>
        /// <param name="gplProgramFileManager">The gpl program file manager.</param>
        /// <param name="projectManager">Manager for project.</param>
        /// <param name="controller">The controller to use for scheduling and execution of tasks.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public SequenceDataManager(
            ILanguageService languageService,
            ILogService logService,
            IGplNameService gplNameService,
            IStatementRegistry statementRegistry,
            IGplFormatter gplFormatter,
            IModuleResourceFileHelper moduleResourceFileHelper,
            GplProgramFileManager gplProgramFileManager,
            ProjectManager projectManager,
            ControllerHelper controller)
            : base(
                languageService,
                logService,
                projectManager,
                controller,
                "SequenceDataManager")
        {
            this.languageService = languageService;
            this.logService = logService;
            this.statementRegistry = statementRegistry;
            this.gplFormatter = gplFormatter;
            this.moduleResourceFileHelper = moduleResourceFileHelper;
            
            this.gplProgramFileManager = gplProgramFileManager;
            this.projectManager = projectManager;

            // The name service is only passed to the generator and is not kept.
            this.sequenceGenerator = new GplSequenceGenerator(gplNameService, statementRegistry);

        }
        #endregion Public Constructors


        // File & Folder Information


        /// <summary>
        /// Gets the name of the GPL code file, which is guessed based on
        /// the name of the sequence file.
        /// </summary>
        /// <param name="project">
        /// Project that owns the file of interest.
        /// </param>
        /// <param name="file">
        /// This file's file is the subject of interest.
        /// </param>
        /// <returns>The file name.</returns>
        public string GetGplCodeFileName(GplProject project, GplFile file)
        {
            SequenceFileInformation fileInformation = GetFileHandle(project, file);
            if (fileInformation == null)
            {
                return null;
            }

            // Only a loaded sequence file gets a code file name; the extension is swapped, e.g.
            // "Pick.gplraw" becomes "Pick.gpl".
            return Path.ChangeExtension(file.Name, ".gpl");
        }

        /// <summary>
        /// Gets the GPL code file, which was generated based on
        /// the name of the sequence file.
        /// </summary>
        /// <param name="project">
        /// Project that owns the file of interest.
        /// </param>
        /// <param name="file">
        /// This file's file is the subject of interest.
        /// </param>
        /// <returns>The file name.</returns>
        public GplFile GetGplCodeFile(GplProject project, GplFile file)
        {
            string expectedName = GetGplCodeFileName(project, file);
            if (string.IsNullOrEmpty(expectedName))
            {
                return null;
            }

            // Matched ignoring case.
            return project.Files.FirstOrDefault(f => string.Compare(f.Name, expectedName, true) == 0);
        }     

        /// <summary>
        /// Gets the Resource GPL file that gets generated based on
        /// the sequence.
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        public GplFile GetResourceFile(GplProject project)
        {
            string gplText;
            return GetResourceFile(project, out gplText);
        }

        // Misc Informational Methods


        /// <summary>
        /// Gets a copy of the sequence for the specified file on the specified project.
        /// </summary>
        /// <param name="project"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public GplSequence GetShadowCopy(GplProject project, GplFile file)
        {
            GplSequence sequence = null;
            
            PerformLockedOperation(
                () =>
                {
                            try
                            {
                                // First try to get from top-level (project) file information.
                                SequenceFileInformation fi = GetFileHandle(project, file);
                                if (fi != null)
                                {
                                    // Round-trips through the serialized form so edits to the copy
                                    // never touch the loaded sequence. The name is copied
                                    // separately.
                                    string serializedForm = fi.Sequence.Save("");
                                    sequence = DataTypeBase.Deserialize(languageService, logService, serializedForm) as GplSequence;
                                    sequence.Name = fi.Sequence.Name;
                                }

                                else
                                {
                                    // If not loaded in project level, load from file storage so that we crack it.
                                    sequence = LoadSequenceFile(project, file);
                                    // A copy loaded from storage is upgraded to the current
                                    // version, but it is neither registered nor marked modified.
                                    SequenceVersionManager vm = new SequenceVersionManager(statementRegistry, sequence);
                                    if (!vm.IsVersionInSync)
                                    {
                                        vm.Update();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Errors are logged and swallowed; the caller gets null or a
                                // partly built copy.
                                LogException(ex);
                            }
                });

            return sequence;
        }

        /// <summary>
        /// Gets the sequence for a single {project and file}.
        /// </summary>
        /// <param name="project">The {project} in which the {file} of interest
        /// should appear (and presumably is reflected as an existing file of
        /// the appropriate type).</param>
        /// <param name="file">The {file} for which information is requested.</param>
        /// <returns>The sequence for the file.</returns>
        public GplSequence GetSequence(GplProject project, GplFile file)
        {
            SequenceFileInformation fileInformation = GetFileHandle(project, file);
            if (fileInformation == null)
            {
                return null;
            }
            return fileInformation.Sequence;
        }


        // Some File Operations


        public ValidationError[] Validate(GplProject project, GplFile file)
        {
            SequenceFileInformation fileInformation = GetFileHandle(project, file);

            // Files that are not loaded have no validator and yield no errors.
            if (fileInformation == null)
                return new ValidationError[0];

            ValidationError[] errors = new ValidationError[0];

            PerformLockedOperation(() =>
                {
                    GplSequenceValidator validator = fileInformation.SequenceValidator;
                    validator.Validate();
                    errors = validator.Errors;
                });

            return errors;
        }

        /// <summary>
        /// Determines which resources exist in the sequence that are referenced to the project, but which 
        /// have no corresponding file in the project.
        /// </summary>
        /// <param name="project"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public StatementResource[] GetMissingProjectLevelResources(GplProject project, GplFile file)
        {
            SequenceFileInformation fileInformation = GetFileHandle(project, file);
            if (fileInformation == null)
            {
                return new StatementResource[0];
            }

            // There's an Resource.gpl in the project, and it's has been set up to communicate the
            // latest state of the resources from this file.
            string resourceGplText;
            GplFile resourceFile = GetResourceFile(project, out resourceGplText);           

            GplSequence sequence = fileInformation.Sequence;
            // Only ProjectInclude resources are considered here.
            List<StatementResource> expectedResources = SequenceUtils.GetStatementResources(statementRegistry, sequence).Where(
                r => r.Mode == ResourceMode.ProjectInclude).ToList();

            // The resource file doesn't even exist?
            if (resourceFile == null)
            {
                // With no Resource.gpl, every project-include resource is reported.
                return expectedResources.ToArray();
            }

            ModuleResourceInfo[] actualResources = moduleResourceFileHelper.GetResourceDetails(resourceGplText);

            List<StatementResource> outOfDateResources = new List<StatementResource>();
            // Iterates over a copy because matching resources are removed from expectedResources
            // inside the loop.
            foreach (StatementResource resource in expectedResources.ToArray())
            {
                ModuleResourceInfo info = actualResources.FirstOrDefault(
                    r => r.Identifier == resource.Identifier);
                // Resources absent from Resource.gpl or at another version are reported without
                // checking project files; only the rest go on to the file check below.
                if (info == null || info.Version != resource.VersionNumber)
                {
                    outOfDateResources.Add(resource);
                    expectedResources.Remove(resource);
                }
            }

            // Put together a list of all resources that are actively being referenced.
            foreach (StatementResource resource in expectedResources)
            {
                List<string> missingResourceNames = new List<string>();
                if (resource is InstalledFileResource)
                {                    
                    // For an installed file resource, any one of its expected names present in the
                    // project counts as found.
                    missingResourceNames.AddRange((resource as InstalledFileResource).ExpectedResourceNames);
                }
                else
                {
                    missingResourceNames.Add(resource.FileName);
                }

                bool resourceExists = false;
                foreach (string name in missingResourceNames)
                {
                    resourceExists = project.Files.Any(p => string.Compare(p.Name, name, true) == 0);
                    if (resourceExists)
                        break;
                }

                if (!resourceExists)
                {
                    outOfDateResources.Add(resource);
                }
            }

            return outOfDateResources.ToArray();
        }

        /// <summary>
        /// Determines whether the file has any project level resources missing.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="file">The file.</param>
        /// <returns></returns>
        public bool AreProjectLevelResourcesMissing(GplProject project, GplFile file)
        {
            if (GetMissingProjectLevelResources(project, file).Any())
            {
                return true;
            }
            
            string resourceGplText;
            GplFile resourceFile = GetResourceFile(project, out resourceGplText);
            // Also true when Resource.gpl is absent, even if the sequence needs no resources.
            return (resourceFile == null);
        }

        /// <summary>
        /// Generates the specified sequence, analyzes the contents of the GPL code file for
        /// the project, and saves as appropriate.
        /// </summary>
        /// <param name="project"></param>
        /// <param name="file"></param>
        public void GenerateAndUpdate(GplProject project, GplFile file)
        {
            PerformLockedOperation(() =>
            {
                string moduleContents;
                // The segment map is replaced here, before the module is written, so it matches
                // the code UpdateSequenceGplFile saves. All three steps run under one lock.
                Generate(project, file, true, out moduleContents);
                UpdateSequenceGplFile(project, file, moduleContents);
                UpdateResources(project, file);    
            });                
        }

        /// <summary>
        /// Compares the current {project and file} to detect hando-edits.
        /// </summary>
        /// <param name="project">{project} of interest.</param>
        /// <param name="file">{file} of intererest.</param>
        /// <returns></returns>
        public bool CheckForDifferences(GplProject project, GplFile file)
        {
            bool isEqual = false;
            PerformLockedOperation(() =>
            {
                // True means the generated code and the resources both match; the resource check
                // runs only when the code already matches.
                isEqual = this.IsSequenceGplEqual(project, file);
                if (isEqual)
                {
                    isEqual = IsResourceModuleEqual(project, file);
                }                               
            });

            return isEqual;
        }

        /// <summary>
        /// Updates the project to add all those project-level resource files that should be there.
        /// </summary>
        /// <param name="project"></param>
        /// <param name="file"></param>
        public void UpdateProjectLevelResources(GplProject project, GplFile file)
        {
            // The missing list is computed once, before the loop. After each add it waits up to 20
            // seconds for background project work to finish.
            foreach (StatementResource resource in GetMissingProjectLevelResources(project, file))
            {
                ProjectManager.AddProjectFile(project, resource.FileName, resource.Data);
                Wait(() => !ProjectManager.IsBackgroundExecuting, 20000);
            }

            string gplText;
            if (GetResourceFile(project, out gplText) == null)
            {
                // Runs after the resource files are added, so a project with none still gets a
                // default Resource.gpl.
                projectManager.AddDefaultResourceFile(project);
                Wait(() => !ProjectManager.IsBackgroundExecuting, 20000);
            }
        }

        /// <summary>
        /// Checks to see if an older file needs to be upgraded. Performs upgrades and adds
        /// files as necessary to support the upgrade.
        /// </summary>
        /// <param name="project">Project that owns the file of interest.</param>
        /// <param name="file">This file's file is the subject of interest.</param>
        public void CheckForVersionUpgrade(GplProject project, GplFile file)
        {
            // Precondition: the file must already be loaded, since GetSequence returns null
            // otherwise.
            GplSequence sequence = this.GetSequence(project, file);

            // Version 1.0 -> 2.0
            if (sequence.Version == 1)
            {
                // Remove the resource GPL, if it exists. Too voilate to try to be backwards-compatible.
                string resourceGplText;
                GplFile resourceFile = GetResourceFile(project, out resourceGplText);
                if (resourceFile != null)
                {
                    // Each deletion waits up to 20 seconds for background project work.
                    projectManager.DeleteProjectFile(project, resourceFile);
                    Wait(() => !ProjectManager.IsBackgroundExecuting, 20000);
                }

                // Now remove the include files from the project.
                List<StatementResource> includedResources = SequenceUtils.GetStatementResources(this.statementRegistry, sequence).Where(
                    r => r.Mode == ResourceMode.ProjectInclude).ToList();

                foreach (StatementResource includeResource in includedResources)
                {
                    // Include files are found by name, ignoring case; names not in the project are
                    // skipped.
                    GplFile projectCopy = project.Files.Where(f => string.Compare(f.Name, includeResource.FileName, true) == 0).FirstOrDefault();
                    if (projectCopy != null)
                    {
                        projectManager.DeleteProjectFile(project, projectCopy);
                        Wait(() => !ProjectManager.IsBackgroundExecuting, 20000);
                    }
                }

                // Update the version to its current edition.
                sequence.Version = 2;
            }
        }

        /// <summary>
        /// Determines whether the content of the Module file is consistent with content of the sequnce's generated content.
        /// </summary>
        /// <returns></returns>
        private bool IsSequenceGplEqual(GplProject project, GplFile file)
        {
            string moduleContents;
            // Passes false so a comparison never replaces the sequence's segment map.
            Generate(project, file, false, out moduleContents);

            GplFile childFile = GetGplCodeFile(project, file);

            SequenceFileInformation fileInformation = GetFileHandle(project, file);
            if (fileInformation == null)
            {
                return false;
            }
            string gplText = gplProgramFileManager.GetFileText(project, childFile);

            // Compared through the formatter rather than by plain string equality.
            return gplFormatter.AreEqual(gplText, moduleContents);
        }

        /// <summary>
        /// Determines whether all resources that are customer defined in the sequence are consistent with the resource file project.
        /// </summary>
        /// <returns></returns>
        private bool IsResourceModuleEqual(GplProject project, GplFile file)
        {
            SequenceFileInformation fileInformation = GetFileHandle(project, file);
            if (fileInformation == null)
            {
                return false;
            }
            GplSequence sequence = fileInformation.Sequence;
            // Takes resources of every mode from the states, not only ProjectInclude ones. A
            // sequence with no resources counts as equal even without a Resource.gpl.
            StatementResource[] expectedResources = SequenceUtils.GetStatementResources(statementRegistry, sequence.States).ToArray();
            if (expectedResources.Any() == false)
            {
                return true;
            }

            string resourceGplText;
            GplFile resourceFile = GetResourceFile(project, out resourceGplText);
            if (resourceFile == null)
            {
                return false;
            }
            ModuleResourceInfo[] actualResources = moduleResourceFileHelper.GetResourceDetails(resourceGplText);

            bool isEqual = true;
            foreach (StatementResource resource in expectedResources)                
            {
                ModuleResourceInfo info = actualResources.FirstOrDefault(
                    r => r.Identifier == resource.Identifier);
                if (info == null || info.Version != resource.VersionNumber)
                {
                    isEqual = false;
                    break;
                }
            }
            return isEqual;
        }

        /// <summary>
        /// A slave to UpdateResources.  Based on a newly generated set of text from the gpl sequence, this updates
        /// the GPL program file (in this instance, ControlModule.gpl) with the new updated info from the sequence.
        /// </summary>
        /// <param name="project"></param>
        /// <param name="file"></param>
        /// <param name="moduleContents"></param>
        private void UpdateSequenceGplFile(GplProject project, GplFile file, string moduleContents)
        {
            // Formatted before splitting on the platform line break, so the document receives one
            // entry per line.
            string[] additionLines = gplFormatter.Format(moduleContents).Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

            GplFile childFile = GetGplCodeFile(project, file);

            
            // This prevents the child file from getting deleted when there is a change but no lines added.
            gplProgramFileManager.ReferenceFile(project, childFile);
            gplProgramFileManager.UpdateDocument(project, childFile, additionLines);
            gplProgramFileManager.DereferenceFile(project, childFile);
        }

        /// <summary>
        /// Updates the appropriate, referenced resource file to add/update
        /// </summary>
        /// <param name="project"></param>
        /// <param name="file"></param>
        private void UpdateResources(GplProject project, GplFile file)
        {
            SequenceFileInformation fileInformation = GetFileHandle(project, file);
            if (fileInformation == null)
            {
                return;
            }
            GplSequence sequence = fileInformation.Sequence;
            StatementResource[] includedResources = SequenceUtils.GetStatementResources(statementRegistry, sequence.States).ToArray();
            if (includedResources.Any() == false)
            {
                return;
            }

            string resourceGplText;
            GplFile resourceFile = GetResourceFile(project, out resourceGplText);
            if (resourceFile == null)
            {
                // Without Resource.gpl nothing is written here; UpdateProjectLevelResources
                // creates that file.
                return;
            }
            ModuleResourceInfo[] actualResources = moduleResourceFileHelper.GetResourceDetails(resourceGplText);

            bool isModified = false;
            foreach (StatementResource resource in includedResources)
            {
                ModuleResourceInfo info = actualResources.FirstOrDefault(
                    r => r.Identifier == resource.Identifier);
                if (info != null)
                {
                    if (info.Version != resource.VersionNumber)
                    {
                        // A changed version is removed and then added again before End Module, so
                        // the block moves to the end of the module. Blocks the sequence no longer
                        // uses are left in the file.
                        resourceGplText = moduleResourceFileHelper.RemoveResource(resource.Identifier, resourceGplText);
                        resourceGplText = moduleResourceFileHelper.AddResource(resource, resourceGplText);
                        isModified = true;
                    }
                }
                else
                {
                    resourceGplText = moduleResourceFileHelper.AddResource(resource, resourceGplText);
                    isModified = true;
                }
            }
            
            // The file is rewritten only when a block was added or replaced.
            if (isModified)
            {
                string[] additionLines = gplFormatter.FormatLines(resourceGplText, true);

                gplProgramFileManager.ReferenceFile(project, resourceFile);
                gplProgramFileManager.UpdateDocument(project, resourceFile, additionLines);
                gplProgramFileManager.DereferenceFile(project, resourceFile);
            }
        }

        /// <summary>
        /// Gets the resource GPL file.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="gplText">The GPL text.</param>
        /// <returns></returns>
        private GplFile GetResourceFile(GplProject project, out string gplText)
        {
            gplText = null;
            // The resource module is always the project file named Resource.gpl, matched ignoring
            // case. gplText stays null when it is absent.
            GplFile resourceFile = project.Files.FirstOrDefault(f => string.Compare(f.Name, "Resource.gpl", true) == 0);
            if (resourceFile != null)
            {
                gplText = gplProgramFileManager.GetFileText(project, resourceFile);
            }
            return resourceFile;
        }
        #region File Management Methods

        /// <summary>
        /// Ensures that the sequence is generated, and then gets the contents of the module.  Does not show the errors or
        /// update the RTF, but does update the segmentMap.  This is used primarily for detecting differences between the
        /// current GPL and the current sequence.
        /// </summary>
        /// <param name="project"></param>
        /// <param name="file"></param>
        /// <param name="moduleContents"></param>
        private void Generate(GplProject project, GplFile file, bool updateSegmentMap, out string moduleContents)
        {
            moduleContents = null;
            
            SequenceFileInformation fileInformation = GetFileHandle(project, file);
            if (fileInformation == null)
            {
                return;
            }

            string contents = null; 
            PerformLockedOperation(() =>
                {
                    // The sequence takes its name from the file before generating, e.g.
                    // "Pick.gplraw" gives "Pick", so generation sees the file's current name.
                    fileInformation.Sequence.Name = Path.GetFileNameWithoutExtension(file.Name);
                    GplSegmentMap newSegmentMap;
                    sequenceGenerator.Generate(fileInformation.Sequence, out contents, out newSegmentMap);
                    if (updateSegmentMap)
                    {
                        fileInformation.Sequence.SegmentMap = newSegmentMap;
                    }
                });

            moduleContents = contents;
        }

        /// <summary>
        /// Loads the child file for the sequence file, and then the sequence itself.
        /// </summary>
        /// <param name="project"></param>
        /// <param name="file"></param>
        /// <returns></returns>       
        private GplSequence LoadSequenceFile(GplProject project, GplFile file)
        {
            if (!project.IsCacheValid)
            {
                // The sequence is read from the cache folder, so the cache is refreshed first;
                // both steps wait up to 20 seconds.
                ProjectManager.UpdateCache(project, 20000);
                Wait(() => project.IsCacheValid, 20000);
            }


            GplSequence sequence = null;
            string inputFileName = Path.Combine(project.CachePath, file.Name);
            if (File.Exists(inputFileName))
            {
                string inputText = File.ReadAllText(inputFileName);
                sequence = DataTypeBase.Deserialize(languageService, logService, inputText) as GplSequence;
                sequence.Name = Path.GetFileNameWithoutExtension(file.Name);
            
            }

            else
            {
                // A file with no cached copy starts as an empty sequence instead of failing.
                sequence = new GplSequence(this.languageService, this.logService);
            }

            return sequence;
        }

        #endregion File Management Methods


        #region File Operations

        /// <summary>
        /// Informs the file manager that a new '.gplraw' file has been added to a project.
        /// The 'file' already belongs to the 'project'.
        /// </summary>
        protected override void OnLoadFile(GplProject project, GplFile file)
        {
            SequenceFileInformation fileInformation = GetFileHandle(project, file);

            // Loading is idempotent: a file already tracked keeps its in-memory sequence.
            if(fileInformation != null)
            {
                // file already loaded
                return;
            }

            GplSequence sequence = LoadSequenceFile(project, file);
            SequenceVersionManager vm = new SequenceVersionManager(statementRegistry, sequence);
            if (!vm.IsVersionInSync)
            {
                vm.Update();
                // Marked modified so the upgraded format gets saved.
                file.IsModified = true;
            }
            fileInformation = new SequenceFileInformation(project, file);
            fileInformation.Sequence = sequence;
            fileInformation.SequenceValidator = new GplSequenceValidator(this.languageService, this.statementRegistry, sequence);

            AddFileInformation(fileInformation);
        }

        /// <summary>
        /// Save {fileInformation} to the "cache" folder for projects
        /// on the local machine.
        /// </summary>
        /// <param name="project">Project that owns the file of interest.</param>
        /// <param name="file">This file's file is the subject of interest.</param>
        /// <param name="fileInformation">This information is persisted to
        /// the "cache" folder for projects on the local machine.</param>
        protected override void OnSaveFile(GplProject project, GplFile file, SequenceFileInformation fileInformation)
        {
            string outputFilename = Path.Combine(project.CachePath, file.Name);
            // Writes into the cache folder under the file's own name, which is where
            // LoadSequenceFile reads it back.
            string text = fileInformation.Sequence.Save("");
            FileUtils.WriteAllText(outputFilename, text);
        }

        /// <summary>
        /// Perform shut-down and tear-down tasks for the {file} as part of the
        /// pending dispose of the file in the {project}.
        /// </summary>
        /// <param name="project">Project that owns the file of interest, which
        /// is about to be disposed.</param>
        /// <param name="file">This file's file is the subject of interest, which
        /// is about to be disposed.</param>
        /// <param name="fileInformation"></param>
        protected override void OnUnloadFile(GplProject project, GplFile file, SequenceFileInformation fileInformation)
        {
            // Nothing to do.
        }

        #endregion File Operations

    }
}

/*
 * Prepares and starts a run of the execution project: it saves pending edits, checks the project's
 * sequence files through the SequenceDataManager, compiles, sends the stored breakpoints and then
 * asks the ExecutionManager to run the project. OnBeforeExecution holds every user prompt and
 * decides whether the run goes ahead. OnExecute does the background work, waiting on each
 * manager's IsBackgroundExecuting flag between steps so each step starts after the previous one
 * has finished. The save-mode flag is raised through saveModeChangedHelper(true) only when the run
 * is allowed, and OnExecute lowers it in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ralvenia.Common.Code;
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    /// <summary>
    /// Dynamic Command
    /// </summary>
    internal class StartProjectCommand : BackgroundCommandBase
    {
        private readonly ILogService logService;
        private readonly ILanguageService languageService;
        /// <summary>
        /// Handed to RunProject unchanged and fixed for the life of this instance, so starting with
        /// and without a break takes separate instances.
        /// </summary>
        private readonly bool startWithBreak;
        private readonly IStatementRegistry statementRegistry;
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly ProjectManager projectManager;
        private readonly ExecutionManager executionManager;
        private readonly ExecutionState executionState;
        /// <summary>
        /// Used only while checking sequence files, where each file is referenced before its checks
        /// and dereferenced after.
        /// </summary>
        private readonly SequenceDataManager sequenceDataManager;
        private readonly IWorkingSource workingSource;
        private readonly Func<GplProject> getExecutionProject;
        private readonly Action<GplProject, GplFile> saveProjectFileHelper;
        private readonly Action<bool> saveModeChangedHelper;

        public StartProjectCommand(
            ILogService logService,
            ILanguageService languageService,
            bool startWithBreak,
            IStatementRegistry statementRegistry,
            IGDSPromptService calvoBexPromptService,
            ProjectManager projectManager,
            ExecutionManager executionManager,
            ExecutionState executionState,
            SequenceDataManager sequenceDataManager,
            IWorkingSource workingSource,
            Func<GplProject> getExecutionProject,
            Action<GplProject, GplFile> saveProjectFileHelper,
            Action<bool> saveModeChangedHelper) : base(logService)
        {
            this.logService = logService;
            this.languageService = languageService;
            this.startWithBreak = startWithBreak;
            this.statementRegistry = statementRegistry;
            this.calvoBexPromptService = calvoBexPromptService;
            this.projectManager = projectManager;
            this.executionManager = executionManager;
            this.executionState = executionState;
            this.sequenceDataManager = sequenceDataManager;
            this.workingSource = workingSource;
            this.getExecutionProject = getExecutionProject;
            this.saveProjectFileHelper = saveProjectFileHelper;
            this.saveModeChangedHelper = saveModeChangedHelper;
        }

        protected override bool OnCanExecute()
        {
            var project = this.getExecutionProject();

            // Same enable rule as compiling: no other work running, a project present and that
            // project idle on the ExecutionManager.
            return !this.workingSource.IsRunning && project != null && this.executionManager.IsProjectIdle(project.Name);
        }

        protected override bool OnBeforeExecution()
        {
            var project = this.getExecutionProject();
            if (project == null)
            {
                return false;
            }

            if (project.IsModified)
            {
                var save = this.calvoBexPromptService.ConfirmProjectSaveForOperation(project);
                if (save)
                {
                    foreach (var file in project.Files)
                    {
                        this.saveProjectFileHelper(project, file);
                    }
                }

                // A declined save ends the start here, before any sequence check, and leaves the
                // save-mode flag untouched.
                if (!save)
                {
                    return false;
                }
            }

            // Sequence files are only checked when the project cache is valid; otherwise the start
            // proceeds without checks and OnExecute refreshes the cache before compiling.
            if (project.IsCacheValid)
            {
                var syncState = this.ValidateProjectSequences(project, out var sequenceName);
                var openAnyway = false;
                // Each failing state shows its own confirmation naming the first failing sequence
                // file, and the user's answer decides whether to run anyway. For example, a file
                // reported OutOfSync runs only if ConfirmRunProjectWithOutOfSyncSequence returns
                // true.
                switch (syncState)
                {
                    case SequenceSyncState.Valid:
                        openAnyway = true;
                        break;

                    case SequenceSyncState.GplFileDoesNotExist:
                        openAnyway = this.calvoBexPromptService.ConfirmRunProjectWithMissingSequenceGplFile(project, sequenceName);
                        break;

                    case SequenceSyncState.SequenceMissingResources:
                        openAnyway = this.calvoBexPromptService.ConfirmRunProjectWithMissingSequenceResources(project, sequenceName);
                        break;

                    case SequenceSyncState.SequenceHasErrors:
                        openAnyway = this.calvoBexPromptService.ConfirmRunProjectWithSequenceInError(project, sequenceName);
                        break;

                    case SequenceSyncState.OutOfSync:
                        openAnyway = this.calvoBexPromptService.ConfirmRunProjectWithOutOfSyncSequence(project, sequenceName);
                        break;
                }

                if (openAnyway)
                {
                    this.saveModeChangedHelper(true);
                }

                // A refusal returns false without raising the save-mode flag.
                return openAnyway;
            }

            this.saveModeChangedHelper(true);

            return true;
        }

        protected override void OnExecute()
        {
            try
            {
                var project = this.getExecutionProject();
                if (project == null)
                {
                    return;
                }

                // A modified project is saved and compiled; an unmodified one only refreshes an
                // invalid cache before compiling. Each step waits for the matching manager to
                // leave its background work, with a limit of 15000, before the next step starts.
                if (project.IsModified)
                {
                    this.projectManager.SaveProject(project);
                    this.WaitCondition(() => !this.projectManager.IsBackgroundExecuting, 15000);
                    this.executionManager.CompileProject(project.Name);
                    this.WaitCondition(() => !this.executionManager.IsBackgroundExecuting, 15000);
                }
                else
                {
                    if (!project.IsCacheValid)
                    {
                        // 20000 is passed to UpdateCache itself, separate from the 15000 limit on
                        // the wait that follows.
                        this.projectManager.UpdateCache(project, 20000);
                        this.WaitCondition(() => !this.projectManager.IsBackgroundExecuting, 15000);
                    }

                    this.executionManager.CompileProject(project.Name);
                    this.WaitCondition(() => !this.executionManager.IsBackgroundExecuting, 15000);
                }

                // Breakpoints are sent after compiling and before RunProject, so the run starts
                // with them already applied.
                this.ApplyBreakpoints(project);
                this.executionManager.RunProject(project.Name, this.startWithBreak);
            }
            finally
            {
                this.saveModeChangedHelper(false);
            }
        }

        private void ApplyBreakpoints(GplProject project)
        {
            var projectNames = new List<string> { project.Name };
            projectNames.AddRange(project.ProjectLibraries);
            foreach (var projectName in projectNames)
            {
                var subProject = this.projectManager.MemoryProjects.FirstOrDefault(p => p.Name == projectName);
                if (subProject != null)
                {
                    var breakpoints = this.executionState.Breakpoints.Where(b => b.ProjectName == projectName).ToArray();

                    var fileBreakpointLines = new Dictionary<string, int[]>();
                    foreach (var file in subProject.Files)
                    {
                        if (file.Kind == GplFileType.Code)
                        {
                            var lines = breakpoints.Where(b => b.FileName == file.Name).Select(b => b.FileLine)
                                .ToArray();
                            if (lines.Any())
                            {
                                // Dictionary.Add throws on a repeated key, so this relies on file
                                // names being unique within one project.
                                fileBreakpointLines.Add(file.Name, lines);
                            }
                        }
                    }

                    this.executionManager.ApplyBreakpoints(subProject.Name, fileBreakpointLines);
                    // Each project's call is waited on before the next project's breakpoints are
                    // sent.
                    this.WaitCondition(() => !this.executionManager.IsBackgroundExecuting, 15000);
                }
            }
        }

        /// <summary>
        /// Checks each sequence file of the project in order and stops at the first one that isn't
        /// Valid, returning its state and putting its name in sequenceName. With no sequence files,
        /// or with all of them valid, the result is Valid and sequenceName stays empty.
        /// </summary>
        private SequenceSyncState ValidateProjectSequences(GplProject project, out string sequenceName)
        {
            sequenceName = string.Empty;
            var sequenceFiles = project.Files.Where(f => f.Kind == GplFileType.Sequence);
            if (!sequenceFiles.Any())
            {
                return SequenceSyncState.Valid;
            }

            foreach (var file in sequenceFiles)
            {
                // The file is referenced in the SequenceDataManager for the length of its checks
                // and dereferenced right after, before the result is looked at.
                this.sequenceDataManager.ReferenceFile(project, file);
                var isInSync = this.ValidateSequenceFile(project, file);
                this.sequenceDataManager.DereferenceFile(project, file);
                if (isInSync != SequenceSyncState.Valid)
                {
                    sequenceName = file.Name;
                    return isInSync;
                }
            }

            return SequenceSyncState.Valid;
        }

        /// <summary>
        /// Runs the checks in a fixed order and returns the first that fails: no GPL code file,
        /// then validation errors, then missing project-level resources, then differences. A file
        /// that both has errors and lacks resources is therefore reported as SequenceHasErrors.
        /// </summary>
        private SequenceSyncState ValidateSequenceFile(GplProject project, GplFile file)
        {
            var gplAst = this.sequenceDataManager.GetGplCodeFile(project, file);
            if (gplAst == null)
            {
                return SequenceSyncState.GplFileDoesNotExist;
            }

            if (this.sequenceDataManager.Validate(project, file).Any())
            {
                return SequenceSyncState.SequenceHasErrors;
            }

            if (this.sequenceDataManager.AreProjectLevelResourcesMissing(project, file))
            {
                // At least one resource isn't available at the project level.
                return SequenceSyncState.SequenceMissingResources;
            }

            // A false result from CheckForDifferences is read as out of sync; only true lets the
            // file count as Valid.
            if (!this.sequenceDataManager.CheckForDifferences(project, file))
            {
                return SequenceSyncState.OutOfSync;
            }

            return SequenceSyncState.Valid;
        }

        /// <summary>
        /// Outcome of a sequence check: Valid runs without asking, and each other value picks the
        /// prompt shown in OnBeforeExecution.
        /// </summary>
        private enum SequenceSyncState
        {
            Valid,
            GplFileDoesNotExist,
            SequenceHasErrors,
            SequenceMissingResources,
            OutOfSync
        }
    }
}

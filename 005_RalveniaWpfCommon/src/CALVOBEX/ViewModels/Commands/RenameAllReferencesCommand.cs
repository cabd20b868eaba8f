/*
 * Renames every reference to the first symbol in ReferenceSettings.References across the selected
 * project. OnBeforeExecution asks for the new name and rejects it when any Object file of the
 * project already declares a variable with that name, ignoring case. The entered name is stored in
 * newReferenceName, which OnExecute reads. OnExecute gathers all references, shows them through
 * updateResults, and applies replaceResult in a fixed order. GPL text results come first, per file
 * and from the highest offset down. Sequence results follow, then visual display results. Finally
 * the file that was selected at the start is reopened.
 */
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Gpl;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Sequence;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Reference;
using Ralvenia.Wpf.Common.Resources.Services.Compilation;
using Ralvenia.Wpf.Common.Resources.Services.Find;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System.Linq;
using System.Windows;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class RenameAllReferencesCommand : BackgroundCommandBase
    {
        private readonly ILanguageService languageService;
        private readonly IProjectCompilationHelper projectCompilationHelper;
        private readonly ExecutionManager executionManager;
        private readonly ProjectManager projectManager;
        private readonly IGDSPromptService calvobexPromptService;

        private readonly System.Func<GplProject> getSelectedProject;
        private readonly System.Func<GplFile> getSelectedFile;

        private readonly ReferenceSettings referenceSettings;

        private readonly GpoDataManager gpoDataManager;
        private readonly SequenceDataManager sequenceDataManager;
        private readonly IStatementRegistry statementRegistry;
        private readonly VisualDisplayDataManager visualDisplayDataManager;

        private readonly System.Action<FindResultBase[]> updateResults;
        private readonly System.Action<FindResultBase, string> replaceResult;
        private readonly System.Action<GplProject, GplFile> openAction;

        /// <summary>
        /// Written through the out parameter of ShowRenameSymbolUI even when the dialog is not
        /// confirmed, and read by OnExecute. It keeps its last value between runs.
        /// </summary>
        private string newReferenceName;

        public RenameAllReferencesCommand(ILanguageService languageService,
                                          ILogService logService,
                                          IGDSPromptService calvobexPromptService,
                                          IProjectCompilationHelper projectCompilationHelper,
                                          ExecutionManager executionManager,
                                          ProjectManager projectManager,
                                          ReferenceSettings referenceSettings,
                                          GpoDataManager gpoDataManager,
                                          SequenceDataManager sequenceDataManager,
                                          IStatementRegistry statementRegistry,
                                          VisualDisplayDataManager visualDisplayDataManager,
                                          System.Func<GplProject> getSelectedProject,
                                          System.Func<GplFile> getSelectedFile,
                                          System.Action<FindResultBase[]> updateResults,
                                          System.Action<FindResultBase, string> replaceResult,
                                          System.Action<GplProject, GplFile> openAction)
            :base(logService)
        {
            this.languageService = languageService;
            this.calvobexPromptService = calvobexPromptService;
            this.projectCompilationHelper = projectCompilationHelper;
            this.executionManager = executionManager;
            this.projectManager = projectManager;

            this.referenceSettings = referenceSettings;

            this.gpoDataManager = gpoDataManager;
            this.sequenceDataManager = sequenceDataManager;
            this.statementRegistry = statementRegistry;
            this.visualDisplayDataManager = visualDisplayDataManager;

            this.getSelectedProject = getSelectedProject;
            this.getSelectedFile = getSelectedFile;

            this.updateResults = updateResults;
            this.replaceResult = replaceResult;
            this.openAction = openAction;
        }

        protected override bool OnCanExecute()
        {
            var project = getSelectedProject();

            // Requires a selected project that is not running on the controller and at least one
            // entry in References, because only the first entry is renamed.
            return project != null && !executionManager.IsProjectRunning(project.Name) && referenceSettings.References.Length > 0;
        }

        protected override bool OnBeforeExecution()
        {
            var project = getSelectedProject();
            // Only the first reference is used. Any further entries in References are ignored by
            // this command.
            var reference = referenceSettings.References.FirstOrDefault();

            if (project == null || reference == null)
            {
                return false;
            }

            // The dialog is seeded with the current symbol name, and success reflects whether the
            // user confirmed a new one.
            var success = calvobexPromptService.ShowRenameSymbolUI(reference.Name, out newReferenceName);

            if (success)
            {
                // Objects cannot be copied/renamed to GPLs..., so check that first, although they will fail to find
                if (project.ProjectFiles.Where(f => f.Kind == GplFileType.Object).Any(f => DoesVariableExist(project, f, newReferenceName)))
                {
                    // A clash in any Object file notifies the user and turns success false. The
                    // Any call stops at the first Object file that declares the name, so files
                    // after it are not read.
                    calvobexPromptService.NotifyVariableExists(project, newReferenceName);
                    success = false;
                }
            }

            return success;
        }

        protected override void OnExecute()
        {
            var file = getSelectedFile();
            var project = getSelectedProject();
            var reference = referenceSettings.References.FirstOrDefault();

            // The running state is checked again here, because the project may have started on the
            // controller after CanExecute and the rename dialog.
            if (project == null || reference == null || executionManager.IsProjectRunning(project.Name))
            {
                return;
            }

            // The returned array mixes GPL text, sequence and visual display results. These are
            // filtered by type below, and each type is replaced in its own pass.
            var results = ReferenceSettings.FindAllReferences(languageService,
                                                              projectManager,
                                                              projectCompilationHelper,
                                                              referenceSettings,
                                                              gpoDataManager,
                                                              sequenceDataManager,
                                                              statementRegistry,
                                                              visualDisplayDataManager,
                                                              project,
                                                              reference);

            // Update the results window
            updateResults(results);

            // Group the results by file
            var groups = results.OfType<GplFindResult>().GroupBy(r => r.File)
                                                        .ToDictionary(t => t.Key, t => t.ToList().OrderByDescending(d => d.StartOffset).ToArray());


            // Work backwards through the results of each file
            foreach (var fileGroup in groups)
            {
                // Results are sorted by descending StartOffset, so later text is edited before
                // earlier text and the earlier offsets stay valid. For example, with matches at
                // offsets 10 and 50, renaming at 50 first leaves offset 10 untouched. Renaming at
                // 10 first would shift the second match by the difference in name lengths.
                foreach (var result in fileGroup.Value)
                {
                    // Add the result, which will ensure the file is included in the appropriate compilation
                    this.replaceResult(result, newReferenceName);

                    // Object files only get a single rename
                    if (result.File.Kind == GplFileType.Object)
                    {
                        // The break leaves only this file's inner loop, and the outer loop
                        // continues with the next file. Because of the descending sort, the one
                        // result replaced in an Object file is the one with the largest
                        // StartOffset.
                        break;
                    }
                }
            }

            // Sequences must be done after, as the GpoDataCollection is changed when files are compiled
            foreach (var sequenceResult in results.OfType<SequenceFindResult>())
            {
                // Sequence results are replaced in the order FindAllReferences returned them, with
                // no sorting or grouping.
                this.replaceResult(sequenceResult, newReferenceName);
            }

            // Visual Displays must be done after, as the GpoDataCollection is changed when files are compiled
            foreach (var displayResult in results.OfType<VisualDisplayFindResult>())
            {
                this.replaceResult(displayResult, newReferenceName);
            }

            // Ensure we open the original file last so all changes are reflected
            if (file != null)
            {
                // The file captured at the start of OnExecute is reopened, not the current
                // selection. Nothing is opened when no file was selected.
                openAction(project, file);
            }
        }

        /// <summary>
        /// Reads the Object file's contents on every call and lists the variables that
        /// ProjectVariableReader extracts from them. Returns true if any of those names matches
        /// variableName.
        /// </summary>
        private bool DoesVariableExist(GplProject project, GplFile objectFile, string variableName)
        {
            // Note: This code only works for GPLs currently
            var contents = GplProject.ReadFileContents(project, objectFile);
            var reader = new ProjectVariableReader(objectFile.Name, contents);

            // Passing true to string.Compare ignores case, so a declared 'Speed' blocks a new name
            // of 'SPEED'.
            return reader.Process().Any(pd => string.Compare(pd.Name, variableName, true) == 0);
        }
    }
}

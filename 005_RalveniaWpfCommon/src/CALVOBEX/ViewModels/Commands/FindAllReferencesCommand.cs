/*
 * Runs a find-all-references search for the first entry in the reference settings within the
 * currently selected project, then hands the resulting array to an injected callback. The command
 * holds the data managers, statement registry, language service and compilation helper only to
 * forward them, together with the project and reference, to the static
 * ReferenceSettings.FindAllReferences call; it does no searching itself. Enablement requires both
 * a selected project and a non-empty reference list.
 */
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Reference;
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Compilation;
using Ralvenia.Wpf.Common.Resources.Services.Find;
using System;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class FindAllReferencesCommand : BackgroundCommandBase
    {
        private readonly ILanguageService languageService;
        private readonly IProjectCompilationHelper projectCompilationHelper;

        /// <summary>
        /// Read on every check and execution, so the command targets whichever project is selected
        /// at that moment.
        /// </summary>
        private readonly Func<GplProject> getSelectedProject;
        private readonly ReferenceSettings referenceSettings;
        private readonly GpoDataManager gpoDataManager;
        private readonly SequenceDataManager sequenceDataManager;
        private readonly IStatementRegistry statementRegistry;
        private readonly VisualDisplayDataManager visualDisplayDataManager;
        private readonly ProjectManager projectManager;

        /// <summary>
        /// Receives the array returned by FindAllReferences unchanged.
        /// </summary>
        private readonly Action<FindResultBase[]> updateResults;

        public FindAllReferencesCommand(ILanguageService languageService, ILogService logService, IProjectCompilationHelper projectCompilationHelper, ReferenceSettings referenceSettings, GpoDataManager gpoDataManager, SequenceDataManager sequenceDataManager, IStatementRegistry statementRegistry, VisualDisplayDataManager visualDisplayDataManager, ProjectManager projectManager, Func<GplProject> getSelectedProject, Action<FindResultBase[]> updateResults)
            : base(logService)
        {
            this.languageService = languageService;
            this.projectCompilationHelper = projectCompilationHelper;

            this.referenceSettings = referenceSettings;
            this.gpoDataManager = gpoDataManager;
            this.getSelectedProject = getSelectedProject;

            this.sequenceDataManager = sequenceDataManager;
            this.statementRegistry = statementRegistry;
            this.visualDisplayDataManager = visualDisplayDataManager;

            this.projectManager = projectManager;
            this.updateResults = updateResults;
        }

        protected override bool OnCanExecute()
        {
            // Only Length is checked here; the first element itself is tested for null in
            // OnExecute.
            return getSelectedProject() != null && referenceSettings.References.Length > 0;
        }

        protected override void OnExecute()
        {
            var project = getSelectedProject();
            // Only the first reference is searched; any further entries in References are ignored
            // by this command.
            var firstReference = referenceSettings.References.FirstOrDefault();
            // Guards against the selection being cleared, or the first array element being null,
            // after the enabled check passed.
            if (project == null || firstReference == null)
            {
                return;
            }

            var findResults = ReferenceSettings.FindAllReferences(languageService, projectManager, projectCompilationHelper, referenceSettings, gpoDataManager, sequenceDataManager, statementRegistry, visualDisplayDataManager, project, firstReference);
            updateResults(findResults);
        }
    }
}

using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.DataLogs;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.DataLogs;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Objects;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Programs;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Scenes;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences;
using Ralvenia.Wpf.Common.CALVOBEX.Views.DataLogs;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Objects;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Programs;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Scenes;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences;
using Ralvenia.Wpf.Common.General.ViewModels;
using Ralvenia.Wpf.Common.General.ViewModels.Editors;
using Ralvenia.Wpf.Common.General.Views.Files;
using Ralvenia.Wpf.Common.Resources.Services.Clipboard;
using Ralvenia.Wpf.Common.Resources.Services.Compilation;
using Ralvenia.Wpf.Common.Resources.Services.Help;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Selection;
using Ralvenia.Wpf.Common.Resources.Services.StatementDefaults;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Wpf.Common.Vision.ViewModels;

namespace Ralvenia.Wpf.Common.Resources.Services.Documents
{
    /// <summary>
    /// Concrete implementation of the <see cref="IUIDocumentGenerator"/>. Each document gets its data
    /// from the services and from the shared state and commands of the general, Gpl and vision
    /// contexts, so every open editor acts on the same find results, execution state and commands.
    /// </summary>
    public class UIDocumentGenerator : IUIDocumentGenerator
    {
        #region - Members -

        /// <summary>
        /// These dependencies are kept only to be handed to the documents; the generator itself
        /// calls none of them.
        /// </summary>
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IKinematicService kinematicService;
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly ISettingsService settingsService;
        private readonly INotificationService notificationService;
        private readonly IUINotifier uiNotifier;
        private readonly IDataLogDisplaySettingsService dataLogDisplaySettingsService;
        private readonly IHelpService helpService;
        private readonly IProjectCompilationHelper projectCompilationHelper;
        private readonly IGplNameService gplNameService;
        private readonly IStatementRegistry statementRegistry;
        private readonly IStatementDefaultService statementDefaultService;
        private readonly IClipboardService clipboardService;
        private readonly ISelectedRobotService selectedRobotService;
        private readonly IRobotDescriptorContext robotDescriptorContext;
        private readonly IWorkingSource workSource;
        private readonly ControllerHelper controllerHelper;
        private readonly ConnectionManager connectionManager;
        private readonly GpoDataManager gpoDataManager;
        private readonly GplProgramFileManager gplProgramFileManager;
        private readonly SequenceDataManager sequenceDataManager;
        private readonly VisualDisplayDataManager visualDisplayDataManager;
        private readonly VisualResourceManager visualResourceManager;
        private readonly ExecutionManager executionManager;
        private readonly JogToManager jogToManager;
        private readonly GeneralContext generalContext;
        private readonly GplContext gplContext;
        private readonly VisionContext visionContext;

        #endregion

        #region Constructor

        /// <summary>
        /// Instantiates a new <see cref="UIDocumentGenerator"/>. The contexts must be built first,
        /// since their state and commands are handed to every document.
        /// </summary>
        public UIDocumentGenerator(
            ILanguageService languageService,
            ILogService logService,
            IKinematicService kinematicService,
            IGDSPromptService calvoBexPromptService,
            ISettingsService settingsService,
            INotificationService notificationService,
            IUINotifier uiNotifier,
            IDataLogDisplaySettingsService dataLogDisplaySettingsService,
            IHelpService helpService,
            IProjectCompilationHelper projectCompilationHelper,
            IGplNameService gplNameService,
            IStatementRegistry statementRegistry,
            IStatementDefaultService statementDefaultService,
            IClipboardService clipboardService,
            ISelectedRobotService selectedRobotService,
            IRobotDescriptorContext robotDescriptorContext,
            IWorkingSource workSource,
            ControllerHelper controllerHelper,
            ConnectionManager connectionManager,
            GpoDataManager gpoDataManager,
            GplProgramFileManager gplProgramFileManager,
            SequenceDataManager sequenceDataManager,
            VisualDisplayDataManager visualDisplayDataManager,
            VisualResourceManager visualResourceManager,
            ExecutionManager executionManager,
            JogToManager jogToManager,
            GeneralContext generalContext,
            GplContext gplContext,
            VisionContext visionContext)
        {
            // No argument is checked here, so a missing dependency goes unnoticed until a document
            // that needs it is built.
            this.languageService = languageService;
            this.logService = logService;
            this.kinematicService = kinematicService;
            this.calvoBexPromptService = calvoBexPromptService;
            this.settingsService = settingsService;
            this.notificationService = notificationService;
            this.uiNotifier = uiNotifier;
            this.dataLogDisplaySettingsService = dataLogDisplaySettingsService;
            this.helpService = helpService;
            this.projectCompilationHelper = projectCompilationHelper;
            this.gplNameService = gplNameService;
            this.statementRegistry = statementRegistry;
            this.statementDefaultService = statementDefaultService;
            this.clipboardService = clipboardService;
            this.selectedRobotService = selectedRobotService;
            this.robotDescriptorContext = robotDescriptorContext;
            this.workSource = workSource;
            this.controllerHelper = controllerHelper;
            this.connectionManager = connectionManager;
            this.gpoDataManager = gpoDataManager;
            this.gplProgramFileManager = gplProgramFileManager;
            this.sequenceDataManager = sequenceDataManager;
            this.visualDisplayDataManager = visualDisplayDataManager;
            this.visualResourceManager = visualResourceManager;
            this.executionManager = executionManager;
            this.jogToManager = jogToManager;
            this.generalContext = generalContext;
            this.gplContext = gplContext;
            this.visionContext = visionContext;
        }

        #endregion

        #region IUIDocumentGenerator Members

        /// <summary>
        /// Each program window gets its own navigation history, whose back and forward commands
        /// the document data exposes.
        /// </summary>
        public void CreateProgramDocument(GplProject project, GplFile file, out GplProgramDocumentData documentData, out GplProgramDocumentWindow documentWindow)
        {
            // Commands come from the shared context on every call, so all program documents run
            // the same command objects.
            var commands = gplContext.Commands;
            // A new helper per call gives two windows of the same file separate back and forward
            // histories.
            var navigationHelper = new NavigationHelper();

            // Many arguments share a type, so swapping two commands still compiles; the order must
            // follow the constructor's parameters.
            documentData = new GplProgramDocumentData(project, file,
                generalContext.FindReplaceSettings, generalContext.FindResults, gplContext.ReferenceSettings, gplContext.ExecutionState, gplContext.CompilationStatus,
                commands.FileLineGotoCommand, commands.ReferenceGotoCommand, commands.FindAllReferencesCommand, commands.RenameAllReferencesCommand,
                commands.GenerateCodeFromStatementCommand, navigationHelper.NavigateBackwardCommand, navigationHelper.NavigateForwardCommand);

            // The window gets the same helper whose commands the data exposes, so back and forward
            // act on this window's history.
            documentWindow = new GplProgramDocumentWindow(languageService, settingsService, projectCompilationHelper, helpService, gplProgramFileManager, navigationHelper, documentData);
        }

        public void CreateSequenceDocument(GplProject project, GplFile file, out GplSequenceDocumentData documentData, out GplSequenceDocumentWindow documentWindow)
        {
            // The sequence document takes the shared NavigateToLine and GenerateSequenceCommand of
            // the Gpl context rather than creating its own.
            documentData = new GplSequenceDocumentData(languageService, logService, calvoBexPromptService,
                projectCompilationHelper, gplNameService, statementRegistry,
                statementDefaultService, sequenceDataManager,
                clipboardService, executionManager, project, file,
                generalContext.FindResults, gplContext.ExecutionState, gplContext.NavigateToLine,
                gplContext.Commands.GenerateSequenceCommand, controllerHelper);

            // The data is built first in every method because the window is created from it.
            documentWindow = new GplSequenceDocumentWindow(documentData);
        }

        /// <summary>
        /// The vision offset is read and written through the vision context, so an offset taught
        /// or located there is the one the object editor applies.
        /// </summary>
        public void CreateMotionObjectDocument(GplProject project, GplFile file, out GplMotionObjectDocumentData documentData, out GplMotionObjectDocumentWindow documentWindow)
        {
            var commands = gplContext.Commands;

            // The offset lambdas read and write the vision context at the time of each call, not
            // when the document is made, so later changes of the offset reach the editor.
            documentData = new GplMotionObjectDocumentData(languageService, logService, calvoBexPromptService, notificationService, projectCompilationHelper,
                robotDescriptorContext, selectedRobotService, controllerHelper, project, file, generalContext.FindResults, gplContext.ExecutionState,
                commands.FindAllReferencesCommand, commands.RenameAllReferencesCommand, commands.AddProjectDataToWatchCommand,
                commands.AddProjectDataToVisualizerCommand, visionContext.Commands.TeachVisionOffsetCommand, visionContext.Commands.LocateVisionTargetCommand,
                commands.SetRobotToolCommand, commands.DeleteGpoVariableCommand, () => visionContext.VisionOffset, o => visionContext.VisionOffset = o,
                gplContext.ReferenceSettings, jogToManager, gpoDataManager, visualDisplayDataManager);

            // The same compilation helper as the data's is handed to the window.
            documentWindow = new GplMotionObjectDocumentWindow(projectCompilationHelper, documentData);
        }

        public void CreateFileDocumentViewer(FileDocumentData file, out FileDocumentWindow documentWindow)
        {
            // A file viewer has no data object of its own; it wraps the one passed in.
            documentWindow = new FileDocumentWindow(file);
        }

        public void CreateDataLogDocument(DataLogSource dataLogSource, DataLog dataLog, out DataLogDocumentData documentData, out DataLogDocumentWindow documentWindow)
        {
            // OnViewDataLog is bound to the notifier given to the constructor.
            documentData = new DataLogDocumentData(languageService, logService, calvoBexPromptService, notificationService, workSource,
                dataLogDisplaySettingsService, dataLogSource, dataLog, gplContext.Commands.DataLogFFTCommand, uiNotifier.OnViewDataLog);

            documentWindow = new DataLogDocumentWindow(documentData);
        }

        public void CreateSceneDocument(GplProject project, GplFile file, out GplSceneDocumentData documentData, out GplSceneDocumentWindow documentWindow)
        {
            // OnNavigateToProjectVariable is bound to the notifier given to the constructor.
            documentData = new GplSceneDocumentData(languageService, logService, calvoBexPromptService, notificationService, kinematicService,
                visualResourceManager, connectionManager, project, file, generalContext.FindResults, gplContext.ExecutionState,
                visualDisplayDataManager, gpoDataManager, robotDescriptorContext, uiNotifier.OnNavigateToProjectVariable);

            documentWindow = new GplSceneDocumentWindow(projectCompilationHelper, documentData);
        }

        #endregion
    }
}

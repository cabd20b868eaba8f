/*
 * Builds and holds the main developer view model, which creates a general context, a Gpl context
 * and a vision context around one shared work source aggregator and links them together. The
 * contexts' find, editor and viewer requests, and its own visualizer navigation requests, go out
 * through the UI notifier. Context and command errors are gathered into this model's error event.
 * Property changes raised by the Gpl and vision contexts refresh the command states and can open
 * an editor on the file of the selected running thread. It also follows the visualizer project
 * selection, turns the data log manager on or off, and asks for confirmation before exit when
 * projects are unsaved.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Managers.DataLogs;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Protocols.GplComm;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Wpf.Common.General.ViewModels;
using Ralvenia.Wpf.Common.General.ViewModels.Commands;
using Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Managers;
using Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Commands;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services;
using Ralvenia.Wpf.Common.Resources.Services.Documents;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Services.Layout;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Wpf.Common.Resources.Visualization;
using Ralvenia.Wpf.Common.Vision.ViewModels;
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.Statements.Custom;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Protection;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Trajectory;
using Ralvenia.Common.Communication.Managers.Dialog;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Communication.Managers.IOControl;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Managers.Monitoring;
using Ralvenia.Common.Communication.Managers.Output;
using Ralvenia.Common.Communication.Managers.SetTool;
using Ralvenia.Common.Communication.Managers.TCS;
using Ralvenia.Common.Communication.Managers.UserConsole;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Communication.VisionEngineComm.Vision.Results;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.DataLogs;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Display;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Gpl;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Sequence;
using Ralvenia.Wpf.Common.Resources.Applications;
using Ralvenia.Wpf.Common.Resources.Services.About;
using Ralvenia.Wpf.Common.Resources.Services.Clipboard;
using Ralvenia.Wpf.Common.Resources.Services.Compilation;
using Ralvenia.Wpf.Common.Resources.Services.DefaultProject;
using Ralvenia.Wpf.Common.Resources.Services.Help;
using Ralvenia.Wpf.Common.Resources.Services.Licensing;
using Ralvenia.Wpf.Common.Resources.Services.Selection;
using Ralvenia.Wpf.Common.Resources.Services.StatementDefaults;
using Timer = System.Threading.Timer;
using ViewModelBase = Ralvenia.Wpf.Common.Resources.Helpers.ViewModelBase;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels
{
    public class MainDeveloperViewModel : ViewModelBase
    {
        #region Fields

        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IGeneralPromptService generalPromptService;
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly IRobotDescriptorContext robotDescriptorContext;
        private readonly IKinematicService kinematicService;
        private readonly IVisualizerContext visualizerContext;
        private readonly ILayoutManager layoutManager;
        private readonly IVisionEngineClientService visionEngineClientService;
        private readonly ProjectManager projectManager;
        private readonly GpoDataManager gpoDataManager;
        private readonly VisualDisplayDataManager visualDisplayDataManager;
        private readonly ConnectionManager connectionManager;
        private readonly IDefaultRobotVisualizerStateManager defaultRobotVisualizerManager;
        private readonly IGplProjectVisualizerStateManager gplProjectVisualizerStateManager;
        private readonly DataLogManager dataLogManager;
        private readonly IUIDocumentGenerator documentGenerator;

        /// <summary>
        /// Set to true by the first MemoryProjects change and never reset, so that change alone
        /// triggers an editor check; later memory project updates are ignored here.
        /// </summary>
        private bool firstMemoryUpdateCheckCompleted;
        /// <summary>
        /// Backing field of ShowDataLogger; it starts false, but the data log manager is only
        /// switched on or off when the property is set.
        /// </summary>
        private bool showDataLogger;

        #endregion

        #region Properties

        public GeneralContext GeneralContext { get; private set; }
        public GplContext GplContext { get; private set; }
        public VisionContext VisionContext { get; private set; }
        public IWorkingSource WorkSource { get; private set; }

        /// <summary>
        /// Gives the visualizer's project source as display text: the translated no-selection text
        /// when no project is selected, otherwise the translated source enumeration. A local
        /// project whose repository has a non-empty alias shows the alias instead; for example a
        /// local project with alias "Lab" gives "Lab", while one with an empty alias gives the
        /// translated Local value.
        /// </summary>
        public string VisualizerProjectRepositoryName
        {
            get
            {
                var project = gplProjectVisualizerStateManager.SelectedProject;

                if (project == null)
                    return Translate("CALVOBEX_MainDeveloperView_Visualizer_NoSelection");

                var projectSource = TranslateEnumeration(project.Source);

                if (project.Source == ProjectSource.Local && !string.IsNullOrEmpty(project.Repository.Alias))
                    projectSource = project.Repository.Alias;

                return projectSource;
            }
        }

        /// <summary>
        /// The project and file names fall back to the same no-selection text independently, so a
        /// selected project without a selected file shows its name next to that text.
        /// </summary>
        public string VisualizerProjectName => gplProjectVisualizerStateManager.SelectedProject?.Name ?? Translate("CALVOBEX_MainDeveloperView_Visualizer_NoSelection");
        public string VisualizerFileName => gplProjectVisualizerStateManager.SelectedFile?.Name ?? Translate("CALVOBEX_MainDeveloperView_Visualizer_NoSelection");

        /// <summary>
        /// Assigned by the view; GeneralContext reads it through OnGetCurrentLayout at call time,
        /// so it can be set or replaced after construction.
        /// </summary>
        public Func<LayoutData> CurrentLayoutFactory { get; set; }

        public IUIDocumentGenerator DocumentGenerator => documentGenerator;

        public INotificationService NotificationService { get; }
        public IUINotifier UINotifier { get; private set; }
        public IVisualizerContext VisualizerContext => visualizerContext;
        public ILayoutManager LayoutManager => layoutManager;

        /// <summary>
        /// Computed on every read from the command; the view is told of a change only by the
        /// notification raised in UpdateCommandStates.
        /// </summary>
        public bool CanAssignVisionServerAddress => AssignVisionServerAddressCommand.CanExecute();
        public CommandBase AssignVisionServerAddressCommand { get; private set; }
        public CommandBase SelectVisualizerProjectCommand { get; private set; }
        public CommandBase ClearVisualizerProjectCommand { get; private set; }

        public IList<GplSequence> EditingSequences { get; private set; }

        public bool ShowDataLogger
        {
            get => showDataLogger;
            set
            {
                // The data log manager is called on every set, whatever the previous value, and
                // follows the value read back after UpdateValue has stored it.
                UpdateValue(value, ref showDataLogger, nameof(ShowDataLogger));
                if (ShowDataLogger)
                    dataLogManager.Enable();

                else
                    dataLogManager.Disable();
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// The work source is built first, because every context takes it; the contexts are added
        /// to it once they exist. The document generator comes after the contexts, whose state and
        /// commands it hands to the documents. Commands are initialized last, since they read the
        /// work source.
        /// </summary>
        public MainDeveloperViewModel(
            ILanguageService languageService,
            ILogService logService,
            IKinematicService kinematicService,
            ITrajectoryGenerator trajectoryGenerator,
            IGplNameService gplNameService,
            IGeneralPromptService generalPromptService,
            IGDSPromptService calvoBexPromptService,
            IGDSDefaultProjectGenerator defaultProjectGenerator,
            IProtectionService protectionService,
            IApplicationLicenseService applicationLicenseService,
            IApplicationSampleBuilder applicationSampleBuilder,
            ISettingsService settingsService,
            INotificationService notificationService,
            IUINotifier uiNotifier,
            IVisionEngineClientService visionEngineClientService,
            IDataLogDisplaySettingsService dataLogDisplaySettingsService,
            IVisionPromptService visionPromptService,
            IResultConverterFactory resultConverterFactory,
            IHelpService helpService,
            IAboutService aboutService,
            IProjectCompilationHelper projectCompilationHelper,
            IProjectManagerCompilationHelper projectManagerCompilationHelper,
            IStatementRegistry statementRegistry,
            IStatementResourceManager statementResourceManager,
            ICustomStatementDefinitionManager customStatementDefinitionManager,
            IStatementDefaultService statementDefaultService,
            IClipboardService clipboardService,
            ISelectedRobotService selectedRobotService,
            IRobotDescriptorContext robotDescriptorContext,
            ILayoutManager layoutManager,
            IModuleResourceFileHelper moduleResourceFileHelper,
            IGplFormatter gplFormatter,
            IVisualizerContext visualizerContext,
            TCSManager tcsManager,
            ControllerHelper controllerHelper,
            ConnectionManager connectionManager,
            ProjectManager projectManager,
            GpoDataManager gpoDataManager,
            GplProgramFileManager gplProgramFileManager,
            SequenceDataManager sequenceDataManager,
            VisualDisplayDataManager visualDisplayDataManager,
            ExecutionManager executionManager,
            OutputManager outputManager,
            DialogManager dialogManager,
            UserConsoleManager userConsoleManager,
            JogControlManager jogControlManager,
            JogToManager jogToManager,
            SetToolManager setToolManager,
            IOControlManager ioControlManager,
            FileManager fileManager,
            MonitoringManager monitoringManager,
            VisualResourceManager visualResourceManager,
            IDefaultRobotVisualizerStateManager defaultRobotVisualizerManager,
            IGplProjectVisualizerStateManager gplProjectVisualizerStateManager,
            DataLogManager dataLogManager)
            : base(languageService, logService)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.generalPromptService = generalPromptService;
            this.calvoBexPromptService = calvoBexPromptService;
            this.robotDescriptorContext = robotDescriptorContext;
            this.kinematicService = kinematicService;
            this.visualizerContext = visualizerContext;
            this.layoutManager = layoutManager;
            this.visionEngineClientService = visionEngineClientService;
            this.projectManager = projectManager;
            this.gpoDataManager = gpoDataManager;
            this.visualDisplayDataManager = visualDisplayDataManager;
            this.connectionManager = connectionManager;
            this.defaultRobotVisualizerManager = defaultRobotVisualizerManager;
            this.gplProjectVisualizerStateManager = gplProjectVisualizerStateManager;
            this.dataLogManager = dataLogManager;

            NotificationService = notificationService;
            UINotifier = uiNotifier;
            EditingSequences = new List<GplSequence>();

            // Kept as the concrete aggregator so the contexts can be added to it later, while the
            // property exposes only the IWorkingSource interface.
            var workSource = new WorkSourceAggregator();
            WorkSource = workSource;

            // Editor, viewer and find requests of the contexts go to the view through the UI
            // notifier.
            GeneralContext = new GeneralContext(languageService, logService, generalPromptService, statementRegistry, helpService, applicationLicenseService,
                applicationSampleBuilder, aboutService, layoutManager, WorkSource, visualizerContext, fileManager, projectManager, visualResourceManager,
                uiNotifier.OnOpenFileViewer, uiNotifier.OnNavigateToFindResult, uiNotifier.OnReplaceFindResult);
            // Points at a method of this class rather than at CurrentLayoutFactory itself, so the
            // layout factory the view sets later is still reached.
            GeneralContext.LayoutFactory = OnGetCurrentLayout;

            // The two project callbacks send visualizer project selection to the visualizer state
            // manager and an incompatible selection to a user prompt; find result updates go to
            // GeneralContext, which must therefore already exist.
            GplContext = new GplContext(languageService, logService, gplNameService, calvoBexPromptService, defaultProjectGenerator, protectionService,
                applicationLicenseService, projectCompilationHelper, projectManagerCompilationHelper, statementRegistry, statementResourceManager,
                customStatementDefinitionManager, selectedRobotService, WorkSource, moduleResourceFileHelper, gplFormatter, uiNotifier, controllerHelper,
                connectionManager, projectManager, gpoDataManager, gplProgramFileManager, sequenceDataManager, visualResourceManager, jogControlManager,
                setToolManager, executionManager, outputManager, dialogManager, userConsoleManager, ioControlManager, monitoringManager, tcsManager,
                dataLogManager, visualDisplayDataManager,
                (p, f) => gplProjectVisualizerStateManager.SelectProject(p, f),
                (p, f) => OnIncompatibleVisualizerProjectSelected(p, f),
                GeneralContext.UpdateFindResults);

            VisionContext = new VisionContext(languageService, logService, visionPromptService, visionEngineClientService, resultConverterFactory,
                WorkSource, fileManager, uiNotifier.OnShowVisionToolProperties);

            // All three contexts are added only after each has been constructed with the
            // aggregator.
            workSource.AddSource(GeneralContext);
            workSource.AddSource(GplContext);
            workSource.AddSource(VisionContext);

            // Find and save application act on what is registered here: the Gpl files, sequences
            // and scenes, the Gpl projects and the vision project.
            GeneralContext.RegisterFindProvider(new GplFindProvider(languageService, projectManager, () => GplContext.SelectedProject, () => GplContext.SelectedFile));
            // The providers get the selected project and file through lambdas, so each search uses
            // the Gpl context's selection at that moment rather than at registration.
            GeneralContext.RegisterFindProvider(new SequenceFindProvider(languageService, projectManager, sequenceDataManager, statementRegistry, () => GplContext.SelectedProject, () => GplContext.SelectedFile));
            GeneralContext.RegisterFindProvider(new VisualDisplayFindProvider(languageService, projectManager, visualDisplayDataManager, () => GplContext.SelectedProject, () => GplContext.SelectedFile));
            // Saving the application runs both registered commands: saving every Gpl project and
            // saving the vision project.
            GeneralContext.RegisterApplicationSaveCommand(GplContext.Commands.SaveAllProjectsCommand);
            GeneralContext.RegisterApplicationSaveCommand(VisionContext.Commands.SaveProjectCommand);

            documentGenerator = new UIDocumentGenerator(languageService, logService, kinematicService, calvoBexPromptService, settingsService, notificationService,
                uiNotifier, dataLogDisplaySettingsService, helpService, projectCompilationHelper, gplNameService, statementRegistry, statementDefaultService,
                clipboardService, selectedRobotService, robotDescriptorContext, WorkSource, controllerHelper, connectionManager, gpoDataManager,
                gplProgramFileManager, sequenceDataManager, visualDisplayDataManager, visualResourceManager, executionManager, jogToManager,
                GeneralContext, GplContext, VisionContext);

            // Context errors reach the view through this view model's error event.
            GeneralContext.ErrorDetected += OnErrorDetected;
            GplContext.ErrorDetected += OnErrorDetected;
            VisionContext.ErrorDetected += OnErrorDetected;

            // These handlers refresh command states when a context starts or stops running and
            // open the editor on running Gpl code.
            GplContext.PropertyChanged += GplContext_PropertyChanged;
            VisionContext.PropertyChanged += VisionContext_PropertyChanged;

            // While a sample application is generated, the vision context follows the executing tool.
            foreach (var command in new[] { GeneralContext.Commands.GenerateStaticPickAndPlaceApplicationSampleCommand,
                GeneralContext.Commands.GenerateDualStereoPickAndPlaceApplicationSampleCommand, GeneralContext.Commands.GenerateObjectFinderPickAndPlaceApplicationSampleCommand })
            {
                command.BeforeSampleExecution += (s, t) => ApplicationSampleExecutionChanged(true);
                command.AfterSampleExecution += (s, t) => ApplicationSampleExecutionChanged(false);
            }

            // A robot descriptor that the default visualizer cannot use clears the visualizer
            // project selection.
            defaultRobotVisualizerManager.IncompatibleDescriptorDetected += DefaultRobotVisualizerManager_IncompatibleDescriptorDetected;
            // Selection changes are passed on through BeginInvoke, so the visualizer and the bound
            // properties are updated there and not inside the raising call.
            gplProjectVisualizerStateManager.ProjectReferenceChanged += GplProjectVisualizerStateManager_ProjectReferenceChanged;
            // Navigation requests from the visualizer reach the view through the same UI notifier
            // as the contexts' requests.
            gplProjectVisualizerStateManager.NavigateToProjectVariable = uiNotifier.OnNavigateToProjectVariable;
            gplProjectVisualizerStateManager.NavigateToVisualResourceLink = uiNotifier.OnNavigateToVisualResourceLink;

            InitializeCommands();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Turns off data logging first, then disposes the visualizer context and the three
        /// contexts, and calls the base class last. The same steps run whether disposing is true or
        /// false. The contexts are set to null after disposal, and the null-conditional calls skip
        /// them on a later call; the visualizer context is disposed again on each call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            dataLogManager.Disable();

            visualizerContext.Dispose();

            GeneralContext?.Dispose();
            GeneralContext = null;
            GplContext?.Dispose();
            GplContext = null;
            VisionContext?.Dispose();
            VisionContext = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Each command's errors go to OnErrorDetected, the same path as context errors. The select
        /// command gets the same two project callbacks as the Gpl context, so both routes select
        /// through the visualizer state manager and report an incompatible project the same way.
        /// The clear command reads the currently selected visualizer project through a lambda each
        /// time it runs.
        /// </summary>
        private void InitializeCommands()
        {
            AssignVisionServerAddressCommand = new AssignVisionServerAddressCommand(languageService, connectionManager, calvoBexPromptService, visionEngineClientService, WorkSource);
            AssignVisionServerAddressCommand.ErrorDetected += (s, ex) => OnErrorDetected(ex);

            SelectVisualizerProjectCommand = new SelectVisualizerProjectCommand(logService, WorkSource, calvoBexPromptService, connectionManager, projectManager, visualDisplayDataManager,
                (p, f) => gplProjectVisualizerStateManager.SelectProject(p, f),
                (p, f) => OnIncompatibleVisualizerProjectSelected(p, f));
            SelectVisualizerProjectCommand.ErrorDetected += (s, ex) => OnErrorDetected(ex);

            ClearVisualizerProjectCommand = new ClearVisualizerProjectCommand(WorkSource, () => gplProjectVisualizerStateManager.SelectedProject, (p, f) => gplProjectVisualizerStateManager.SelectProject(p, f));
            ClearVisualizerProjectCommand.ErrorDetected += (s, ex) => OnErrorDetected(ex);
        }

        /// <summary>
        /// Executes the clear command with a null parameter without checking CanExecute first.
        /// </summary>
        private void DefaultRobotVisualizerManager_IncompatibleDescriptorDetected()
            => ClearVisualizerProjectCommand.Execute(null);

        /// <summary>
        /// A change of the vision run state is handled later through BeginInvoke, and only
        /// refreshes command states, without the Gpl focus update.
        /// </summary>
        private void VisionContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(VisionContext.IsRunning))
                BeginInvoke(() => CheckRuntimeState(false));
        }

        /// <summary>
        /// Three Gpl properties matter here: IsRunning refreshes command states and focus through
        /// BeginInvoke, a change of the selected thread's state checks at once whether an editor
        /// should open, and the first MemoryProjects change does the same check.
        /// </summary>
        private void GplContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(GplContext.IsRunning))
                BeginInvoke(() => CheckRuntimeState(true));

            if (e.PropertyName == nameof(GplContext.SelectedThreadState))
                CheckForEditorOpening();

            if (e.PropertyName == nameof(GplContext.MemoryProjects))
            {
                // The editor check looks up the thread's project in MemoryProjects, so running it
                // once when that list first changes lets an editor open for a thread that was
                // already selected.
                if (!firstMemoryUpdateCheckCompleted)
                {
                    firstMemoryUpdateCheckCompleted = true;
                    CheckForEditorOpening();
                }
            }
        }

        private void GplProjectVisualizerStateManager_ProjectReferenceChanged(GplProject project, GplFile file, VisualDisplay visualDisplay)
            => BeginInvoke(() => UpdateVisualizerProjectState(project, file, visualDisplay));

        /// <summary>
        /// While a sample is executing the vision context selects the executing tool on its own;
        /// the after-execution handler switches this off again.
        /// </summary>
        private void ApplicationSampleExecutionChanged(bool isRunning)
        {
            VisionContext.AutoSelectExecutingTool = isRunning;
        }

        /// <summary>
        /// The project and file arguments are not read; only the visual display becomes the active
        /// display, after which the default robot visualizer is updated and the commands and labels
        /// are refreshed.
        /// </summary>
        private void UpdateVisualizerProjectState(GplProject project, GplFile file, VisualDisplay visualDisplay)
        {
            visualizerContext.ActiveDisplay = visualDisplay;
            defaultRobotVisualizerManager.UpdateDisplay();
            UpdateCommandStates();
        }

        /// <summary>
        /// The three commands are told to re-check CanExecute, and change notices are raised for
        /// the four computed properties, which have no setters of their own to raise them.
        /// </summary>
        private void UpdateCommandStates()
        {
            AssignVisionServerAddressCommand.RaiseCanExecuteChanged();
            SelectVisualizerProjectCommand.RaiseCanExecuteChanged();
            ClearVisualizerProjectCommand.RaiseCanExecuteChanged();
            OnPropertyChanged(nameof(CanAssignVisionServerAddress));
            OnPropertyChanged(nameof(VisualizerProjectName));
            OnPropertyChanged(nameof(VisualizerFileName));
            OnPropertyChanged(nameof(VisualizerProjectRepositoryName));
        }

        /// <summary>
        /// Called with true only for Gpl run state changes, and only then is the view asked to
        /// update its focus state.
        /// </summary>
        private void CheckRuntimeState(bool isGplContext)
        {
            UpdateCommandStates();

            if (isGplContext)
                UINotifier.OnUpdateFocusState();
        }

        /// <summary>
        /// Opens the editor on the file that the selected thread of a running Gpl project is
        /// executing. It returns without any change when no project is running, no thread is
        /// selected, the thread is idle, or the thread's project or file cannot be found by name
        /// among the memory projects. Project and file names are matched exactly.
        /// </summary>
        private void CheckForEditorOpening()
        {
            if (!GplContext.ExecutionState.IsProjectRunning)
                return;

            var threadInfo = GplContext.ExecutionState.SelectedThread;
            if (threadInfo == null || threadInfo.ThreadState == GplThreadState.Idle)
                return;

            ThreadInfo.GetFileDetails(threadInfo, out var threadProject, out var threadFile);

            var project = GplContext.MemoryProjects.FirstOrDefault(p => p.Name == threadProject);
            if (project == null)
                return;

            var file = project.Files.FirstOrDefault(f => f.Name == threadFile);
            if (file == null)
                return;

            // When the stack points to a sequence and the UI notifier reports false for the
            // thread's own file, the sequence file is edited in place of that file.
            if (DoesThreadRepresentSequence(threadInfo, project, out var sequenceFile))
            {
                if (!UINotifier.OnCheckFileEditorOpened(project, file))
                    file = sequenceFile;
            }

            // The selection is set before the edit command runs, and the command is executed with
            // a null parameter, so it acts on the project and file selected here.
            GplContext.SelectedProject = project;
            GplContext.SelectedFile = file;
            GplContext.Commands.EditProjectFileCommand.Execute(null);
        }

        /// <summary>
        /// Looks for a sequence file of the project whose name, without extension and ignoring
        /// case, matches a stack frame's file; for example a frame file "Place.abc" matches a
        /// sequence file "PLACE.def". The project named in each frame is discarded, so only the
        /// given project is searched. The variable is overwritten on every frame, so the result
        /// reflects only the last frame. An empty stack leaves it null and returns false.
        /// </summary>
        private bool DoesThreadRepresentSequence(ThreadInfo threadInfo, GplProject project, out GplFile sequenceFile)
        {
            sequenceFile = null;

            foreach (var stackInfo in threadInfo.StackDetails)
            {
                StackInfo.GetFileDetails(stackInfo, out var _, out var fileName);

                var baseFileName = Path.GetFileNameWithoutExtension(fileName);
                sequenceFile = project.Files.FirstOrDefault(f => f.Kind == GplFileType.Sequence && string.Compare(Path.GetFileNameWithoutExtension(f.Name), baseFileName, true) == 0);
            }

            return sequenceFile != null;
        }

        /// <summary>
        /// Returns null while the view has not assigned CurrentLayoutFactory.
        /// </summary>
        private LayoutData OnGetCurrentLayout()
            => CurrentLayoutFactory?.Invoke();

        /// <summary>
        /// The prompt is shown through BeginInvoke and names only the project; the file argument is
        /// not used.
        /// </summary>
        private void OnIncompatibleVisualizerProjectSelected(GplProject project, GplFile file) 
            => BeginInvoke(() => generalPromptService.NotifyIncompatibleVisualizerProject(project.Name));

        /// <summary>
        /// Returns false without prompting when nothing is modified. Otherwise it prompts and
        /// returns the negation of the answer, so a confirmed exit returns false and a declined one
        /// returns true. The vision project counts only while the vision context is connected; for
        /// example one modified Gpl project with vision disconnected prompts with true and false.
        /// </summary>
        public bool BeforeExit()
        {
            var hasModifiedProjects = projectManager.Projects.Any(p => p.IsModified);
            var hasModifiedVisionProject = VisionContext.IsConnected && VisionContext.IsActiveProjectModified;

            if (hasModifiedProjects || hasModifiedVisionProject)
            {
                var answer = calvoBexPromptService.ConfirmExitWithUnsavedProjects(hasModifiedProjects, hasModifiedVisionProject);
                return !answer;
            }

            return false;
        }

        #endregion
    }
}

/*
 * Constructs, wires and refreshes the commands that a WPF view binds to, grouped as connection,
 * project and file handling, execution and debugging, jogging, watch, terminal and data-log work.
 * The constructor stores the injected services, the concrete managers and a shared GplContext, and
 * calls InitializeCommands only after all of them are stored. InitializeCommands builds each
 * command from two kinds of input. Services and context sub-objects are read once. Lambdas over
 * gplContext read the current selection, address or editor operations whenever a command invokes
 * them. The ErrorDetected event of each command is forwarded to the base view model.
 * UpdateCommandStates re-raises CanExecuteChanged across the commands so that bound controls
 * re-evaluate whether they are enabled.
 */
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.Statements.Custom;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.DataLogs;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Managers.Monitoring;
using Ralvenia.Common.Communication.Managers.Output;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.SetTool;
using Ralvenia.Common.Communication.Managers.TCS;
using Ralvenia.Common.Communication.Managers.UserConsole;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Protection;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Compilation;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Compilation;
using Ralvenia.Wpf.Common.Resources.Services.DefaultProject;
using Ralvenia.Wpf.Common.Resources.Services.Find;
using Ralvenia.Wpf.Common.Resources.Services.Licensing;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Selection;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels
{
    /// <summary>
    /// Each command is exposed as a property with a private setter, and only InitializeCommands
    /// assigns them. Every property is therefore null until the constructor reaches that call. The
    /// class relies on ViewModelBase for two things: its OnErrorDetected receives each command
    /// failure, and its OnPropertyChanged notifies the single computed property.
    /// </summary>
    public class GplCommands : ViewModelBase
    {
        /// <summary>
        /// The language and log services go to the base constructor and are also kept here, because
        /// many commands below take them as explicit constructor arguments.
        /// </summary>
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        /// <summary>
        /// Only CopyProjectCommand and GenerateCodeFromStatementCommand receive this name service.
        /// </summary>
        private readonly IGplNameService gplNameService;

        /// <summary>
        /// This prompt service is shared by the commands that take one, from project deletion and
        /// renaming to TCS macro editing and data-log configuration. It is the IGDSPromptService
        /// instance received by the constructor.
        /// </summary>
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly IGDSDefaultProjectGenerator defaultProjectGenerator;
        /// <summary>
        /// Only UnprotectProjectFileCommand, ProtectFileCommand and UnprotectFileCommand receive
        /// this service. ProtectProjectFileCommand is built without it.
        /// </summary>
        private readonly IProtectionService protectionService;
        /// <summary>
        /// Only the toggle, connect and disconnect commands and ShowScanControllersCommand receive
        /// this license service. They are the only commands in this class that can consult it.
        /// </summary>
        private readonly IApplicationLicenseService applicationLicenseService;
        /// <summary>
        /// This helper goes to the reference, file add/rename/delete and code-generation commands.
        /// </summary>
        private readonly IProjectCompilationHelper projectCompilationHelper;
        /// <summary>
        /// This is a different helper from projectCompilationHelper, and only
        /// EditProjectPropertiesCommand receives it.
        /// </summary>
        private readonly IProjectManagerCompilationHelper projectManagerCompilationHelper;
        private readonly IStatementRegistry statementRegistry;
        private readonly IStatementResourceManager statementResourceManager;
        private readonly ICustomStatementDefinitionManager customStatementDefinitionManager;
        private readonly ISelectedRobotService selectedRobotService;
        /// <summary>
        /// Most commands share this working source. DisconnectCommand instead gets a predicate over
        /// its IsRunning flag. The goto, reference, output, breakpoint, watch and visualizer
        /// commands are built without it.
        /// </summary>
        private readonly IWorkingSource workingSource;

        /// <summary>
        /// This helper and the formatter below are used by GenerateCodeFromStatementCommand and by
        /// no other command.
        /// </summary>
        private readonly IModuleResourceFileHelper moduleResourceFileHelper;
        private readonly IGplFormatter gplFormatter;

        /// <summary>
        /// The managers are concrete classes, not interfaces. A single instance of each is passed
        /// to every command that takes it, so state that one command changes in a manager is
        /// visible to the other commands holding the same instance.
        /// </summary>
        private readonly ConnectionManager connectionManager;
        private readonly ProjectManager projectManager;
        /// <summary>
        /// The GPO data manager reaches the find, rename, discard, delete, copy-free file commands,
        /// the watch-to-GPO commands and DeleteGpoVariableCommand.
        /// </summary>
        private readonly GpoDataManager gpoDataManager;
        private readonly GplProgramFileManager gplProgramFileManager;
        private readonly SequenceDataManager sequenceDataManager;
        private readonly VisualResourceManager visualResourceManager;
        private readonly JogControlManager jogControlManager;
        private readonly SetToolManager setToolManager;
        private readonly ExecutionManager executionManager;
        private readonly OutputManager outputManager;
        private readonly UserConsoleManager userConsoleManager;
        private readonly MonitoringManager monitoringManager;
        /// <summary>
        /// The TCS manager is used only by the sixteen TCS commands.
        /// </summary>
        private readonly TCSManager tCSManager;
        private readonly DataLogManager dataLogManager;
        /// <summary>
        /// The visual display manager is shared by scene editing, the reference find and rename
        /// commands, discard, archive export, AddProjectDataToVisualizerCommand and
        /// DeleteGpoVariableCommand.
        /// </summary>
        private readonly VisualDisplayDataManager visualDisplayDataManager;

        /// <summary>
        /// These callbacks take a project and a file. They are forwarded unchanged to
        /// EditSelectSceneFileCommand, and nothing else in this class uses them.
        /// </summary>
        private readonly Action<GplProject,GplFile> setVisualizerProjectHelper;
        private readonly Action<GplProject,GplFile> incompatibleProjectSelectedHelper;
        /// <summary>
        /// The shared context supplies the selections, the controller address, the execution and
        /// watch state and the editor operations. Because the lambdas in InitializeCommands
        /// dereference it on each call, commands see selection changes without being rebuilt.
        /// </summary>
        private readonly GplContext gplContext;

        /// <summary>
        /// Toggle, connect and disconnect share one ConnectionManager. The toggle and connect
        /// commands receive the controller address through a lambda rather than as a fixed string.
        /// </summary>
        public CommandBase ToggleConnectionCommand { get; private set; }

        public CommandBase ConnectCommand { get; private set; }

        public CommandBase DisconnectCommand { get; private set; }

        public CommandBase EditProjectFileCommand { get; private set; }

        public CommandBase EditSelectSceneFileCommand { get; private set; }
        /// <summary>
        /// This property has no backing field and evaluates the command's CanExecute() on every
        /// read. Bindings learn that it changed only through the OnPropertyChanged call at the end
        /// of UpdateCommandStates. It would dereference null if read before InitializeCommands, but
        /// that call completes before the constructor returns.
        /// </summary>
        public bool CanEditSelectSceneFileCommand { get { return this.EditSelectSceneFileCommand.CanExecute(); } }

        public CommandBase EditProjectPropertiesCommand { get; private set; }

        public CommandBase ProtectProjectFileCommand { get; private set; }

        public CommandBase UnprotectProjectFileCommand { get; private set; }

        /// <summary>
        /// Six properties are typed as BackgroundCommandBase: the two file protection commands,
        /// find and rename references, save all, and code generation. They are still wired to
        /// ErrorDetected and refreshed with RaiseCanExecuteChanged exactly like the CommandBase
        /// ones.
        /// </summary>
        public BackgroundCommandBase ProtectFileCommand { get; private set; }

        public BackgroundCommandBase UnprotectFileCommand { get; private set; }

        public CommandBase FileLineGotoCommand { get; private set; }

        public CommandBase ReferenceGotoCommand { get; private set; }

        public BackgroundCommandBase FindAllReferencesCommand { get; private set; }

        public BackgroundCommandBase RenameAllReferencesCommand { get; private set; }

        public CommandBase CompilationErrorGotoCommand { get; private set; }

        public CommandBase SaveProjectCommand { get; private set; }

        public BackgroundCommandBase SaveAllProjectsCommand { get; private set; }

        public CommandBase DiscardProjectChangesCommand { get; private set; }

        public CommandBase DeleteProjectCommand { get; private set; }

        public CommandBase ClearMemoryProjectsCommand { get; private set; }

        /// <summary>
        /// This property is declared with its concrete type, as are the three import command
        /// properties. Code holding this object can therefore reach members of those classes beyond
        /// what CommandBase offers.
        /// </summary>
        public CopyProjectCommand CopyProjectCommand { get; private set; }

        public CommandBase DeleteProjectFileCommand { get; private set; }

        public CommandBase AddProjectCommand { get; private set; }

        public CommandBase RenameProjectCommand { get; private set; }

        public ImportProjectCommand ImportProjectCommand { get; private set; }

        public ImportProjectArchiveCommand ImportProjectArchiveCommand { get; private set; }

        public ImportProjectFileCommand ImportProjectFileCommand { get; private set; }

        public CommandBase ExportProjectCommand { get; private set; }

        public CommandBase ExportProjectArchiveCommand { get; private set; }

        public CommandBase AddProjectFileCommand { get; private set; }

        public CommandBase RenameProjectFileCommand { get; private set; }

        /// <summary>
        /// Both start properties hold StartProjectCommand instances. They differ only in the
        /// boolean third constructor argument, which is false here and true for
        /// StartProjectWithBreakCommand.
        /// </summary>
        public CommandBase StartProjectCommand { get; private set; }

        public CommandBase StartProjectWithBreakCommand { get; private set; }

        public CommandBase CompileProjectCommand { get; private set; }

        public CommandBase StopProjectCommand { get; private set; }

        public CommandBase StopExecutionCommand { get; private set; }

        public CommandBase ClearOutputCommand { get; private set; }

        public CommandBase CopyOutputCommand { get; private set; }

        public CommandBase ClearUserConsoleCommand { get; private set; }

        public CommandBase CopyUserConsoleCommand { get; private set; }

        public CommandBase ThreadPauseCommand { get; private set; }

        public CommandBase ThreadResumeCommand { get; private set; }

        public CommandBase ThreadStopCommand { get; private set; }

        /// <summary>
        /// The three step properties use the one ThreadStepCommand class, and each instance is
        /// parameterized by a different StepFlags value.
        /// </summary>
        public CommandBase ThreadStepIntoCommand { get; private set; }

        public CommandBase ThreadStepOverCommand { get; private set; }

        public CommandBase ThreadStepOutCommand { get; private set; }

        public CommandBase ThreadGotoLineCommand { get; private set; }

        public CommandBase EnableRobotPowerCommand { get; private set; }

        public CommandBase DisableRobotPowerCommand { get; private set; }

        public CommandBase HomeRobotCommand { get; private set; }

        /// <summary>
        /// There are five JogModeCommand instances, one per JogMode value. All of them share
        /// jogControlManager and workingSource.
        /// </summary>
        public CommandBase JogModeIdleCommand { get; private set; }

        public CommandBase JogModeFreeCommand { get; private set; }

        public CommandBase JogModeWorldCommand { get; private set; }

        public CommandBase JogModeToolCommand { get; private set; }

        public CommandBase JogModeJointCommand { get; private set; }

        public CommandBase SetRobotToolCommand { get; private set; }

        public CommandBase ResetRobotToolCommand { get; private set; }

        public CommandBase BreakpointGotoCommand { get; private set; }

        public CommandBase BreakpointDeleteCommand { get; private set; }

        public CommandBase BreakpointDeleteAllCommand { get; private set; }

        public CommandBase ShowBreakpointModeCommand { get; private set; }

        public CommandBase ShowScanControllersCommand { get; private set; }


        /// <summary>
        /// Three of the four repository commands read gplContext.SelectedRepository through a
        /// lambda. AddProjectRepositoryCommand is built without one.
        /// </summary>
        public CommandBase AddProjectRepositoryCommand { get; private set; }

        public CommandBase RemoveProjectRepositoryCommand { get; private set; }

        public CommandBase NavigateProjectRepositoryCommand { get; private set; }
        public CommandBase RefreshRepositoryListingCommand { get; private set; }

        public CommandBase GenerateSequenceCommand { get; private set; }

        public BackgroundCommandBase GenerateCodeFromStatementCommand { get; private set; }

        public CommandBase AddProjectDataToWatchCommand { get; private set; }

        public CommandBase AddExpressionToWatchCommand { get; private set; }

        public CommandBase DeleteAllFromWatchCommand { get; private set; }

        public CommandBase DeleteFromWatchCommand { get; private set; }

        /// <summary>
        /// UpdateGpoFromWatchCommand and UpdateGpoFromWatchAllCommand are the same class, built
        /// with false and true respectively as the last argument. The Direct variant is a separate
        /// class that takes no watch configuration.
        /// </summary>
        public CommandBase UpdateGpoFromWatchCommand { get; private set; }

        public CommandBase UpdateGpoFromWatchAllCommand { get; private set; }

        public CommandBase UpdateGpoFromWatchDirectCommand { get; private set; }


        public CommandBase EditSafetyZonesCommand { get; private set; }

        public CommandBase EditAutoStartConfigurationCommand { get; private set; }

        /// <summary>
        /// Every TCS command receives connectionManager, tCSManager and workingSource. The macro
        /// delete, edit, import and export commands and the three custom-command commands also take
        /// the prompt service.
        /// </summary>
        public CommandBase TCSSendCommand { get; private set; }

        public CommandBase TCSResetCommand { get; private set; }

        public CommandBase TCSMacroPauseCommand { get; private set; }

        public CommandBase TCSMacroCancelCommand { get; private set; }

        public CommandBase TCSMacroStartCommand { get; private set; }

        public CommandBase TCSMacroStopCommand { get; private set; }

        public CommandBase TCSMacroRunCommand { get; private set; }

        public CommandBase TCSClearOutputCommand { get; private set; }

        public CommandBase TCSMacroDeleteCommand { get; private set; }

        public CommandBase TCSCustomCommandDeleteCommand { get; private set; }

        public CommandBase TCSCustomCommandExportCommand { get; private set; }

        public CommandBase TCSCustomCommandImportCommand { get; private set; }

        public CommandBase TCSMacroCopyClipboardCommand { get; private set; }

        public CommandBase TCSMacroEditCommand { get; private set; }

        public CommandBase TCSMacroImportCommand { get; private set; }

        public CommandBase TCSMacroExportCommand { get; private set; }


        public CommandBase DataLogFFTCommand { get; private set; }

        public CommandBase DataLogFileOpenCommand { get; private set; }

        /// <summary>
        /// DataLogTransferCommand and DataLogTransferSaveCommand are one class, constructed with
        /// false and true respectively as the final argument.
        /// </summary>
        public CommandBase DataLogTransferCommand { get; private set; }

        public CommandBase DataLogTransferSaveCommand { get; private set; }

        public CommandBase DataLogTriggerCommand { get; private set; }

        public CommandBase DataLogStopCommand { get; private set; }

        public CommandBase DataLogConfigureCommand { get; private set; }

        public CommandBase ManageProjectResourcesCommand { get; private set; }

        public CommandBase AddProjectDataToVisualizerCommand { get; private set; }

        public CommandBase DeleteGpoVariableCommand { get; private set; }


        /// <summary>
        /// The language and log services go to the base class first. Every other argument is only
        /// stored, and none is checked for null here.
        /// </summary>
        public GplCommands
        (
            ILanguageService languageService,
            ILogService logService,
            IGplNameService gplNameService,
            IGDSPromptService calvoBexPromptService,
            IGDSDefaultProjectGenerator defaultProjectGenerator,
            IProtectionService protectionService,
            IApplicationLicenseService applicationLicenseService,
            IProjectCompilationHelper projectCompilationHelper,
            IProjectManagerCompilationHelper projectManagerCompilationHelper,
            IStatementRegistry statementRegistry,
            IStatementResourceManager statementResourceManager,
            ICustomStatementDefinitionManager customStatementDefinitionManager,
            ISelectedRobotService selectedRobotService,
            IWorkingSource workingSource,
            IModuleResourceFileHelper moduleResourceFileHelper,
            IGplFormatter gplFormatter,
            ConnectionManager connectionManager,
            ProjectManager projectManager,
            GpoDataManager gpoDataManager,
            GplProgramFileManager gplProgramFileManager,
            SequenceDataManager sequenceDataManager,
            VisualResourceManager visualResourceManager,
            JogControlManager jogControlManager,
            SetToolManager setToolManager,
            ExecutionManager executionManager,
            OutputManager outputManager,
            UserConsoleManager userConsoleManager,
            MonitoringManager monitoringManager,
            TCSManager tCSManager,
            DataLogManager dataLogManager,
            VisualDisplayDataManager visualDisplayDataManager,
            Action<GplProject,GplFile> setVisualizerProjectHelper,
            Action<GplProject,GplFile> incompatibleProjectSelectedHelper,
            GplContext gplContext
        ) : base(languageService, logService)
        {
            // Every field must be assigned before InitializeCommands runs, because the command
            // constructors receive field values directly. A field still unset at that point would
            // be handed to its commands as null.
            this.languageService = languageService;
            this.logService = logService;
            this.gplNameService = gplNameService;

            this.calvoBexPromptService = calvoBexPromptService;
            this.defaultProjectGenerator = defaultProjectGenerator;
            this.protectionService = protectionService;
            this.applicationLicenseService = applicationLicenseService;
            this.projectCompilationHelper = projectCompilationHelper;
            this.projectManagerCompilationHelper = projectManagerCompilationHelper;
            this.statementRegistry = statementRegistry;
            this.statementResourceManager = statementResourceManager;
            this.customStatementDefinitionManager = customStatementDefinitionManager;
            this.selectedRobotService = selectedRobotService;
            this.workingSource = workingSource;

            this.moduleResourceFileHelper = moduleResourceFileHelper;
            this.gplFormatter = gplFormatter;

            this.connectionManager = connectionManager;
            this.projectManager = projectManager;
            this.gpoDataManager = gpoDataManager;
            this.gplProgramFileManager = gplProgramFileManager;
            this.sequenceDataManager = sequenceDataManager;
            this.visualResourceManager = visualResourceManager;
            this.jogControlManager = jogControlManager;
            this.setToolManager = setToolManager;
            this.executionManager = executionManager;
            this.outputManager = outputManager;
            this.userConsoleManager = userConsoleManager;
            this.monitoringManager = monitoringManager;
            this.tCSManager = tCSManager;
            this.dataLogManager = dataLogManager;
            this.visualDisplayDataManager = visualDisplayDataManager;

            this.setVisualizerProjectHelper = setVisualizerProjectHelper;
            this.incompatibleProjectSelectedHelper = incompatibleProjectSelectedHelper;
            this.gplContext = gplContext;

            // This call comes last so that every command property exists before any caller can
            // read one or call UpdateCommandStates.
            InitializeCommands();
        }

        /// <summary>
        /// Each command is created and immediately subscribed to ErrorDetected, and its exception
        /// is passed to base.OnErrorDetected. Arguments come in two kinds. Services and gplContext
        /// sub-objects such as ExecutionState, ReferenceSettings and WatchConfiguration are
        /// evaluated once, here. Lambdas such as () =&gt; gplContext.SelectedProject are evaluated
        /// each time a command invokes them. The handlers are anonymous and are never removed in
        /// this class.
        /// </summary>
        private void InitializeCommands()
        {
            // The controller address is a lambda. A value later written to
            // gplContext.ControllerAddress, for example by the setter passed to
            // ShowScanControllersCommand, is the one the command reads.
            this.ToggleConnectionCommand = new ToggleConnectionCommand(this.applicationLicenseService, this.connectionManager, this.workingSource, () => gplContext.ControllerAddress);
            // This wiring repeats for every command. The sender is dropped and only the exception
            // reaches the base class, so the base handler can identify the failing command only
            // from the exception itself.
            this.ToggleConnectionCommand.ErrorDetected += (object sender,Exception ex) => { base.OnErrorDetected(ex); };

            // ConnectCommand takes the same four arguments as ToggleConnectionCommand, including
            // the address lambda.
            this.ConnectCommand = new ConnectCommand(this.applicationLicenseService, this.connectionManager, this.workingSource, () => gplContext.ControllerAddress);
            this.ConnectCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // This command receives a predicate over workingSource.IsRunning, not the working
            // source itself, unlike the two connection commands above.
            this.DisconnectCommand = new DisconnectCommand(this.applicationLicenseService, this.connectionManager, () => this.workingSource.IsRunning);
            this.DisconnectCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // The selection and editor access are passed as lambdas. When invoked, they yield the
            // project and file held by gplContext at that moment, and OpenFileEditor runs on the
            // context, not on this class.
            this.EditProjectFileCommand = new EditProjectFileCommand(this.logService, this.projectManager, this.workingSource, () => gplContext.SelectedProject, () => gplContext.SelectedFile, (p,f) => gplContext.OpenFileEditor(p,f));
            this.EditProjectFileCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // This is the only command given the two project/file helper callbacks. It also takes
            // connectionManager and visualDisplayDataManager, which the plain file editor command
            // does not.
            this.EditSelectSceneFileCommand = new EditSelectSceneFileCommand(this.logService, this.connectionManager, this.projectManager, this.visualDisplayDataManager, this.workingSource, () => gplContext.SelectedProject, () => gplContext.SelectedFile, (p,f) => gplContext.OpenFileEditor(p,f), this.setVisualizerProjectHelper, this.incompatibleProjectSelectedHelper);
            this.EditSelectSceneFileCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // This command works through projectManagerCompilationHelper and executionManager and
            // is not given projectManager. Only the selected project is read, not the file.
            this.EditProjectPropertiesCommand = new EditProjectPropertiesCommand(this.logService, this.calvoBexPromptService, this.projectManagerCompilationHelper, this.workingSource, this.executionManager, () => gplContext.SelectedProject);
            this.EditProjectPropertiesCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // This command receives CloseFileEditor rather than OpenFileEditor, so it can close an
            // editor for the selected file. It is not given protectionService.
            this.ProtectProjectFileCommand = new ProtectProjectFileCommand(this.languageService, this.calvoBexPromptService, this.projectManager, this.workingSource, () => gplContext.SelectedProject, () => gplContext.SelectedFile, (p,f) => gplContext.CloseFileEditor(p,f));
            this.ProtectProjectFileCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // This command takes protectionService together with the selected project and file.
            // The two file protection commands built next take neither selection lambdas nor
            // projectManager.
            this.UnprotectProjectFileCommand = new UnprotectProjectFileCommand(this.logService, this.languageService, this.calvoBexPromptService, this.protectionService, this.projectManager, this.workingSource, () => gplContext.SelectedProject, () => gplContext.SelectedFile);
            this.UnprotectProjectFileCommand.ErrorDetected += (object sender,Exception ex) => { base.OnErrorDetected(ex); };

            // The protect and unprotect file commands take the same five arguments in the same
            // order. Only their classes differ.
            this.ProtectFileCommand = new ProtectFileCommand(this.logService, this.languageService, this.calvoBexPromptService, this.protectionService, this.workingSource);
            this.ProtectFileCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.UnprotectFileCommand = new UnprotectFileCommand(this.logService, this.languageService, this.calvoBexPromptService, this.protectionService, this.workingSource);
            this.UnprotectFileCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // Three values are read at run time: the selected project, file and line.
            // NavigateToLine on the context receives them as (p, f, l).
            this.FileLineGotoCommand = new FileLineGotoCommand(this.logService, this.projectManager, () => gplContext.SelectedProject, () => gplContext.SelectedFile, () => gplContext.SelectedFileLine, (p,f,l) => gplContext.NavigateToLine(p,f,l));
            this.FileLineGotoCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // ReferenceSettings is read from gplContext once, here. If the context later exposes a
            // different object, this command still holds the one current now, unlike the lambdas,
            // which re-read the context on each call.
            this.ReferenceGotoCommand = new ReferenceGotoCommand(this.languageService, this.projectCompilationHelper, this.gplContext.ReferenceSettings, this.projectManager, (r) => gplContext.NavigateToFindResult(r));
            this.ReferenceGotoCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // Results are returned through gplContext.UpdateFindResults, and SelectedProject is
            // read when the command invokes it. ReferenceGotoCommand, this command and
            // RenameAllReferencesCommand are given the same ReferenceSettings instance.
            this.FindAllReferencesCommand = new FindAllReferencesCommand(this.languageService, this.logService, this.projectCompilationHelper, this.gplContext.ReferenceSettings, this.gpoDataManager, this.sequenceDataManager, this.statementRegistry, this.visualDisplayDataManager, this.projectManager, () => this.gplContext.SelectedProject, (r) => gplContext.UpdateFindResults(r));
            this.FindAllReferencesCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // This command receives the widest set of arguments. Besides everything the find
            // command takes, it gets the prompt service, executionManager, SelectedFile, a
            // ReplaceFindResult callback and OpenFileEditor. Its parameter order differs from
            // FindAllReferencesCommand, with projectManager and ReferenceSettings placed earlier.
            this.RenameAllReferencesCommand = new RenameAllReferencesCommand(this.languageService, this.logService, this.calvoBexPromptService, this.projectCompilationHelper, this.executionManager, this.projectManager, this.gplContext.ReferenceSettings, this.gpoDataManager, this.sequenceDataManager, this.statementRegistry, this.visualDisplayDataManager, () => this.gplContext.SelectedProject, () => this.gplContext.SelectedFile, (r) => gplContext.UpdateFindResults(r), (r, s) => gplContext.ReplaceFindResult(r, s), (p,f) => gplContext.OpenFileEditor(p,f));
            this.RenameAllReferencesCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // The selected error is read through gplContext.CompilationStatus at each call, so the
            // CompilationStatus object is also looked up anew each time.
            this.CompilationErrorGotoCommand = new CompilationErrorGotoCommand(this.logService, this.projectManager, () => gplContext.CompilationStatus.SelectedError, (e) => gplContext.NavigateToError(e));
            this.CompilationErrorGotoCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // SaveFileEditor and SaveModeChanged are the only routes by which saving reaches open
            // editors and the context. Equivalent lambdas are built for SaveAllProjectsCommand,
            // both start commands and CompileProjectCommand.
            this.SaveProjectCommand = new SaveProjectCommand(this.logService, this.projectManager, this.workingSource, () => gplContext.SelectedProject, (p, f) => this.gplContext.SaveFileEditor(p, f), (s) => gplContext.SaveModeChanged(s));
            this.SaveProjectCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // SaveAllProjectsCommand has the same save callbacks as SaveProjectCommand but no
            // selection lambda.
            this.SaveAllProjectsCommand = new SaveAllProjectsCommand(this.logService, this.projectManager, this.workingSource, (p, f) => gplContext.SaveFileEditor(p, f), (s) => gplContext.SaveModeChanged(s));
            this.SaveAllProjectsCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // The discard command receives the GPO, program-file and visual-display managers as
            // well as CloseFileEditor, and it reads only SelectedProject.
            this.DiscardProjectChangesCommand = new DiscardProjectChangesCommand(this.logService, this.calvoBexPromptService, this.projectManager, this.gpoDataManager, this.gplProgramFileManager, this.visualDisplayDataManager, this.workingSource, () => gplContext.SelectedProject, (p, f) => gplContext.CloseFileEditor(p,f));
            this.DiscardProjectChangesCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // Unlike discard, this command also reads SelectedFile and receives executionManager.
            // It does not receive visualDisplayDataManager.
            this.DeleteProjectCommand = new DeleteProjectCommand(this.logService, this.calvoBexPromptService, this.projectManager, this.gpoDataManager, this.gplProgramFileManager, this.executionManager, this.workingSource, () => gplContext.SelectedProject, () => gplContext.SelectedFile, (p,f) => gplContext.CloseFileEditor(p,f)); ;
            this.DeleteProjectCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // No selection lambda reaches this command. It works with connectionManager, the
            // project, GPO, program-file and execution managers, and CloseFileEditor.
            this.ClearMemoryProjectsCommand = new ClearMemoryProjectsCommand(this.logService, this.calvoBexPromptService, this.connectionManager, this.projectManager, this.gpoDataManager, this.gplProgramFileManager, this.executionManager, this.workingSource, (p,f) => gplContext.CloseFileEditor(p,f));
            this.ClearMemoryProjectsCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // This command reads both SelectedProject and SelectedRepository when invoked. It is
            // the only project command given gplNameService.
            this.CopyProjectCommand = new CopyProjectCommand(this.languageService, this.logService, this.gplNameService, this.calvoBexPromptService, this.connectionManager, this.projectManager, this.executionManager, this.workingSource, () => gplContext.SelectedProject, () => gplContext.SelectedRepository, (p,f) => gplContext.CloseFileEditor(p,f));
            this.CopyProjectCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // The file delete command reads the selected project and file and can close editors.
            // Unlike the project delete command, it also receives projectCompilationHelper.
            this.DeleteProjectFileCommand = new DeleteProjectFileCommand(this.calvoBexPromptService, this.projectCompilationHelper, this.projectManager, this.gpoDataManager, this.gplProgramFileManager, this.executionManager, this.workingSource, () => gplContext.SelectedProject, () => gplContext.SelectedFile, (p, f) => gplContext.CloseFileEditor(p,f));
            this.DeleteProjectFileCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // This is the only command given defaultProjectGenerator. It reads SelectedRepository
            // rather than SelectedProject, and its working source is the last argument instead of
            // sitting before the lambdas.
            this.AddProjectCommand = new AddProjectCommand(this.languageService, this.calvoBexPromptService, this.defaultProjectGenerator, this.connectionManager, this.projectManager, () => gplContext.SelectedRepository, this.workingSource);
            this.AddProjectCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // The rename command reads SelectedProject and receives CloseFileEditor and
            // executionManager.
            this.RenameProjectCommand = new RenameProjectCommand(this.languageService, this.calvoBexPromptService, this.projectManager, this.executionManager, this.workingSource, () => gplContext.SelectedProject, (p,f) => gplContext.CloseFileEditor(p,f));
            this.RenameProjectCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // Both this import and the archive import read SelectedRepository.
            // ImportProjectFileCommand, two steps down, receives no selection lambda.
            this.ImportProjectCommand = new ImportProjectCommand(this.languageService, this.calvoBexPromptService, this.connectionManager, this.projectManager, () => gplContext.SelectedRepository, this.workingSource);
            this.ImportProjectCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // The archive import takes the statement resource manager, the custom statement
            // definition manager and visualResourceManager. ExportProjectArchiveCommand receives
            // the same three instances.
            this.ImportProjectArchiveCommand = new ImportProjectArchiveCommand(this.languageService, this.logService, this.calvoBexPromptService, this.statementResourceManager, this.customStatementDefinitionManager, this.connectionManager, this.projectManager, this.visualResourceManager, () => gplContext.SelectedRepository, this.workingSource);
            this.ImportProjectArchiveCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // This command is built with only the language service, projectManager and
            // workingSource.
            this.ImportProjectFileCommand = new ImportProjectFileCommand(this.languageService, this.projectManager, this.workingSource);
            this.ImportProjectFileCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // The plain export reads SelectedProject and receives the prompt service. The archive
            // export below is not given a prompt service.
            this.ExportProjectCommand = new ExportProjectCommand(this.calvoBexPromptService, this.projectManager, this.workingSource, () => gplContext.SelectedProject);
            this.ExportProjectCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // Beyond the three managers shared with the archive import, the archive export also
            // gets statementRegistry, sequenceDataManager and visualDisplayDataManager, and it
            // reads SelectedProject.
            this.ExportProjectArchiveCommand = new ExportProjectArchiveCommand(this.languageService, this.logService, this.statementRegistry, this.statementResourceManager, this.customStatementDefinitionManager, this.projectManager, this.sequenceDataManager, this.visualResourceManager, this.visualDisplayDataManager, this.workingSource, () => gplContext.SelectedProject);
            this.ExportProjectArchiveCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // This command is built with projectCompilationHelper and executionManager besides the
            // project manager, and it reads only SelectedProject.
            this.AddProjectFileCommand = new AddProjectFileCommand(this.logService, this.languageService, this.calvoBexPromptService, this.projectCompilationHelper,  this.projectManager, this.executionManager, this.workingSource, () => gplContext.SelectedProject);
            this.AddProjectFileCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // The file rename command reads the selected project and file. It receives the GPO and
            // program-file managers along with executionManager and projectCompilationHelper.
            this.RenameProjectFileCommand = new RenameProjectFileCommand(this.languageService, this.logService, this.calvoBexPromptService, this.projectManager, this.gpoDataManager, this.gplProgramFileManager, this.executionManager, this.projectCompilationHelper, this.workingSource, () => gplContext.SelectedProject, () => gplContext.SelectedFile);
            this.RenameProjectFileCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // The project to start comes from ExecutionState.ExecutionProject, not
            // SelectedProject, so the start, compile and stop commands follow the execution state
            // rather than the selection used by edit commands. ExecutionState is passed both as a
            // fixed object and through a lambda that re-reads it from gplContext on each call.
            this.StartProjectCommand = new StartProjectCommand(this.logService, this.languageService, false, this.statementRegistry, this.calvoBexPromptService, this.projectManager, this.executionManager, this.gplContext.ExecutionState, this.sequenceDataManager, this.workingSource, () => gplContext.ExecutionState.ExecutionProject, (p, f) => this.gplContext.SaveFileEditor(p, f), (s) => gplContext.SaveModeChanged(s));
            this.StartProjectCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // The arguments are identical to StartProjectCommand except the third, which is true
            // here. A change to one construction needs the same change in the other, or the two
            // properties will differ in more than that flag.
            this.StartProjectWithBreakCommand = new StartProjectCommand(this.logService, this.languageService, true, this.statementRegistry, this.calvoBexPromptService, this.projectManager, this.executionManager, this.gplContext.ExecutionState, this.sequenceDataManager, this.workingSource, () => gplContext.ExecutionState.ExecutionProject, (p, f) => this.gplContext.SaveFileEditor(p, f), (s) => gplContext.SaveModeChanged(s));
            this.StartProjectWithBreakCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // Compile also reads ExecutionState.ExecutionProject and saves through the same two
            // callbacks. It takes no statement registry, sequence manager or language service.
            this.CompileProjectCommand = new CompileProjectCommand(this.logService, this.calvoBexPromptService, this.projectManager, this.executionManager, this.workingSource, () => gplContext.ExecutionState.ExecutionProject, (p, f) => this.gplContext.SaveFileEditor(p, f), (s) => gplContext.SaveModeChanged(s));
            this.CompileProjectCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // This stop command acts on ExecutionState.ExecutionProject. StopExecutionCommand,
            // built next, has no project lambda and receives connectionManager instead.
            this.StopProjectCommand = new StopProjectCommand(this.executionManager, this.workingSource, () => gplContext.ExecutionState.ExecutionProject);
            this.StopProjectCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.StopExecutionCommand = new StopExecutionCommand(this.connectionManager, this.executionManager, this.workingSource);
            this.StopExecutionCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // Each output and user-console command is given only its own manager, with no working
            // source or selection.
            this.ClearOutputCommand = new ClearOutputCommand(this.outputManager);
            this.ClearOutputCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.CopyOutputCommand = new CopyOutputCommand(this.outputManager);
            this.CopyOutputCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.ClearUserConsoleCommand = new ClearUserConsoleCommand(this.userConsoleManager);
            this.ClearUserConsoleCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.CopyUserConsoleCommand = new CopyUserConsoleCommand(this.userConsoleManager);
            this.CopyUserConsoleCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // The thread commands read ExecutionState.SelectedThread at each call. Pause and stop
            // are given executionManager. Resume, the three steps and goto-line are given the
            // ExecutionState object instead.
            this.ThreadPauseCommand = new ThreadPauseCommand(this.executionManager, this.workingSource, () => gplContext.ExecutionState.SelectedThread);
            this.ThreadPauseCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // Resume receives the ExecutionState object captured here, not executionManager.
            this.ThreadResumeCommand = new ThreadResumeCommand(this.gplContext.ExecutionState, this.workingSource, () => gplContext.ExecutionState.SelectedThread);
            this.ThreadResumeCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.ThreadStopCommand = new ThreadStopCommand(this.executionManager, this.workingSource, () => gplContext.ExecutionState.SelectedThread);
            this.ThreadStopCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // The StepFlags value sets the step kind. The three step commands share one
            // ExecutionState instance and read the selected thread the same way.
            this.ThreadStepIntoCommand = new ThreadStepCommand(Ralvenia.Common.Communication.Protocols.GplComm.StepFlags.StepInto, this.gplContext.ExecutionState, this.workingSource, () => gplContext.ExecutionState.SelectedThread);
            this.ThreadStepIntoCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.ThreadStepOverCommand = new ThreadStepCommand(Ralvenia.Common.Communication.Protocols.GplComm.StepFlags.StepOver, this.gplContext.ExecutionState, this.workingSource, () => gplContext.ExecutionState.SelectedThread);
            this.ThreadStepOverCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.ThreadStepOutCommand = new ThreadStepCommand(Ralvenia.Common.Communication.Protocols.GplComm.StepFlags.StepOut, this.gplContext.ExecutionState, this.workingSource, () => gplContext.ExecutionState.SelectedThread);
            this.ThreadStepOutCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // Goto-line takes the same arguments as the step commands, minus a StepFlags value.
            this.ThreadGotoLineCommand = new ThreadGotoLineCommand(this.gplContext.ExecutionState, this.workingSource, () => gplContext.ExecutionState.SelectedThread);
            this.ThreadGotoLineCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // The power and home commands take both connectionManager and jogControlManager. The
            // jog mode commands below take jogControlManager only.
            this.EnableRobotPowerCommand = new EnableRobotPowerCommand(this.connectionManager, this.jogControlManager, this.workingSource);
            this.EnableRobotPowerCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.DisableRobotPowerCommand = new DisableRobotPowerCommand(this.connectionManager, this.jogControlManager, this.workingSource);
            this.DisableRobotPowerCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.HomeRobotCommand = new HomeRobotCommand(this.connectionManager, this.jogControlManager, this.workingSource);
            this.HomeRobotCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // The JogMode value, from Idle through Joint, is fixed for each instance at
            // construction. Adding a mode means adding both a property here and its refresh call
            // in UpdateCommandStates.
            this.JogModeIdleCommand = new JogModeCommand(Ralvenia.Common.Communication.Controllers.JogMode.Idle, this.jogControlManager, this.workingSource);
            this.JogModeIdleCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.JogModeFreeCommand = new JogModeCommand(Ralvenia.Common.Communication.Controllers.JogMode.Free, this.jogControlManager, this.workingSource);
            this.JogModeFreeCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.JogModeWorldCommand = new JogModeCommand(Ralvenia.Common.Communication.Controllers.JogMode.World, this.jogControlManager, this.workingSource);
            this.JogModeWorldCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.JogModeToolCommand = new JogModeCommand(Ralvenia.Common.Communication.Controllers.JogMode.Tool, this.jogControlManager, this.workingSource);
            this.JogModeToolCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.JogModeJointCommand = new JogModeCommand(Ralvenia.Common.Communication.Controllers.JogMode.Joint, this.jogControlManager, this.workingSource);
            this.JogModeJointCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // Set and reset tool share selectedRobotService and setToolManager, which no other
            // command receives.
            this.SetRobotToolCommand = new SetRobotToolCommand(this.logService, this.calvoBexPromptService, this.selectedRobotService, this.setToolManager, this.workingSource);
            this.SetRobotToolCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.ResetRobotToolCommand = new ResetRobotToolCommand(this.logService, this.calvoBexPromptService, this.selectedRobotService, this.setToolManager, this.workingSource);
            this.ResetRobotToolCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // The selected breakpoint is read from ExecutionState when invoked. Navigation reuses
            // gplContext.NavigateToLine, as FileLineGotoCommand does.
            this.BreakpointGotoCommand = new BreakpointGotoCommand(this.logService, this.projectManager, () => gplContext.ExecutionState.SelectedBreakpoint, (p,f,l) => gplContext.NavigateToLine(p,f,l));
            this.BreakpointGotoCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // Single delete receives only the ExecutionState object. Delete-all also receives
            // logService.
            this.BreakpointDeleteCommand = new BreakpointDeleteCommand(this.gplContext.ExecutionState);
            this.BreakpointDeleteCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.BreakpointDeleteAllCommand = new BreakpointDeleteAllCommand(this.logService, this.gplContext.ExecutionState);
            this.BreakpointDeleteAllCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // This command combines the prompt service with the connection and execution managers.
            // It reads no selection.
            this.ShowBreakpointModeCommand = new ShowBreakpointModeCommand(this.calvoBexPromptService, this.connectionManager, this.executionManager, this.workingSource);
            this.ShowBreakpointModeCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // This is the only lambda in this method that writes to the context. It assigns the
            // address to gplContext.ControllerAddress, which the toggle and connect lambdas above
            // read.
            this.ShowScanControllersCommand = new ShowScanControllersCommand(this.applicationLicenseService, this.calvoBexPromptService, this.connectionManager, this.workingSource, (a) => gplContext.ControllerAddress = a);
            this.ShowScanControllersCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };


            // The add command works through projectManager with the prompt and language services,
            // and needs no current repository.
            this.AddProjectRepositoryCommand = new AddProjectRepositoryCommand(this.languageService, this.calvoBexPromptService, this.projectManager, this.workingSource);
            this.AddProjectRepositoryCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // The remove command reads SelectedRepository when invoked and can prompt the user.
            this.RemoveProjectRepositoryCommand = new RemoveProjectRepositoryCommand(this.languageService, this.calvoBexPromptService, this.projectManager, this.workingSource, () => gplContext.SelectedRepository);
            this.RemoveProjectRepositoryCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // The navigate command receives only workingSource and the repository lambda.
            this.NavigateProjectRepositoryCommand = new NavigateProjectRepositoryCommand(this.workingSource, () => gplContext.SelectedRepository);
            this.NavigateProjectRepositoryCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // The refresh command is given CloseFileEditor along with the repository lambda.
            this.RefreshRepositoryListingCommand = new RefreshRepositoryListingCommand(this.projectManager, this.workingSource, () => gplContext.SelectedRepository, (p,f) => gplContext.CloseFileEditor(p,f));
            this.RefreshRepositoryListingCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };


            // Sequence generation works through sequenceDataManager and the prompt service, with
            // no selection lambda.
            this.GenerateSequenceCommand = new GenerateSequenceCommand(this.logService, this.calvoBexPromptService, this.sequenceDataManager, this.workingSource);
            this.GenerateSequenceCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // This is the only command given moduleResourceFileHelper and gplFormatter. No
            // selection lambda is passed, so it is built from services and managers alone.
            this.GenerateCodeFromStatementCommand = new GenerateCodeFromStatementCommand(this.languageService, this.logService, this.calvoBexPromptService, this.statementRegistry, this.workingSource, this.projectCompilationHelper, this.moduleResourceFileHelper, this.gplFormatter, this.gplNameService, this.projectManager, this.gplProgramFileManager);
            this.GenerateCodeFromStatementCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // Here the fields are used without the this. prefix. No parameter or local named the
            // same is in scope, so they are the same fields used elsewhere.
            this.AddProjectDataToWatchCommand = new AddProjectDataToWatchCommand(languageService, monitoringManager, executionManager, () => gplContext.SelectedProject);
            this.AddProjectDataToWatchCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // ControllerHelper and ExecutionState are taken from the context once, at
            // construction, while the watch add command above reads SelectedProject through a
            // lambda.
            this.AddExpressionToWatchCommand = new AddExpressionToWatchCommand(this.languageService, this.calvoBexPromptService, this.gplContext.ControllerHelper, this.monitoringManager, this.executionManager, this.gplContext.ExecutionState);
            this.AddExpressionToWatchCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // DeleteFromWatchCommand and the two watch-to-GPO commands share
            // gplContext.WatchConfiguration, read here once. DeleteAllFromWatchCommand gets only
            // the monitoring manager.
            this.DeleteFromWatchCommand = new DeleteFromWatchCommand(this.monitoringManager, this.gplContext.WatchConfiguration);
            this.DeleteFromWatchCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.DeleteAllFromWatchCommand = new DeleteAllFromWatchCommand(this.monitoringManager);
            this.DeleteAllFromWatchCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // This command passes false as the final argument. The UpdateGpoFromWatchAllCommand
            // construction right after differs only in passing true.
            this.UpdateGpoFromWatchCommand = new UpdateGpoFromWatchCommand(this.projectManager, this.gpoDataManager, this.gplContext.WatchConfiguration, false);
            this.UpdateGpoFromWatchCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.UpdateGpoFromWatchAllCommand = new UpdateGpoFromWatchCommand(this.projectManager, this.gpoDataManager, this.gplContext.WatchConfiguration, true);
            this.UpdateGpoFromWatchAllCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // The Direct variant is built with only the project and GPO data managers.
            this.UpdateGpoFromWatchDirectCommand = new UpdateGpoFromWatchDirectCommand(this.projectManager, this.gpoDataManager);
            this.UpdateGpoFromWatchDirectCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };


            // Safety-zone and auto-start editing each receive only the prompt service,
            // connectionManager and workingSource.
            this.EditSafetyZonesCommand = new EditSafetyZonesCommand(this.calvoBexPromptService, this.connectionManager, this.workingSource);
            this.EditSafetyZonesCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.EditAutoStartConfigurationCommand = new EditAutoStartConfigurationCommand(this.calvoBexPromptService, this.connectionManager, this.workingSource);
            this.EditAutoStartConfigurationCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };


            // Send, reset and the run-control macro commands need no prompt service, only the
            // shared connection, TCS manager and working source.
            this.TCSSendCommand = new TCSSendCommand(this.connectionManager, this.tCSManager, this.workingSource);
            this.TCSSendCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.TCSResetCommand = new TCSResetCommand(this.connectionManager, this.tCSManager, this.workingSource);
            this.TCSResetCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.TCSMacroPauseCommand = new TCSMacroPauseCommand(this.connectionManager, this.tCSManager, this.workingSource);
            this.TCSMacroPauseCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.TCSMacroCancelCommand = new TCSMacroCancelCommand(this.connectionManager, this.tCSManager, this.workingSource);
            this.TCSMacroCancelCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.TCSMacroStartCommand = new TCSMacroStartCommand(this.connectionManager, this.tCSManager, this.workingSource);
            this.TCSMacroStartCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.TCSMacroStopCommand = new TCSMacroStopCommand(this.connectionManager, this.tCSManager, this.workingSource);
            this.TCSMacroStopCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.TCSMacroRunCommand = new TCSMacroRunCommand(this.connectionManager, this.tCSManager, this.workingSource);
            this.TCSMacroRunCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.TCSClearOutputCommand = new TCSClearOutputCommand(this.connectionManager, this.tCSManager, this.workingSource);
            this.TCSClearOutputCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // The delete, edit, import and export TCS commands are built with the prompt service
            // as their first argument.
            this.TCSMacroDeleteCommand = new TCSMacroDeleteCommand(this.calvoBexPromptService, this.connectionManager, this.tCSManager, this.workingSource);
            this.TCSMacroDeleteCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.TCSCustomCommandDeleteCommand = new TCSCustomCommandDeleteCommand(this.calvoBexPromptService, this.connectionManager, this.tCSManager, this.workingSource);
            this.TCSCustomCommandDeleteCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.TCSCustomCommandExportCommand = new TCSCustomCommandExportCommand(this.calvoBexPromptService, this.connectionManager, this.tCSManager, this.workingSource);
            this.TCSCustomCommandExportCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.TCSCustomCommandImportCommand = new TCSCustomCommandImportCommand(this.calvoBexPromptService, this.connectionManager, this.tCSManager, this.workingSource);
            this.TCSCustomCommandImportCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // The clipboard copy is the only macro command among the delete, edit, import and
            // export group's neighbours that receives no prompt service.
            this.TCSMacroCopyClipboardCommand = new TCSMacroCopyClipboardCommand(this.connectionManager, this.tCSManager, this.workingSource);
            this.TCSMacroCopyClipboardCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.TCSMacroEditCommand = new TCSMacroEditCommand(this.calvoBexPromptService, this.connectionManager, this.tCSManager, this.workingSource);
            this.TCSMacroEditCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.TCSMacroImportCommand = new TCSMacroImportCommand(this.calvoBexPromptService, this.connectionManager, this.tCSManager, this.workingSource);
            this.TCSMacroImportCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.TCSMacroExportCommand = new TCSMacroExportCommand(this.calvoBexPromptService, this.connectionManager, this.tCSManager, this.workingSource);
            this.TCSMacroExportCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };


            // The FFT command is given only the language service and workingSource, with no data
            // log manager and no connection.
            this.DataLogFFTCommand = new DataLogFFTCommand(this.languageService, this.workingSource);
            this.DataLogFFTCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.DataLogFileOpenCommand = new DataLogFileOpenCommand(this.languageService, this.calvoBexPromptService, this.dataLogManager, this.workingSource);
            this.DataLogFileOpenCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // This command passes false as the final argument. The DataLogTransferSaveCommand
            // construction right after is identical except for passing true.
            this.DataLogTransferCommand = new DataLogTransferCommand(this.languageService, this.calvoBexPromptService, this.workingSource, this.connectionManager, this.dataLogManager, false);
            this.DataLogTransferCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.DataLogTransferSaveCommand = new DataLogTransferCommand(this.languageService,this.calvoBexPromptService, this.workingSource, this.connectionManager, this.dataLogManager, true);
            this.DataLogTransferSaveCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // Trigger, stop and configure pass workingSource first, then connectionManager and
            // dataLogManager. Configure also takes the prompt service, as its second argument.
            this.DataLogTriggerCommand = new DataLogTriggerCommand(this.workingSource, this.connectionManager, this.dataLogManager);
            this.DataLogTriggerCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.DataLogStopCommand = new DataLogStopCommand(this.workingSource, this.connectionManager, this.dataLogManager);
            this.DataLogStopCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            this.DataLogConfigureCommand = new DataLogConfigureCommand(this.workingSource, this.calvoBexPromptService, this.connectionManager, this.dataLogManager);
            this.DataLogConfigureCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };


            // The resource management command reads SelectedProject at run time and can prompt.
            this.ManageProjectResourcesCommand = new ManageProjectResourcesCommand(this.logService, this.calvoBexPromptService, this.workingSource, this.projectManager, () => gplContext.SelectedProject);
            this.ManageProjectResourcesCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // No selection lambda or working source is passed here. The command is given only the
            // log service and the project and visual display managers.
            this.AddProjectDataToVisualizerCommand = new AddProjectDataToVisualizerCommand(this.logService, this.projectManager, this.visualDisplayDataManager);
            this.AddProjectDataToVisualizerCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };

            // This command pairs gpoDataManager with visualDisplayDataManager, the same pair the
            // find and rename reference commands receive.
            this.DeleteGpoVariableCommand = new DeleteGpoVariableCommand(this.calvoBexPromptService, this.gpoDataManager, this.visualDisplayDataManager);
            this.DeleteGpoVariableCommand.ErrorDetected += (object sender, Exception ex) => { base.OnErrorDetected(ex); };
        }

        /// <summary>
        /// This method raises CanExecuteChanged on the commands created in InitializeCommands, then
        /// notifies the computed CanEditSelectSceneFileCommand property. This class never calls it
        /// itself. The order of the calls does not change the outcome because each one is
        /// independent. A command added to InitializeCommands but not listed here is not refreshed
        /// by this method.
        /// </summary>
        public void UpdateCommandStates()
        {
            // The connection commands come first. Their enablement can depend on the connection
            // manager and on the working source they share.
            this.ToggleConnectionCommand.RaiseCanExecuteChanged();

            this.ConnectCommand.RaiseCanExecuteChanged();

            this.DisconnectCommand.RaiseCanExecuteChanged();

            this.EditProjectFileCommand.RaiseCanExecuteChanged();

            this.EditSelectSceneFileCommand.RaiseCanExecuteChanged();

            this.EditProjectPropertiesCommand.RaiseCanExecuteChanged();

            this.ProtectProjectFileCommand.RaiseCanExecuteChanged();

            this.UnprotectProjectFileCommand.RaiseCanExecuteChanged();

            this.ProtectFileCommand.RaiseCanExecuteChanged();

            this.UnprotectFileCommand.RaiseCanExecuteChanged();

            this.FileLineGotoCommand.RaiseCanExecuteChanged();

            this.ReferenceGotoCommand.RaiseCanExecuteChanged();

            this.FindAllReferencesCommand.RaiseCanExecuteChanged();

            this.RenameAllReferencesCommand.RaiseCanExecuteChanged();

            this.CompilationErrorGotoCommand.RaiseCanExecuteChanged();

            this.SaveProjectCommand.RaiseCanExecuteChanged();

            this.SaveAllProjectsCommand.RaiseCanExecuteChanged();

            this.DiscardProjectChangesCommand.RaiseCanExecuteChanged();

            this.DeleteProjectCommand.RaiseCanExecuteChanged();

            this.ClearMemoryProjectsCommand.RaiseCanExecuteChanged();

            this.CopyProjectCommand.RaiseCanExecuteChanged();

            this.DeleteProjectFileCommand.RaiseCanExecuteChanged();

            this.AddProjectCommand.RaiseCanExecuteChanged();

            this.RenameProjectCommand.RaiseCanExecuteChanged();

            this.ImportProjectCommand.RaiseCanExecuteChanged();

            this.ImportProjectArchiveCommand.RaiseCanExecuteChanged();

            this.ImportProjectFileCommand.RaiseCanExecuteChanged();

            this.ExportProjectCommand.RaiseCanExecuteChanged();

            this.ExportProjectArchiveCommand.RaiseCanExecuteChanged();

            this.AddProjectFileCommand.RaiseCanExecuteChanged();

            this.RenameProjectFileCommand.RaiseCanExecuteChanged();

            // Both start commands are refreshed, because each is a separate instance despite
            // sharing a class.
            this.StartProjectCommand.RaiseCanExecuteChanged();

            this.StartProjectWithBreakCommand.RaiseCanExecuteChanged();

            this.CompileProjectCommand.RaiseCanExecuteChanged();

            this.StopProjectCommand.RaiseCanExecuteChanged();

            this.StopExecutionCommand.RaiseCanExecuteChanged();

            this.ClearOutputCommand.RaiseCanExecuteChanged();

            this.CopyOutputCommand.RaiseCanExecuteChanged();

            this.ClearUserConsoleCommand.RaiseCanExecuteChanged();

            this.CopyUserConsoleCommand.RaiseCanExecuteChanged();

            this.ThreadPauseCommand.RaiseCanExecuteChanged();

            this.ThreadResumeCommand.RaiseCanExecuteChanged();

            this.ThreadStopCommand.RaiseCanExecuteChanged();

            // The step commands are three instances and need one call each.
            this.ThreadStepIntoCommand.RaiseCanExecuteChanged();

            this.ThreadStepOverCommand.RaiseCanExecuteChanged();

            this.ThreadStepOutCommand.RaiseCanExecuteChanged();

            this.ThreadGotoLineCommand.RaiseCanExecuteChanged();

            this.EnableRobotPowerCommand.RaiseCanExecuteChanged();

            this.DisableRobotPowerCommand.RaiseCanExecuteChanged();

            this.HomeRobotCommand.RaiseCanExecuteChanged();

            this.JogModeIdleCommand.RaiseCanExecuteChanged();

            this.JogModeFreeCommand.RaiseCanExecuteChanged();

            this.JogModeWorldCommand.RaiseCanExecuteChanged();

            this.JogModeToolCommand.RaiseCanExecuteChanged();

            this.JogModeJointCommand.RaiseCanExecuteChanged();

            this.SetRobotToolCommand.RaiseCanExecuteChanged();

            this.ResetRobotToolCommand.RaiseCanExecuteChanged();

            this.BreakpointGotoCommand.RaiseCanExecuteChanged();

            this.BreakpointDeleteCommand.RaiseCanExecuteChanged();

            this.BreakpointDeleteAllCommand.RaiseCanExecuteChanged();

            this.ShowBreakpointModeCommand.RaiseCanExecuteChanged();

            this.ShowScanControllersCommand.RaiseCanExecuteChanged();

            this.AddProjectRepositoryCommand.RaiseCanExecuteChanged();

            this.RemoveProjectRepositoryCommand.RaiseCanExecuteChanged();

            this.NavigateProjectRepositoryCommand.RaiseCanExecuteChanged();

            this.RefreshRepositoryListingCommand.RaiseCanExecuteChanged();

            this.GenerateSequenceCommand.RaiseCanExecuteChanged();

            this.GenerateCodeFromStatementCommand.RaiseCanExecuteChanged();

            this.AddProjectDataToWatchCommand.RaiseCanExecuteChanged();

            this.AddExpressionToWatchCommand.RaiseCanExecuteChanged();

            this.DeleteAllFromWatchCommand.RaiseCanExecuteChanged();

            this.UpdateGpoFromWatchCommand.RaiseCanExecuteChanged();

            this.UpdateGpoFromWatchAllCommand.RaiseCanExecuteChanged();

            this.UpdateGpoFromWatchDirectCommand.RaiseCanExecuteChanged();

            // DeleteFromWatchCommand is refreshed after the watch-to-GPO commands even though it
            // is created before them. Its position in this list has no effect.
            this.DeleteFromWatchCommand.RaiseCanExecuteChanged();

            this.EditSafetyZonesCommand.RaiseCanExecuteChanged();

            this.EditAutoStartConfigurationCommand.RaiseCanExecuteChanged();

            this.TCSSendCommand.RaiseCanExecuteChanged();

            this.TCSResetCommand.RaiseCanExecuteChanged();

            this.TCSMacroPauseCommand.RaiseCanExecuteChanged();

            this.TCSMacroCancelCommand.RaiseCanExecuteChanged();

            this.TCSMacroStartCommand.RaiseCanExecuteChanged();

            this.TCSMacroStopCommand.RaiseCanExecuteChanged();

            this.TCSMacroRunCommand.RaiseCanExecuteChanged();

            this.TCSClearOutputCommand.RaiseCanExecuteChanged();

            this.TCSMacroDeleteCommand.RaiseCanExecuteChanged();

            this.TCSCustomCommandDeleteCommand.RaiseCanExecuteChanged();

            this.TCSCustomCommandExportCommand.RaiseCanExecuteChanged();

            this.TCSCustomCommandImportCommand.RaiseCanExecuteChanged();

            this.TCSMacroCopyClipboardCommand.RaiseCanExecuteChanged();

            this.TCSMacroEditCommand.RaiseCanExecuteChanged();

            this.TCSMacroImportCommand.RaiseCanExecuteChanged();

            this.TCSMacroExportCommand.RaiseCanExecuteChanged();

            this.DataLogFFTCommand.RaiseCanExecuteChanged();

            this.DataLogFileOpenCommand.RaiseCanExecuteChanged();

            this.DataLogTransferCommand.RaiseCanExecuteChanged();

            this.DataLogTransferSaveCommand.RaiseCanExecuteChanged();

            this.DataLogTriggerCommand.RaiseCanExecuteChanged();

            this.DataLogStopCommand.RaiseCanExecuteChanged();

            this.DataLogConfigureCommand.RaiseCanExecuteChanged();

            this.ManageProjectResourcesCommand.RaiseCanExecuteChanged();

            this.AddProjectDataToVisualizerCommand.RaiseCanExecuteChanged();

            this.DeleteGpoVariableCommand.RaiseCanExecuteChanged();

            // This comes after EditSelectSceneFileCommand is refreshed. Because the property reads
            // CanExecute() live, the string must match the property name exactly, or bindings to
            // it never update.
            base.OnPropertyChanged("CanEditSelectSceneFileCommand");
        }
    }
}

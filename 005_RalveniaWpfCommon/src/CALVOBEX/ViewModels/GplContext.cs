using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.Statements.Custom;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.DataLogs;
using Ralvenia.Common.Communication.Managers.Dialog;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.IOControl;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Managers.Monitoring;
using Ralvenia.Common.Communication.Managers.Output;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.SetTool;
using Ralvenia.Common.Communication.Managers.TCS;
using Ralvenia.Common.Communication.Managers.UserConsole;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Communication.Protocols.GplComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Protection;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Compilation;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.IO;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Reference;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Watch;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Compilation;
using Ralvenia.Wpf.Common.Resources.Services.DefaultProject;
using Ralvenia.Wpf.Common.Resources.Services.Find;
using Ralvenia.Wpf.Common.Resources.Services.Licensing;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Selection;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels
{
    /// <summary>
    /// View model shared by the Gpl windows: the controller connection, the project selection,
    /// execution, compilation, IO and watch state, and the Gpl command set. Editor requests go to
    /// the host through the UI notifier; it passes itself into GplCommands.
    /// </summary>
    public class GplContext : ViewModelBase, IWorkingSource
    {
        /// <summary>
        /// The host that receives every editor request. This class only forwards to it.
        /// </summary>
        private readonly IUINotifier uiNotifier;
        private readonly IWorkingSource workSource;
        private readonly ConnectionManager connectionManager;
        private readonly ProjectManager projectManager;
        private readonly ExecutionManager executionManager;
        private readonly OutputManager outputManager;
        private readonly UserConsoleManager userConsoleManager;
        private readonly TCSManager tcsManager;
        private readonly Action<FindResultBase[]> updateFindResults;

        private string controllerAddress;
        private GplProject selectedProject;
        private GplFile selectedFile;
        private ProjectRepository selectedRepository;
        private int selectedFileLine;

        /// <summary>
        /// A change to any of the selection properties below also refreshes the command states.
        /// </summary>
        public string ControllerAddress
        {
            get => controllerAddress;
            set => UpdateSelection(value, ref controllerAddress, nameof(ControllerAddress));
        }

        public GplProject SelectedProject
        {
            get => selectedProject;
            set => UpdateSelection(value, ref selectedProject, nameof(SelectedProject));
        }

        public GplFile SelectedFile
        {
            get => selectedFile;
            set => UpdateSelection(value, ref selectedFile, nameof(SelectedFile));
        }

        public ProjectRepository SelectedRepository
        {
            get => selectedRepository;
            set => UpdateSelection(value, ref selectedRepository, nameof(SelectedRepository));
        }

        /// <summary>
        /// Gets/sets the 1-based line the file line goto command navigates to
        /// </summary>
        public int SelectedFileLine
        {
            get => selectedFileLine;
            set => UpdateValue(value, ref selectedFileLine, nameof(SelectedFileLine));
        }

        /// <summary>
        /// Read live from the manager. The connection handler raises both IsConnected and
        /// IsNotConnected after each change.
        /// </summary>
        public bool IsConnected => connectionManager.IsConnected;
        public bool IsNotConnected => !IsConnected;
        public bool SafetyZoneSupport => connectionManager.SafetyZoneSupport;

        public ObservableCollection<ProjectRepository> ProjectRepositories => projectManager.Repositories;
        /// <summary>
        /// These arrays are read from the manager on each access. They are raised again whenever
        /// the manager's Projects property changes.
        /// </summary>
        public GplProject[] MemoryProjects => projectManager.MemoryProjects;
        public GplProject[] FlashProjects => projectManager.FlashProjects;
        public GplProject[] PCProjects => projectManager.PCProjects;

        /// <summary>
        /// Raised at once from the ExecutionState handler, not marshalled.
        /// </summary>
        public GplThreadState SelectedThreadState => ExecutionState.SelectedThreadState;

        public ControllerHelper ControllerHelper { get; private set; }
        public DialogManager DialogManager { get; private set; }
        public JogControlManager JogManager { get; private set; }
        public MonitoringManager MonitoringManager { get; private set; }
        public ExecutionState ExecutionState { get; private set; }
        public CompilationStatus CompilationStatus { get; private set; }
        public ReferenceSettings ReferenceSettings { get; private set; }
        public WatchConfiguration WatchConfiguration { get; private set; }
        public IOState IOState { get; private set; }
        public TCSManager TCSManager => tcsManager;

        /// <summary>
        /// Indicates if a project operation or a background Gpl command is running
        /// </summary>
        public bool IsRunning =>
            projectManager.IsBackgroundExecuting ||
            Commands.SaveAllProjectsCommand.IsRunning ||
            Commands.ProtectFileCommand.IsRunning ||
            Commands.UnprotectFileCommand.IsRunning ||
            Commands.FindAllReferencesCommand.IsRunning ||
            Commands.RenameAllReferencesCommand.IsRunning ||
            Commands.GenerateCodeFromStatementCommand.IsRunning;

        public bool IsNotRunning => !IsRunning;

        public GplCommands Commands { get; private set; }

        public GplContext(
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
            IWorkingSource workSource,
            IModuleResourceFileHelper moduleResourceFileHelper,
            IGplFormatter gplFormatter,
            IUINotifier uiNotifier,
            ControllerHelper controllerHelper,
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
            DialogManager dialogManager,
            UserConsoleManager userConsoleManager,
            IOControlManager ioControlManager,
            MonitoringManager monitoringManager,
            TCSManager tcsManager,
            DataLogManager dataLogManager,
            VisualDisplayDataManager visualDisplayDataManager,
            Action<GplProject, GplFile> setVisualizerProjectHelper,
            Action<GplProject, GplFile> incompatibleProjectSelectedHelper,
            Action<FindResultBase[]> updateFindResults)
            : base(languageService, logService)
        {
            this.uiNotifier = uiNotifier;
            this.workSource = workSource;
            this.connectionManager = connectionManager;
            this.projectManager = projectManager;
            this.executionManager = executionManager;
            this.outputManager = outputManager;
            this.userConsoleManager = userConsoleManager;
            this.tcsManager = tcsManager;
            this.updateFindResults = updateFindResults;
            ControllerHelper = controllerHelper;
            DialogManager = dialogManager;
            JogManager = jogControlManager;
            MonitoringManager = monitoringManager;
            // The project list is passed as a delegate, so ExecutionState reads the manager's
            // current list each time, not a copy taken here.
            ExecutionState = new ExecutionState(languageService, logService, controllerHelper, executionManager, outputManager, userConsoleManager, () => projectManager.Projects);
            CompilationStatus = new CompilationStatus();
            ReferenceSettings = new ReferenceSettings(projectCompilationHelper);
            WatchConfiguration = new WatchConfiguration();
            IOState = new IOState(ioControlManager);

            // GplCommands reads ExecutionState, ReferenceSettings, WatchConfiguration and
            // ControllerHelper while it builds its commands, so they are set first.
            Commands = new GplCommands(languageService, logService, gplNameService, calvoBexPromptService, defaultProjectGenerator, protectionService,
                applicationLicenseService, projectCompilationHelper, projectManagerCompilationHelper, statementRegistry, statementResourceManager,
                customStatementDefinitionManager, selectedRobotService, workSource, moduleResourceFileHelper, gplFormatter, connectionManager,
                projectManager, gpoDataManager, gplProgramFileManager, sequenceDataManager, visualResourceManager, jogControlManager, setToolManager,
                executionManager, outputManager, userConsoleManager, monitoringManager, tcsManager, dataLogManager, visualDisplayDataManager,
                setVisualizerProjectHelper, incompatibleProjectSelectedHelper, this);
            // Command errors take the same path as manager errors.
            Commands.ErrorDetected += ex => OnErrorDetected(ex);

            // The background commands are the ones IsRunning combines.
            Commands.SaveAllProjectsCommand.PropertyChanged += BackgroundCommand_PropertyChanged;
            Commands.ProtectFileCommand.PropertyChanged += BackgroundCommand_PropertyChanged;
            Commands.UnprotectFileCommand.PropertyChanged += BackgroundCommand_PropertyChanged;
            Commands.FindAllReferencesCommand.PropertyChanged += BackgroundCommand_PropertyChanged;
            Commands.RenameAllReferencesCommand.PropertyChanged += BackgroundCommand_PropertyChanged;
            Commands.GenerateCodeFromStatementCommand.PropertyChanged += BackgroundCommand_PropertyChanged;

            // Any ExecutionState change refreshes the command states.
            ExecutionState.PropertyChanged += ExecutionState_PropertyChanged;
            // The TCS, watch list and watch selection states decide what their commands allow.
            tcsManager.PropertyChanged += CommandState_PropertyChanged;
            MonitoringManager.PropertyChanged += CommandState_PropertyChanged;
            WatchConfiguration.PropertyChanged += CommandState_PropertyChanged;
            // The handler goes on the field; the Dispose method detaches it from that same object.
            this.workSource.PropertyChanged += WorkSource_PropertyChanged;
            // A data log read from a file or pulled from the controller opens in its own document.
            dataLogManager.DataLogDetected += (sender, e) => uiNotifier.OnViewDataLog(e.Source, e.DataLog);
            // The project manager changes its repository, project and file lists on its own
            // threads, so the views bound to those lists take the changes under its lock; the
            // terminal adds sent commands to its history on its own thread too.
            BindingOperations.CollectionRegistering += (sender, e) =>
            {
                // The match is by collection type, so any collection of these element types that
                // registers a binding uses the project manager's lock, not only the manager's own
                // lists. Only collections that register after this subscription are affected.
                if (e.Collection is ObservableCollection<ProjectRepository> || e.Collection is ObservableCollection<GplProject> || e.Collection is ObservableCollection<GplFile>)
                    BindingOperations.EnableCollectionSynchronization(e.Collection, projectManager.SyncRoot);
                else if (e.Collection == tcsManager.CommandHistory)
                    BindingOperations.EnableCollectionSynchronization(e.Collection, tcsManager.SyncRoot);
            };
            // Runs last, once every handler it can trigger has its dependencies in place.
            ChangeManagerState(true);
        }

        #region Editor requests

        public void OpenFileEditor(GplProject project, GplFile file) => uiNotifier.OnOpenFileEditor(project, file);

        public void CloseFileEditor(GplProject project, GplFile file) => uiNotifier.OnCloseFileEditor(project, file);

        public void SaveFileEditor(GplProject project, GplFile file) => uiNotifier.OnSaveFileEditor(project, file);

        public void SaveModeChanged(bool isSaving) => uiNotifier.OnSaveModeChanged(isSaving);

        public void NavigateToLine(GplProject project, GplFile file, int lineNumber) => uiNotifier.OnNavigateToLine(project, file, lineNumber);

        public void NavigateToFindResult(FindResultBase result) => uiNotifier.OnNavigateToFindResult(result);

        public void ReplaceFindResult(FindResultBase result, string text) => uiNotifier.OnReplaceFindResult(result, text);

        public void NavigateToError(CompilationErrorBase error) => uiNotifier.OnNavigateToError(error);

        /// <summary>
        /// Shows the results in the shared find results list.
        /// </summary>
        public void UpdateFindResults(FindResultBase[] results) => updateFindResults(results);

        #endregion

        /// <summary>
        /// Enables/disables the managers whose state this context shows. Handlers are attached
        /// before Enable and detached before Disable.
        /// </summary>
        private void ChangeManagerState(bool enable)
        {
            if (enable)
            {
                connectionManager.ConnectionStateChanged += ConnectionManager_ConnectionStateChanged;
                connectionManager.PropertyChanged += Manager_PropertyChanged;
                projectManager.PropertyChanged += Manager_PropertyChanged;
                executionManager.PropertyChanged += ExecutionManager_PropertyChanged;
                executionManager.ProjectCompiled += ExecutionManager_ProjectCompiled;
                executionManager.BreakpointsChanged += ExecutionManager_BreakpointsChanged;
                outputManager.PropertyChanged += OutputManager_PropertyChanged;
                userConsoleManager.PropertyChanged += UserConsoleManager_PropertyChanged;
            }
            else
            {
                connectionManager.ConnectionStateChanged -= ConnectionManager_ConnectionStateChanged;
                connectionManager.PropertyChanged -= Manager_PropertyChanged;
                projectManager.PropertyChanged -= Manager_PropertyChanged;
                executionManager.PropertyChanged -= ExecutionManager_PropertyChanged;
                executionManager.ProjectCompiled -= ExecutionManager_ProjectCompiled;
                executionManager.BreakpointsChanged -= ExecutionManager_BreakpointsChanged;
                outputManager.PropertyChanged -= OutputManager_PropertyChanged;
                userConsoleManager.PropertyChanged -= UserConsoleManager_PropertyChanged;
            }

            foreach (var manager in new ManagerBase[] { connectionManager, projectManager, executionManager, outputManager, userConsoleManager, MonitoringManager, JogManager, tcsManager })
            {
                if (enable)
                {
                    manager.ErrorDetected += Manager_ErrorDetected;
                    manager.Enable();
                }
                else
                {
                    manager.ErrorDetected -= Manager_ErrorDetected;
                    manager.Disable();
                }
            }
        }

        private void Manager_ErrorDetected(Exception ex) => OnErrorDetected(ex);

        private void ExecutionManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The managers raise these from their own threads. BeginInvoke defers the
            // ExecutionState updates to the context's dispatcher.
            if (e.PropertyName == nameof(ExecutionManager.ExecutionState))
                BeginInvoke(() => ExecutionState.UpdateExecutionState());
            else if (e.PropertyName == nameof(ExecutionManager.BreakpointExecutionMode))
                BeginInvoke(() => ExecutionState.UpdateBreakpointModeState());
        }

        /// <summary>
        /// The lookup and the update run together in the deferred call, so they see the project
        /// lists as they are then, not when the event was raised.
        /// </summary>
        private void ExecutionManager_ProjectCompiled(string projectName, ProjectCompilationError[] errors)
        {
            BeginInvoke(() =>
            {
                // The controller compiles the project in its memory; one not loaded there is
                // listed under the project of that name from another source.
                var project = projectManager.MemoryProjects.FirstOrDefault(p => string.Compare(p.Name, projectName, true) == 0)
                    ?? projectManager.Projects.FirstOrDefault(p => string.Compare(p.Name, projectName, true) == 0);
                CompilationStatus.UpdateControllerResults(project, errors);
            });
        }

        private void ExecutionManager_BreakpointsChanged(BreakpointInfo[] added, BreakpointInfo[] removed)
        {
            // Added breakpoints are applied before removed ones.
            BeginInvoke(() =>
            {
                ExecutionState.UpdateBreakpoints(true, added);
                ExecutionState.UpdateBreakpoints(false, removed);
                // The controller now holds the breakpoints of the projects it added them to, so
                // their local ones go.
                foreach (var projectName in added.Select(b => b.ProjectName).Distinct())
                    ExecutionState.BreakpointsRefreshed(projectName);
            });
        }

        private void OutputManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(OutputManager.Output))
                BeginInvoke(() => ExecutionState.UpdateLogMessages());
        }

        private void UserConsoleManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
            => BeginInvoke(() => ExecutionState.UpdateUserConsoleMessages());

        /// <summary>
        /// UpdateValue reports whether the value changed, so an assignment of the same value leaves
        /// the command states alone.
        /// </summary>
        private void UpdateSelection<T>(T value, ref T field, string propertyName)
        {
            // Commands read the selection, so their states follow every change of it.
            if (UpdateValue(value, ref field, propertyName))
                Commands.UpdateCommandStates();
        }

        /// <summary>
        /// The property is raised first, so the command states are recomputed after listeners have
        /// seen the new value.
        /// </summary>
        private void UpdateState(string propertyName)
        {
            OnPropertyChanged(propertyName);
            Commands.UpdateCommandStates();
        }

        private void ConnectionManager_ConnectionStateChanged(bool isConnected)
        {
            BeginInvoke(() =>
            {
                // A new connection picks the project and thread to show; a lost one clears them.
                if (isConnected)
                    ExecutionState.InitializeConnection();
                else
                    ExecutionState.ClearExecutionStates();
                // IsNotConnected is derived, so it is raised by hand next to IsConnected.
                OnPropertyChanged(nameof(IsNotConnected));
                UpdateState(nameof(IsConnected));
            });
        }

        private void Manager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            BeginInvoke(() =>
            {
                // A change of the project list also changes the lists per source.
                if (e.PropertyName == nameof(ProjectManager.Projects))
                {
                    OnPropertyChanged(nameof(MemoryProjects));
                    OnPropertyChanged(nameof(FlashProjects));
                    OnPropertyChanged(nameof(PCProjects));
                }
                // IsRunning combines this flag with the background commands, so both of its forms
                // are raised.
                if (e.PropertyName == nameof(ProjectManager.IsBackgroundExecuting))
                {
                    OnPropertyChanged(nameof(IsRunning));
                    OnPropertyChanged(nameof(IsNotRunning));
                }
                // The manager's property name is forwarded unchanged. Names this context also
                // exposes, such as SafetyZoneSupport or IsConnected, refresh their bindings. Every
                // change refreshes the command states.
                UpdateState(e.PropertyName);
            });
        }

        /// <summary>
        /// Only the command state refresh is deferred, so bindings to SelectedThreadState update
        /// without waiting for the dispatcher.
        /// </summary>
        private void ExecutionState_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Thread selection changes are raised at once, on the thread that made them.
            if (e.PropertyName == nameof(ExecutionState.SelectedThreadState))
                OnPropertyChanged(nameof(SelectedThreadState));
            BeginInvoke(() => Commands.UpdateCommandStates());
        }

        /// <summary>
        /// The commands' own running flag has the same name as this context's IsRunning, so
        /// nameof(IsRunning) matches it. Other property changes of those commands are ignored.
        /// </summary>
        private void BackgroundCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsRunning))
            {
                BeginInvoke(() =>
                {
                    OnPropertyChanged(nameof(IsNotRunning));
                    UpdateState(nameof(IsRunning));
                });
            }
        }

        private void WorkSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
            => BeginInvoke(() => Commands.UpdateCommandStates());

        private void CommandState_PropertyChanged(object sender, PropertyChangedEventArgs e)
            => BeginInvoke(() => Commands.UpdateCommandStates());

        /// <summary>
        /// The handlers attached in the constructor are detached first. ChangeManagerState then
        /// detaches the manager handlers and disables the managers.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            ExecutionState.PropertyChanged -= ExecutionState_PropertyChanged;
            workSource.PropertyChanged -= WorkSource_PropertyChanged;
            tcsManager.PropertyChanged -= CommandState_PropertyChanged;
            MonitoringManager.PropertyChanged -= CommandState_PropertyChanged;
            WatchConfiguration.PropertyChanged -= CommandState_PropertyChanged;
            ChangeManagerState(false);
            base.Dispose(disposing);
        }
    }
}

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
using Ralvenia.Common.Communication.Exceptions;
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

        private bool firstMemoryUpdateCheckCompleted;
        private bool showDataLogger;

        #endregion

        #region Properties

        public GeneralContext GeneralContext { get; private set; }
        public GplContext GplContext { get; private set; }
        public VisionContext VisionContext { get; private set; }
        public IWorkingSource WorkSource { get; private set; }

        public string VisualizerProjectRepositoryName
        {
            get
            {
                var project = gplProjectVisualizerStateManager.SelectedProject;

                if (project == null)
                    return Translate("CALVOBEX_MainDeveloperView_Visualizer_NoSelection");

                var projectSource = TranslateEnumeration(project.Source);

                // A local project with a repository alias shows the alias; otherwise the
                // translated source name is shown.
                if (project.Source == ProjectSource.Local && !string.IsNullOrEmpty(project.Repository.Alias))
                    projectSource = project.Repository.Alias;

                return projectSource;
            }
        }

        public string VisualizerProjectName => gplProjectVisualizerStateManager.SelectedProject?.Name ?? Translate("CALVOBEX_MainDeveloperView_Visualizer_NoSelection");
        public string VisualizerFileName => gplProjectVisualizerStateManager.SelectedFile?.Name ?? Translate("CALVOBEX_MainDeveloperView_Visualizer_NoSelection");

        public Func<LayoutData> CurrentLayoutFactory { get; set; }

        public IUIDocumentGenerator DocumentGenerator => documentGenerator;

        public INotificationService NotificationService { get; }
        public IUINotifier UINotifier { get; private set; }
        public IVisualizerContext VisualizerContext => visualizerContext;
        public ILayoutManager LayoutManager => layoutManager;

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
                // The value is stored and announced first; Enable or Disable then runs on every
                // set, even when the value has not changed.
                UpdateValue(value, ref showDataLogger, nameof(ShowDataLogger));
                if (ShowDataLogger)
                    dataLogManager.Enable();

                else
                    dataLogManager.Disable();
            }
        }
        #endregion

        #region Methods

        protected override void Dispose(bool disposing)
        {
            // Logging is stopped before the contexts are disposed and the context properties are
            // cleared to null.
            dataLogManager.Disable();

            visualizerContext.Dispose();

            GeneralContext?.Dispose();
            GeneralContext = null;
            GplContext?.Dispose();
            GplContext = null;
            VisionContext?.Dispose();
            VisionContext = null;

            // Contexts are disposed whether or not disposing is true.
            base.Dispose(disposing);
        }

        private void InitializeCommands()
        {
            AssignVisionServerAddressCommand = new AssignVisionServerAddressCommand(languageService, connectionManager, calvoBexPromptService, visionEngineClientService, WorkSource);
            AssignVisionServerAddressCommand.ErrorDetected += (s, ex) => OnErrorDetected(ex);

            // The command gets callbacks rather than the state manager, so a compatible pick
            // selects the project and file, while an incompatible one only shows a notice.
            SelectVisualizerProjectCommand = new SelectVisualizerProjectCommand(logService, WorkSource, calvoBexPromptService, connectionManager, projectManager, visualDisplayDataManager,
                (p, f) => gplProjectVisualizerStateManager.SelectProject(p, f),
                (p, f) => OnIncompatibleVisualizerProjectSelected(p, f));
            SelectVisualizerProjectCommand.ErrorDetected += (s, ex) => OnErrorDetected(ex);

            // Clearing reads the current selection through a delegate, so it always acts on the
            // selection at the time it executes.
            ClearVisualizerProjectCommand = new ClearVisualizerProjectCommand(WorkSource, () => gplProjectVisualizerStateManager.SelectedProject, (p, f) => gplProjectVisualizerStateManager.SelectProject(p, f));
            ClearVisualizerProjectCommand.ErrorDetected += (s, ex) => OnErrorDetected(ex);
        }

        /// <summary>
        /// When the robot descriptor no longer fits, the visualizer project is cleared through the
        /// same command the user would run.
        /// </summary>
        private void DefaultRobotVisualizerManager_IncompatibleDescriptorDetected()
            => ClearVisualizerProjectCommand.Execute(null);

        private void VisionContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property change may arrive off the UI thread, so command states are refreshed
            // through BeginInvoke.
            if (e.PropertyName == nameof(VisionContext.IsRunning))
                BeginInvoke(() => CheckRuntimeState(false));
        }

        private void GplContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only GPL run-state changes also refresh focus state; vision run-state changes
            // refresh command states alone.
            if (e.PropertyName == nameof(GplContext.IsRunning))
                BeginInvoke(() => CheckRuntimeState(true));

            // Unlike the run-state cases, this runs synchronously on the thread that raised the
            // change.
            if (e.PropertyName == nameof(GplContext.SelectedThreadState))
                CheckForEditorOpening();

            // The first MemoryProjects update re-runs the editor check once, since a thread may
            // already be selected before the memory projects are known; later updates do not
            // trigger it.
            if (e.PropertyName == nameof(GplContext.MemoryProjects))
            {
                // The flag is never reset, so this runs at most once for the life of the view
                // model.
                if (!firstMemoryUpdateCheckCompleted)
                {
                    firstMemoryUpdateCheckCompleted = true;
                    CheckForEditorOpening();
                }
            }
        }

        /// <summary>
        /// The display update touches UI-bound state, so it is marshalled with BeginInvoke.
        /// </summary>
        private void GplProjectVisualizerStateManager_ProjectReferenceChanged(GplProject project, GplFile file, VisualDisplay visualDisplay)
            => BeginInvoke(() => UpdateVisualizerProjectState(project, file, visualDisplay));

        private void ApplicationSampleExecutionChanged(bool isRunning)
        {
            VisionContext.AutoSelectExecutingTool = isRunning;
        }

        private void UpdateVisualizerProjectState(GplProject project, GplFile file, VisualDisplay visualDisplay)
        {
            // The active display is set before the default robot display is updated, so the update
            // sees the new display.
            visualizerContext.ActiveDisplay = visualDisplay;
            defaultRobotVisualizerManager.UpdateDisplay();
            UpdateCommandStates();
        }

        /// <summary>
        /// This refreshes every command's CanExecute and the visualizer labels together; call it
        /// after any change to run state or visualizer selection.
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

        private void CheckRuntimeState(bool isGplContext)
        {
            UpdateCommandStates();

            if (isGplContext)
                UINotifier.OnUpdateFocusState();
        }

        private void CheckForEditorOpening()
        {
            // The editor is opened only while a project runs and the selected thread has not
            // ended; in every other case this is a silent no-op.
            if (!GplContext.ExecutionState.IsProjectRunning)
                return;

            var threadInfo = GplContext.ExecutionState.SelectedThread;
            if (threadInfo == null || threadInfo.ThreadState == GplThreadState.Ended)
                return;

            ThreadInfo.GetFileDetails(threadInfo, out var threadProject, out var threadFile);

            // The project and file are matched by exact name against the in-memory projects; if
            // either is absent nothing is selected or opened.
            var project = GplContext.MemoryProjects.FirstOrDefault(p => p.Name == threadProject);
            if (project == null)
                return;

            var file = project.Files.FirstOrDefault(f => f.Name == threadFile);
            if (file == null)
                return;

            if (DoesThreadRepresentSequence(threadInfo, project, out var sequenceFile))
            {
                // When the thread runs a sequence, the sequence file is opened in place of the
                // thread's file unless an editor for the thread's file is already open.
                if (!UINotifier.OnCheckFileEditorOpened(project, file))
                    file = sequenceFile;
            }

            // SelectedProject is set before SelectedFile, and both before EditProjectFileCommand
            // runs, because the command acts on the current selection.
            GplContext.SelectedProject = project;
            GplContext.SelectedFile = file;
            GplContext.Commands.EditProjectFileCommand.Execute(null);
        }

        private bool DoesThreadRepresentSequence(ThreadInfo threadInfo, GplProject project, out GplFile sequenceFile)
        {
            sequenceFile = null;

            foreach (var stackInfo in threadInfo.StackDetails)
            {
                StackInfo.GetFileDetails(stackInfo, out var _, out var fileName);

                // Only the base name is compared, case-insensitively, so a frame in "Main.gpl"
                // matches a sequence file named "main" with any extension.
                var baseFileName = Path.GetFileNameWithoutExtension(fileName);
                // Each stack frame overwrites sequenceFile, so only the match for the last frame
                // in StackDetails counts; an earlier match is lost if a later frame has no
                // sequence file of the same base name.
                sequenceFile = project.Files.FirstOrDefault(f => f.Kind == GplFileType.Sequence && string.Compare(Path.GetFileNameWithoutExtension(f.Name), baseFileName, true) == 0);
            }

            return sequenceFile != null;
        }

        private LayoutData OnGetCurrentLayout()
            => CurrentLayoutFactory?.Invoke();

        /// <summary>
        /// Only the project name goes into the notice; the file is not used.
        /// </summary>
        private void OnIncompatibleVisualizerProjectSelected(GplProject project, GplFile file) 
            => BeginInvoke(() => generalPromptService.NotifyIncompatibleVisualizerProject(project.Name));

        public bool BeforeExit()
        {
            var hasModifiedProjects = projectManager.Projects.Any(p => p.IsModified);
            // A vision project counts as unsaved only while the vision context is connected.
            var hasModifiedVisionProject = VisionContext.IsConnected && VisionContext.IsActiveProjectModified;

            if (hasModifiedProjects || hasModifiedVisionProject)
            {
                var answer = calvoBexPromptService.ConfirmExitWithUnsavedProjects(hasModifiedProjects, hasModifiedVisionProject);
                // Returns true to cancel the exit, so a "yes" from the prompt lets the exit go on
                // and "no" keeps the application open.
                return !answer;
            }

            // With nothing modified, exit goes ahead without a prompt.
            return false;
        }

        #endregion
    }
}

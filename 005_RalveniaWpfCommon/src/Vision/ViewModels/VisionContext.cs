using System;
using System.ComponentModel;
using System.Linq;
using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.VisionEngineComm.Vision.Results;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.Vision.ViewModels
{
    /// <summary>
    /// View model shared by the vision windows (project tree, tool list, cameras, results). It
    /// mirrors the vision engine's project state into bindable collections, holds the current
    /// selections and owns the vision command set, which reads those selections through delegates.
    /// </summary>
    public class VisionContext : ViewModelBase, IWorkingSource
    {
        #region - Members -

        private readonly IVisionEngineClientService communicationService;
        private readonly IResultConverterFactory resultConverterFactory;

        private string address;
        private bool autoSelectExecutingTool;
        private RemoteCamera selectedCamera;
        private VisionToolInstance selectedToolInstance;
        private VisionProcessItem selectedVisionProcess;
        private VisionProcessToolInstanceItem selectedVisionProcessToolInstance;
        private ClassifierModelInformation selectedClassifierModel;
        private ObjectFinderTemplateInformation selectedObjectFinderTemplate;
        private GplTransform visionOffset;

        #endregion

        #region - Properties -

        /// <summary>Raised on the UI thread when the selected tool reports new results.</summary>
        public event EventHandler SelectedVisionToolResultsUpdated;

        /// <summary>The vision command set; its commands read this context's selections.</summary>
        public VisionCommands Commands { get; private set; }

        /// <summary>Converts tool results into the columns of the results grid.</summary>
        public IResultConverterFactory ResultConverterFactory => resultConverterFactory;

        /// <summary>Address of the vision server the next connection goes to.</summary>
        public string Address
        {
            get => address;
            set
            {
                // Command availability depends on the address, so the states are re-evaluated.
                if (UpdateValue(value, ref address))
                    Commands.UpdateCommandStates();
            }
        }

        public bool IsConnected => communicationService.IsConnected;

        public bool IsActiveProjectModified => communicationService.IsActiveProjectModified;

        public string ActiveProjectName => communicationService.ActiveProjectName;

        /// <summary>True while the engine or one of the background transfer commands is busy.</summary>
        public bool IsRunning =>
            communicationService.IsRunning ||
            Commands.ExportProjectCommand.IsRunning ||
            Commands.ImportProjectCommand.IsRunning ||
            Commands.ExportClassifierModelCommand.IsRunning ||
            Commands.ImportClassifierModelCommand.IsRunning ||
            Commands.ExportObjectFinderTemplateCommand.IsRunning ||
            Commands.ImportObjectFinderTemplateCommand.IsRunning;

        public bool IsNotRunning => !IsRunning;

        /// <summary>
        /// While true, the tool that reports results is selected, so a running process or
        /// calibration shows the executing tool.
        /// </summary>
        public bool AutoSelectExecutingTool
        {
            get => autoSelectExecutingTool;
            // This flag changes no command state, so no refresh is needed.
            set => UpdateValue(value, ref autoSelectExecutingTool);
        }

        public ExtendedObservableCollection<RemoteCamera> Cameras { get; private set; }

        public VisionToolType[] ToolTypes { get; private set; }

        public ExtendedObservableCollection<VisionToolInstance> ToolInstances { get; private set; }

        public ExtendedObservableCollection<VisionProcessItem> VisionProcesses { get; private set; }

        public ExtendedObservableCollection<ClassifierModelInformation> ClassifierModels { get; private set; }

        public ExtendedObservableCollection<ObjectFinderTemplateInformation> ObjectFinderTemplates { get; private set; }

        /// <summary>The tool instances selected in the tool list; the commands act on these.</summary>
        public ExtendedObservableCollection<VisionToolInstance> SelectedToolInstances { get; private set; }

        public RemoteCamera SelectedCamera
        {
            get => selectedCamera;
            set
            {
                if (UpdateValue(value, ref selectedCamera))
                    Commands.UpdateCommandStates();
            }
        }

        /// <summary>
        /// The tool whose properties and results are shown. Selecting a tool outside the current
        /// multi-selection makes it the only selected tool.
        /// </summary>
        public VisionToolInstance SelectedToolInstance
        {
            get => selectedToolInstance;
            set
            {
                if (UpdateValue(value, ref selectedToolInstance))
                {
                    // Null clears the multi-selection. Picking a tool already in it keeps the
                    // whole multi-selection.
                    if (value == null)
                        SelectedToolInstances.Clear();
                    else if (!SelectedToolInstances.Contains(value))
                    {
                        SelectedToolInstances.Clear();
                        SelectedToolInstances.Add(value);
                    }

                    // Runs on every change of the selected tool, including the change to null.
                    Commands.UpdateForSelectedToolInstance();
                }
            }
        }

        public VisionProcessItem SelectedVisionProcess
        {
            get => selectedVisionProcess;
            set
            {
                if (UpdateValue(value, ref selectedVisionProcess))
                    Commands.UpdateProcessCommands();
            }
        }

        public VisionProcessToolInstanceItem SelectedVisionProcessToolInstance
        {
            get => selectedVisionProcessToolInstance;
            set
            {
                if (UpdateValue(value, ref selectedVisionProcessToolInstance))
                    Commands.UpdateProcessCommands();
            }
        }

        public ClassifierModelInformation SelectedClassifierModel
        {
            get => selectedClassifierModel;
            set
            {
                if (UpdateValue(value, ref selectedClassifierModel))
                    Commands.UpdateCommandStates();
            }
        }

        public ObjectFinderTemplateInformation SelectedObjectFinderTemplate
        {
            get => selectedObjectFinderTemplate;
            set
            {
                if (UpdateValue(value, ref selectedObjectFinderTemplate))
                    Commands.UpdateCommandStates();
            }
        }

        /// <summary>Offset taught or located by the vision calibration commands.</summary>
        public GplTransform VisionOffset
        {
            get => visionOffset;
            // No command refresh follows a new offset.
            set => UpdateValue(value, ref visionOffset);
        }

        #endregion

        #region - Constructor -

        public VisionContext(
            ILanguageService languageService,
            ILogService logService,
            IVisionPromptService visionPromptService,
            IVisionEngineClientService communicationService,
            IResultConverterFactory resultConverterFactory,
            IWorkingSource workSource,
            FileManager fileManager,
            Action showToolProperties)
            : base(languageService, logService)
        {
            this.communicationService = communicationService;
            this.resultConverterFactory = resultConverterFactory;

            Cameras = new ExtendedObservableCollection<RemoteCamera>();
            ToolTypes = new VisionToolType[0];
            ToolInstances = new ExtendedObservableCollection<VisionToolInstance>();
            VisionProcesses = new ExtendedObservableCollection<VisionProcessItem>();
            ClassifierModels = new ExtendedObservableCollection<ClassifierModelInformation>();
            ObjectFinderTemplates = new ExtendedObservableCollection<ObjectFinderTemplateInformation>();
            SelectedToolInstances = new ExtendedObservableCollection<VisionToolInstance>();
            // The offset starts as a default transform, never null.
            visionOffset = new GplTransform();

            // Commands must exist before UpdateAll below, because the selection setters it calls
            // (for example SelectedCamera) call into Commands.
            Commands = new VisionCommands(languageService, logService, visionPromptService, communicationService,
                workSource, this, fileManager, showToolProperties);
            // Command errors take the same error path as the view model's own.
            Commands.ErrorDetected += ex => OnErrorDetected(ex);

            // Only these six commands report IsRunning; their changes feed IsRunning and
            // IsNotRunning.
            foreach (var command in new[] { Commands.ExportProjectCommand, Commands.ImportProjectCommand,
                Commands.ExportClassifierModelCommand, Commands.ImportClassifierModelCommand,
                Commands.ExportObjectFinderTemplateCommand, Commands.ImportObjectFinderTemplateCommand })
            {
                command.PropertyChanged += BackgroundCommand_PropertyChanged;
            }

            // The collections are filled before the handlers are attached, so the first view
            // sees the engine's current state.
            UpdateAll();
            communicationService.PropertyChanged += CommunicationService_PropertyChanged;
            communicationService.ErrorDetected += CommunicationService_ErrorDetected;
            communicationService.ResultsDetected += CommunicationService_ResultsDetected;
        }

        #endregion

        #region - Methods -

        /// <summary>Selects a process in the project tree; a process and a process tool are never both selected.</summary>
        public void SelectVisionProcess(VisionProcessItem visionProcessItem)
        {
            // The tool is cleared first, so a process and a process tool are never both selected,
            // even between the two steps.
            SelectedVisionProcessToolInstance = null;
            SelectedVisionProcess = visionProcessItem;
        }

        /// <summary>Selects a process tool in the project tree and makes its tool the selected tool.</summary>
        public void SelectVisionProcessTool(VisionProcessToolInstanceItem visionProcessToolInstanceItem)
        {
            SelectedVisionProcess = null;
            SelectedVisionProcessToolInstance = visionProcessToolInstanceItem;
            // A null item clears the process-tool selection but keeps the selected tool.
            if (visionProcessToolInstanceItem != null)
                SelectedToolInstance = visionProcessToolInstanceItem.VisionTool;
        }

        /// <summary>
        /// Adds tools to a process and sends the new run order. The tools go in before the
        /// focused process tool, or at the end when none is focused or it belongs to another
        /// process.
        /// </summary>
        public void AddVisionToolsToProcess(string processName, string[] toolNames, VisionProcessToolInstanceItem focusedProcessToolItem)
        {
            // An unknown process or an empty tool list sends nothing.
            var process = VisionProcesses.FirstOrDefault(p => p.ProcessName == processName);
            if (process == null || toolNames == null || toolNames.Length == 0)
                return;

            var names = process.VisionTools.Select(t => t.VisionTool.InstanceName).ToList();
            // Example: the process runs [A, B, C] and B is focused (index 1). Adding X, Y gives
            // [A, X, Y, B, C]. A focused item from another process gives -1, so the result is [A,
            // B, C, X, Y].
            int index = focusedProcessToolItem != null ? process.VisionTools.IndexOf(focusedProcessToolItem) : -1;
            if (index < 0)
                names.AddRange(toolNames);
            else
                names.InsertRange(index, toolNames);

            // The local lists are not changed here; they are rebuilt when the engine reports
            // VisionProcesses.
            communicationService.UpdateProcess(processName, names.ToArray());
        }

        private void UpdateAll()
        {
            UpdateCameras();
            UpdateToolTypes();
            UpdateToolInstances();
            UpdateVisionProcesses();
            UpdateClassifierModels();
            UpdateObjectFinderTemplates();
        }

        private void UpdateCameras()
        {
            var cameras = communicationService.Cameras ?? new RemoteCamera[0];
            Cameras.Clear();
            Cameras.AddRange(cameras);
            // A camera no longer listed gives way to the first camera, or to null when the list is
            // empty.
            if (!Cameras.Contains(SelectedCamera))
                SelectedCamera = Cameras.FirstOrDefault();
        }

        private void UpdateToolTypes()
        {
            // Each new set of tool types runs InitializeToolTypes again.
            ToolTypes = communicationService.VisionToolTypes ?? new VisionToolType[0];
            // A new set of tool types gets the create handler once.
            Commands.InitializeToolTypes();
            OnPropertyChanged(nameof(ToolTypes));
        }

        private void UpdateToolInstances()
        {
            var instances = communicationService.VisionToolInstances ?? new VisionToolInstance[0];
            // If the selected name is gone, the selection becomes null, which also clears
            // SelectedToolInstances.
            string selectedName = SelectedToolInstance?.InstanceName;
            ToolInstances.Clear();
            ToolInstances.AddRange(instances);
            // The engine hands out new instances after each change, so the selection is kept by name.
            SelectedToolInstance = instances.FirstOrDefault(t => t.InstanceName == selectedName);
        }

        private void UpdateVisionProcesses()
        {
            var processes = communicationService.VisionProcesses ?? new VisionProcess[0];
            string selectedProcess = SelectedVisionProcess?.ProcessName;
            // The items are rebuilt below, so the process selection is kept by name and the
            // process-tool selection by process name plus position.
            string selectedToolProcess = SelectedVisionProcessToolInstance?.Process.ProcessName;
            int selectedToolIndex = SelectedVisionProcessToolInstance?.Process.VisionTools.IndexOf(SelectedVisionProcessToolInstance) ?? -1;

            VisionProcesses.Clear();
            VisionProcesses.AddRange(processes.Select(p => new VisionProcessItem(p)));

            SelectedVisionProcess = VisionProcesses.FirstOrDefault(p => p.ProcessName == selectedProcess);
            var toolProcess = VisionProcesses.FirstOrDefault(p => p.ProcessName == selectedToolProcess);
            // Example: tool index 2 in "P1" reselects index 2 of the new "P1". If "P1" now has two
            // tools or fewer, nothing is selected. The tool found at that position may differ from
            // the one selected before.
            SelectedVisionProcessToolInstance = (toolProcess != null && selectedToolIndex >= 0 && selectedToolIndex < toolProcess.VisionTools.Count)
                ? toolProcess.VisionTools[selectedToolIndex] : null;
        }

        private void UpdateClassifierModels()
        {
            var models = communicationService.ClassifierModels ?? new ClassifierModelInformation[0];
            string selectedName = SelectedClassifierModel?.Name;
            ClassifierModels.Clear();
            ClassifierModels.AddRange(models);
            // Models and templates are matched by name, because the engine hands out new objects.
            SelectedClassifierModel = models.FirstOrDefault(m => m.Name == selectedName);
        }

        private void UpdateObjectFinderTemplates()
        {
            var templates = communicationService.ObjectFinderTemplates ?? new ObjectFinderTemplateInformation[0];
            string selectedName = SelectedObjectFinderTemplate?.Name;
            ObjectFinderTemplates.Clear();
            ObjectFinderTemplates.AddRange(templates);
            SelectedObjectFinderTemplate = templates.FirstOrDefault(m => m.Name == selectedName);
        }

        private void UpdateState(string propertyName)
        {
            switch (propertyName)
            {
                // Each engine property refreshes only its own collection.
                case nameof(IVisionEngineClientService.Cameras): UpdateCameras(); break;
                case nameof(IVisionEngineClientService.VisionToolTypes): UpdateToolTypes(); break;
                case nameof(IVisionEngineClientService.VisionToolInstances): UpdateToolInstances(); break;
                case nameof(IVisionEngineClientService.VisionProcesses): UpdateVisionProcesses(); break;
                case nameof(IVisionEngineClientService.ClassifierModels): UpdateClassifierModels(); break;
                case nameof(IVisionEngineClientService.ObjectFinderTemplates): UpdateObjectFinderTemplates(); break;
                case nameof(IVisionEngineClientService.IsConnected):
                    // A lost connection leaves nothing of the old project selected.
                    if (!IsConnected)
                        UpdateAll();
                    break;
            }

            // Engine property names are re-raised unchanged, so views bind to the same names.
            OnPropertyChanged(propertyName);
            // IsNotRunning is derived from IsRunning, so it has to be raised alongside it.
            if (propertyName == nameof(IsRunning))
                OnPropertyChanged(nameof(IsNotRunning));

            // Every engine change re-evaluates all command states.
            Commands.UpdateCommandStates();
        }

        private void CommunicationService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // All engine notifications are applied through BeginInvoke, the same path that raises
            // SelectedVisionToolResultsUpdated on the UI thread.
            BeginInvoke(() => UpdateState(e.PropertyName));
        }

        private void BackgroundCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsRunning matters. It matches no case in UpdateState, so it only re-raises
            // IsRunning and IsNotRunning and refreshes the commands.
            if (e.PropertyName == nameof(IsRunning))
                BeginInvoke(() => UpdateState(e.PropertyName));
        }

        private void CommunicationService_ErrorDetected(Exception ex)
        {
            // Errors are forwarded at once, without BeginInvoke.
            OnErrorDetected(ex);
        }

        private void CommunicationService_ResultsDetected(object sender, ResultsDetectedArguments e)
        {
            BeginInvoke(() =>
            {
                // The executing tool is selected before the check below, so its results are
                // reported right away.
                if (AutoSelectExecutingTool)
                {
                    var tool = ToolInstances.FirstOrDefault(t => t.InstanceName == e.ToolName);
                    if (tool != null)
                        SelectedToolInstance = tool;
                }

                // Results for any tool other than the selected one raise nothing.
                if (SelectedToolInstance?.InstanceName == e.ToolName)
                    SelectedVisionToolResultsUpdated?.Invoke(this, EventArgs.Empty);
            });
        }

        protected override void Dispose(bool disposing)
        {
            communicationService.PropertyChanged -= CommunicationService_PropertyChanged;
            communicationService.ErrorDetected -= CommunicationService_ErrorDetected;
            communicationService.ResultsDetected -= CommunicationService_ResultsDetected;
            base.Dispose(disposing);
        }

        #endregion
    }
}

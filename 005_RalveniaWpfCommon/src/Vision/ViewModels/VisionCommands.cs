/*
 * Builds, holds and refreshes the UI commands for the vision screen, covering connection, camera,
 * live display, projects, tool instances, processes, calibration, classifier models and object
 * finder templates. InitializeCommands builds each command once from the shared prompt, engine
 * client and working-state services plus lambdas that read or write the shared VisionContext, so a
 * command sees the selection current when it runs. Every command's ErrorDetected event is routed
 * into the base view model's OnErrorDetected. After state changes the owner calls the Update
 * methods so bindings re-query CanExecute and the availability flags, and calls
 * InitializeToolTypes once tool types exist.
 */
using System;
using System.Linq;
using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Wpf.Common.Vision.ViewModels.Commands;

namespace Ralvenia.Wpf.Common.Vision.ViewModels
{
    /// <summary>
    /// View-model holder for the vision commands; it has no selection state of its own and reads
    /// and writes everything through visionData.
    /// </summary>
    public class VisionCommands : ViewModelBase
    {
        /// <summary>
        /// Passed on to the delete, rename, edit, create, import and export commands that take a
        /// log service, and also handed to the base class.
        /// </summary>
        private readonly ILogService logService;
        /// <summary>
        /// Passed to the base class and to SaveCameraImageCommand and the three import commands.
        /// </summary>
        private readonly ILanguageService languageService;
        private readonly IVisionPromptService visionPromptService;
        /// <summary>
        /// Vision engine client shared by every command except ShowVisionToolPropertiesCommand,
        /// which is built only from the showToolProperties delegate.
        /// </summary>
        private readonly IVisionEngineClientService communicationService;
        /// <summary>
        /// Working state shared by the commands; OnCreateSelectedToolType checks its IsRunning flag
        /// before creating a tool.
        /// </summary>
        private readonly IWorkingSource workSource;
        /// <summary>
        /// Shared selection and project state; the lambdas built in InitializeCommands read it on
        /// each call instead of copying values at construction.
        /// </summary>
        private readonly VisionContext visionData;
        /// <summary>
        /// Handed only to the project, classifier model and object finder template import and
        /// export commands.
        /// </summary>
        private readonly FileManager fileManager;
        /// <summary>
        /// Callback supplied by the owner; its only use here is as the body of
        /// ShowVisionToolPropertiesCommand.
        /// </summary>
        private readonly Action showToolProperties;

        /// <summary>
        /// Like the other command properties, this has a private setter and is assigned only in
        /// InitializeCommands, so it is non-null once the constructor returns.
        /// </summary>
        public CommandBase ToggleConnectionCommand { get; private set; }

        public CommandBase AcquireImageCommand { get; private set; }

        public CommandBase CameraVideoPropertiesCommand { get; private set; }

        public CommandBase SaveProjectCommand { get; private set; }

        public CommandBase SaveProjectAsCommand { get; private set; }

        public CommandBase LoadProjectCommand { get; private set; }

        public CommandBase NewProjectCommand { get; private set; }

        public CommandBase DeleteProjectCommand { get; private set; }

        public CommandBase CreateToolInstanceCommand { get; private set; }

        public CommandBase CopyToolInstanceCommand { get; private set; }

        public CommandBase DeleteToolInstanceCommand { get; private set; }

        public CommandBase RunToolInstanceCommand { get; private set; }

        public CommandBase RenameToolInstanceCommand { get; private set; }

        public CommandBase NewProcessCommand { get; private set; }

        /// <summary>
        /// Typed as its concrete class rather than CommandBase; this file uses it only through
        /// RaiseCanExecuteChanged and ErrorDetected.
        /// </summary>
        public CopyProcessCommand CopyProcessCommand { get; private set; }

        public CommandBase DeleteProcessCommand { get; private set; }

        public CommandBase RunProcessCommand { get; private set; }

        public CommandBase RenameProcessCommand { get; private set; }

        public CommandBase UpToolProcessCommand { get; private set; }

        public CommandBase DownToolProcessCommand { get; private set; }

        public CommandBase EditCameraPropertiesCommand { get; private set; }

        public CommandBase ThresholdToolInstanceCommand { get; private set; }

        public CommandBase ShowCameraChangeCommand { get; private set; }

        /// <summary>
        /// Kept as the concrete type so AreThresholdCommandsAvailable can read its
        /// ThresholdProperty.
        /// </summary>
        public ShowThresholdImageCommand ShowThresholdImageCommand { get; private set; }

        /// <summary>
        /// Kept as the concrete type so AreEdgeThresholdCommandsAvailable can read its
        /// ThresholdProperty.
        /// </summary>
        public ShowEdgeThresholdImageCommand ShowEdgeThresholdImageCommand { get; private set; }

        /// <summary>
        /// Kept as the concrete type so IsPixelWindowColorTrainCommandAvailable can read
        /// IsPixelWindowColorTool.
        /// </summary>
        public PixelWindowColorTrainCommand PixelWindowColorTrainCommand { get; private set; }

        /// <summary>
        /// Kept as the concrete type so IsAcquirePropertiesCommandAvailable can read IsAcquireTool.
        /// </summary>
        public AcquirePropertiesCommand AcquirePropertiesCommand { get; private set; }

        /// <summary>
        /// Kept as the concrete type so IsLightPropertiesCommandAvailable can read
        /// IsLightControlTool.
        /// </summary>
        public LightPropertiesCommand LightPropertiesCommand { get; private set; }

        public CommandBase StereoscopicCameraCalibrationCommand { get; private set; }

        public CommandBase LiveDisplayCommand { get; private set; }

        public CommandBase LiveDisplayStopCommand { get; private set; }

        public CommandBase ContinuousProcessCommand { get; private set; }

        public CommandBase ShowLicenseActivationCommand { get; private set; }

        public CommandBase RectangularRoiFullCommand { get; private set; }

        public CommandBase SaveCameraImageCommand { get; private set; }

        public CommandBase TeachVisionOffsetCommand { get; private set; }

        public CommandBase LocateVisionTargetCommand { get; private set; }

        public CommandBase ShowVisionToolPropertiesCommand { get; private set; }

        public CommandBase ShowClassifierModelsCommand { get; private set; }

        public CommandBase ShowScanVisionServersCommand { get; private set; }

        public CommandBase CalibrationManageCommand { get; private set; }

        public CommandBase ShowObjectFinderTemplatesCommand { get; private set; }

        /// <summary>
        /// The BackgroundCommandBase properties are cast to CommandBase wherever this file
        /// subscribes to ErrorDetected or calls RaiseCanExecuteChanged on them.
        /// </summary>
        public BackgroundCommandBase ExportProjectCommand { get; private set; }

        public BackgroundCommandBase ImportProjectCommand { get; private set; }

        public CommandBase CreateClassifierModelCommand { get; private set; }

        public CommandBase EditClassifierModelCommand { get; private set; }

        public CommandBase DeleteClassifierModelCommand { get; private set; }

        public CommandBase CopyClassifierModelCommand { get; private set; }

        public BackgroundCommandBase ImportClassifierModelCommand { get; private set; }

        public BackgroundCommandBase ExportClassifierModelCommand { get; private set; }

        public CommandBase DeleteObjectFinderTemplateCommand { get; private set; }

        public CommandBase CopyObjectFinderTemplateCommand { get; private set; }

        public CommandBase CreateObjectFinderTemplateCommand { get; private set; }

        public CommandBase EditObjectFinderTemplateCommand { get; private set; }

        public BackgroundCommandBase ImportObjectFinderTemplateCommand { get; private set; }

        public BackgroundCommandBase ExportObjectFinderTemplateCommand { get; private set; }

        public CommandBase EditToolInstanceResultsCommand { get; private set; }

        /// <summary>
        /// True when at least one of the ten tool-level commands listed can execute for the current
        /// selection; the || chain stops at the first true, so if ThresholdToolInstanceCommand can
        /// execute the other nine are not queried. Nothing is cached: the value is recomputed on
        /// every read, and bindings only re-read it when UpdateForSelectedToolInstance raises
        /// PropertyChanged for it.
        /// </summary>
        public bool AreToolButtonCommandsAvailable =>
            ThresholdToolInstanceCommand.CanExecute() ||
                ShowThresholdImageCommand.CanExecute() ||
                ShowCameraChangeCommand.CanExecute() ||
                PixelWindowColorTrainCommand.CanExecute() ||
                AcquirePropertiesCommand.CanExecute() ||
                LightPropertiesCommand.CanExecute() ||
                ShowEdgeThresholdImageCommand.CanExecute() ||
                RectangularRoiFullCommand.CanExecute() ||
                SaveCameraImageCommand.CanExecute() ||
                EditToolInstanceResultsCommand.CanExecute();

        /// <summary>
        /// Reads a flag from the command instead of calling CanExecute, so it reflects the tool
        /// kind alone.
        /// </summary>
        public bool IsPixelWindowColorTrainCommandAvailable => PixelWindowColorTrainCommand.IsPixelWindowColorTool;

        public bool IsAcquirePropertiesCommandAvailable => AcquirePropertiesCommand.IsAcquireTool;

        public bool IsLightPropertiesCommandAvailable => LightPropertiesCommand.IsLightControlTool;

        /// <summary>
        /// Depends only on whether the command currently has a ThresholdProperty, not on
        /// CanExecute.
        /// </summary>
        public bool AreThresholdCommandsAvailable => ShowThresholdImageCommand.ThresholdProperty != null;

        /// <summary>
        /// These flags wrap CanExecute, so they change only when the selection or engine state
        /// behind that command changes and PropertyChanged is raised.
        /// </summary>
        public bool IsCameraChangeCommandAvailable => ShowCameraChangeCommand.CanExecute();

        /// <summary>
        /// Same rule as AreThresholdCommandsAvailable, applied to the edge threshold command.
        /// </summary>
        public bool AreEdgeThresholdCommandsAvailable => ShowEdgeThresholdImageCommand.ThresholdProperty != null;

        public bool IsRectangularRoiFullCommandAvailable => RectangularRoiFullCommand.CanExecute();

        public bool IsSaveCameraImageCommandAvailable => SaveCameraImageCommand.CanExecute();

        public bool IsEditToolResultsCommandAvailable => EditToolInstanceResultsCommand.CanExecute();

        /// <summary>
        /// Every argument is stored before InitializeCommands runs because the command constructors
        /// and lambdas read these fields; calling InitializeCommands first would hand null services
        /// to every command.
        /// </summary>
        public VisionCommands(
            ILanguageService languageService,
            ILogService logService,
            IVisionPromptService visionPromptService,
            IVisionEngineClientService communicationService,
            IWorkingSource workSource,
            VisionContext visionData,
            FileManager fileManager,
            Action showToolProperties)
            : base(languageService, logService)
        {
            this.logService = logService;
            this.languageService = languageService;
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.visionData = visionData;
            this.fileManager = fileManager;
            this.showToolProperties = showToolProperties;

            // Builds all commands and wires their ErrorDetected events; afterwards every command
            // property is non-null.
            InitializeCommands();
        }

        /// <summary>
        /// Hooks OnCreateSelectedToolType to the CreateTool event of each tool type present in
        /// visionData.ToolTypes at call time. Tool types added later are not hooked, and a second
        /// call adds a second handler to each type, so one CreateTool would then run the creation
        /// twice.
        /// </summary>
        public void InitializeToolTypes()
        {
            foreach (VisionToolType t in visionData.ToolTypes)
            {
                t.CreateTool += OnCreateSelectedToolType;
            }
        }

        /// <summary>
        /// Call after the selected tool instance changes: it raises PropertyChanged for every
        /// availability flag so bindings re-read them, then refreshes CanExecute on the
        /// tool-instance commands.
        /// </summary>
        public void UpdateForSelectedToolInstance()
        {
            OnPropertyChanged(nameof(AreToolButtonCommandsAvailable));
            OnPropertyChanged(nameof(IsPixelWindowColorTrainCommandAvailable));
            OnPropertyChanged(nameof(IsAcquirePropertiesCommandAvailable));
            OnPropertyChanged(nameof(IsLightPropertiesCommandAvailable));
            OnPropertyChanged(nameof(AreThresholdCommandsAvailable));
            OnPropertyChanged(nameof(IsCameraChangeCommandAvailable));
            OnPropertyChanged(nameof(AreEdgeThresholdCommandsAvailable));
            OnPropertyChanged(nameof(IsRectangularRoiFullCommandAvailable));
            OnPropertyChanged(nameof(IsSaveCameraImageCommandAvailable));
            OnPropertyChanged(nameof(IsEditToolResultsCommandAvailable));
            // Raised for the command property itself even though the instance never changes after
            // construction, so bindings on it are prompted to re-read the same object.
            OnPropertyChanged(nameof(SaveCameraImageCommand));

            // Only tool-instance commands are refreshed here; process, project and connection
            // commands are left for UpdateCommandStates or UpdateProcessCommands.
            UpdateToolInstanceCommands();
        }

        /// <summary>
        /// Broad refresh for connection, camera, project, licence, calibration, classifier model
        /// and object finder template commands, ending with the tool-instance and process refreshes
        /// so a single call covers every command. It raises no PropertyChanged, so the availability
        /// flags are refreshed only by UpdateForSelectedToolInstance.
        /// </summary>
        public void UpdateCommandStates()
        {
            ToggleConnectionCommand.RaiseCanExecuteChanged();
            AcquireImageCommand.RaiseCanExecuteChanged();
            CameraVideoPropertiesCommand.RaiseCanExecuteChanged();
            CameraVideoPropertiesCommand.RaiseCanExecuteChanged();
            LiveDisplayCommand.RaiseCanExecuteChanged();
            LiveDisplayStopCommand?.RaiseCanExecuteChanged();
            SaveProjectCommand.RaiseCanExecuteChanged();
            SaveProjectAsCommand.RaiseCanExecuteChanged();
            LoadProjectCommand.RaiseCanExecuteChanged();
            NewProjectCommand.RaiseCanExecuteChanged();
            DeleteProjectCommand.RaiseCanExecuteChanged();
            EditCameraPropertiesCommand.RaiseCanExecuteChanged();
            StereoscopicCameraCalibrationCommand.RaiseCanExecuteChanged();
            ShowLicenseActivationCommand.RaiseCanExecuteChanged();
            TeachVisionOffsetCommand.RaiseCanExecuteChanged();
            LocateVisionTargetCommand.RaiseCanExecuteChanged();
            ShowVisionToolPropertiesCommand.RaiseCanExecuteChanged();
            ShowClassifierModelsCommand.RaiseCanExecuteChanged();
            ShowScanVisionServersCommand.RaiseCanExecuteChanged();
            CalibrationManageCommand.RaiseCanExecuteChanged();
            ShowObjectFinderTemplatesCommand.RaiseCanExecuteChanged();
            ((CommandBase)ExportProjectCommand).RaiseCanExecuteChanged();
            ((CommandBase)ImportProjectCommand).RaiseCanExecuteChanged();
            CreateClassifierModelCommand.RaiseCanExecuteChanged();
            EditClassifierModelCommand.RaiseCanExecuteChanged();
            DeleteClassifierModelCommand.RaiseCanExecuteChanged();
            CopyClassifierModelCommand.RaiseCanExecuteChanged();
            ((CommandBase)ExportClassifierModelCommand).RaiseCanExecuteChanged();
            ((CommandBase)ImportClassifierModelCommand).RaiseCanExecuteChanged();
            DeleteObjectFinderTemplateCommand.RaiseCanExecuteChanged();
            CopyObjectFinderTemplateCommand.RaiseCanExecuteChanged();
            CreateObjectFinderTemplateCommand.RaiseCanExecuteChanged();
            EditObjectFinderTemplateCommand.RaiseCanExecuteChanged();
            ((CommandBase)ImportObjectFinderTemplateCommand).RaiseCanExecuteChanged();
            ((CommandBase)ExportObjectFinderTemplateCommand).RaiseCanExecuteChanged();

            // Shares the tool-instance refresh with UpdateForSelectedToolInstance so the two
            // update paths use the same list.
            UpdateToolInstanceCommands();
            UpdateProcessCommands();
        }

        /// <summary>
        /// Public so the owner can refresh only the process commands, for example after the
        /// selected process or the tool inside it changes, without touching the other groups.
        /// </summary>
        public void UpdateProcessCommands()
        {
            NewProcessCommand.RaiseCanExecuteChanged();
            CopyProcessCommand.RaiseCanExecuteChanged();
            DeleteProcessCommand.RaiseCanExecuteChanged();
            RunProcessCommand.RaiseCanExecuteChanged();
            RenameProcessCommand?.RaiseCanExecuteChanged();
            UpToolProcessCommand.RaiseCanExecuteChanged();
            DownToolProcessCommand.RaiseCanExecuteChanged();
            ContinuousProcessCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Creates every command in turn. Each gets the services it needs plus lambdas over
        /// visionData; a getter lambda returns the value current when the command calls it, and a
        /// setter lambda writes back into visionData. Each ErrorDetected subscription drops the
        /// sender and forwards only the exception to OnErrorDetected.
        /// </summary>
        private void InitializeCommands()
        {
            ToggleConnectionCommand = new ToggleConnectionCommand(
                visionPromptService,
                communicationService,
                workSource,
                () => visionData.Address);

            // Same forwarding pattern as every subscription below: the sender is discarded and the
            // exception goes to the base class handler.
            ToggleConnectionCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            AcquireImageCommand =
                new AcquireImageCommand(
                    communicationService,
                    workSource,
                    () => visionData.SelectedCamera);

            AcquireImageCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            CameraVideoPropertiesCommand =
                new CameraVideoPropertiesCommand(
                    visionPromptService,
                    communicationService,
                    workSource,
                    () => visionData.SelectedCamera);

            CameraVideoPropertiesCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            LiveDisplayCommand =
                new LiveDisplayCommand(
                    communicationService,
                    workSource,
                    () => visionData.SelectedCamera);

            LiveDisplayCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // Built from the engine client alone, with no working state or selection getter.
            LiveDisplayStopCommand =
                new LiveDisplayStopCommand(
                    communicationService);

            LiveDisplayStopCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // Gets two getters, the selected process and the selected tool instance inside it, the
            // same pair given to the run, delete and move process commands.
            ContinuousProcessCommand =
                new ContinuousProcessCommand(
                    communicationService,
                    workSource,
                    () => visionData.SelectedVisionProcess,
                    () => visionData.SelectedVisionProcessToolInstance);

            ContinuousProcessCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // Save and Save As take no selection getter or callback, only the shared services.
            SaveProjectCommand =
                new SaveProjectCommand(
                    visionPromptService,
                    communicationService,
                    workSource);

            SaveProjectCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            SaveProjectAsCommand =
                new SaveProjectAsCommand(
                    visionPromptService,
                    communicationService,
                    workSource);

            SaveProjectAsCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // Load, New and Delete project all receive OnProjectChangeClearSelections as a
            // callback; what it does is clear the selected tool instance and process in
            // visionData.
            LoadProjectCommand =
                new LoadProjectCommand(
                    visionPromptService,
                    communicationService,
                    workSource,
                    OnProjectChangeClearSelections);

            LoadProjectCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            NewProjectCommand =
                new NewProjectCommand(
                    visionPromptService,
                    communicationService,
                    workSource,
                    OnProjectChangeClearSelections);

            NewProjectCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            DeleteProjectCommand =
                new DeleteProjectCommand(
                    visionPromptService,
                    communicationService,
                    workSource,
                    OnProjectChangeClearSelections);

            DeleteProjectCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // ToArray copies the selected tool instances into a new array each time the getter
            // runs, so the command gets a snapshot that later selection edits do not alter.
            CopyToolInstanceCommand =
                new CopyToolInstanceCommand(
                    visionPromptService,
                    communicationService,
                    workSource,
                    () => visionData.SelectedToolInstances.ToArray());

            CopyToolInstanceCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // Reads only the selected camera; the tool type to create arrives as the Execute
            // parameter from OnCreateSelectedToolType.
            CreateToolInstanceCommand = new CreateToolInstanceCommand(
                visionPromptService,
                communicationService,
                workSource,
                () => visionData.SelectedCamera);

            CreateToolInstanceCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // Takes the log service in addition to the selection snapshot getter shared with copy,
            // run and rename.
            DeleteToolInstanceCommand =
                new DeleteToolInstanceCommand(
                    logService,
                    visionPromptService,
                    communicationService,
                    workSource,
                    () => visionData.SelectedToolInstances.ToArray());

            DeleteToolInstanceCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            RunToolInstanceCommand =
                new RunToolInstanceCommand(
                    communicationService,
                    workSource,
                    () => visionData.SelectedToolInstances.ToArray());

            RunToolInstanceCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            RenameToolInstanceCommand =
                new RenameToolInstanceCommand(
                    visionPromptService,
                    communicationService,
                    workSource,
                    () => visionData.SelectedToolInstances.ToArray());

            RenameToolInstanceCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            NewProcessCommand =
                new NewProcessCommand(
                    visionPromptService,
                    communicationService,
                    workSource);

            NewProcessCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // Copy and rename process read only the selected process; delete, run, continuous and
            // the up/down moves also read the selected tool instance.
            CopyProcessCommand =
                new CopyProcessCommand(
                    visionPromptService,
                    communicationService,
                    workSource,
                    () => visionData.SelectedVisionProcess);

            CopyProcessCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            DeleteProcessCommand =
                new DeleteProcessCommand(
                    visionPromptService,
                    communicationService,
                    workSource,
                    () => visionData.SelectedVisionProcess,
                    () => visionData.SelectedVisionProcessToolInstance);

            DeleteProcessCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            RunProcessCommand =
                new RunProcessCommand(
                    communicationService,
                    workSource,
                    () => visionData.SelectedVisionProcess,
                    () => visionData.SelectedVisionProcessToolInstance);

            RunProcessCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            RenameProcessCommand =
                new RenameProcessCommand(
                    logService,
                    visionPromptService,
                    communicationService,
                    workSource,
                    () => visionData.SelectedVisionProcess);

            RenameProcessCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // Up and down receive the same process and tool getters; the move direction lies in
            // the command class.
            UpToolProcessCommand =
                new UpToolProcessCommand(
                    communicationService,
                    workSource,
                    () => visionData.SelectedVisionProcess,
                    () => visionData.SelectedVisionProcessToolInstance);

            UpToolProcessCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            DownToolProcessCommand =
                new DownToolProcessCommand(
                    communicationService,
                    workSource,
                    () => visionData.SelectedVisionProcess,
                    () => visionData.SelectedVisionProcessToolInstance);

            DownToolProcessCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // Takes no selection getter, only logging, prompt, engine and working-state services.
            EditCameraPropertiesCommand = new EditCameraPropertiesCommand(
                logService,
                visionPromptService,
                communicationService,
                workSource);

            EditCameraPropertiesCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // The commands from here to LightPropertiesCommand read the single
            // SelectedToolInstance, unlike the copy, delete, run and rename commands, which read
            // the SelectedToolInstances collection.
            ThresholdToolInstanceCommand =
                new ThresholdToolInstanceCommand(
                    visionPromptService,
                    communicationService,
                    workSource,
                    () => visionData.SelectedToolInstance);

            ThresholdToolInstanceCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            ShowCameraChangeCommand =
                new ShowCameraChangeCommand(
                    visionPromptService,
                    communicationService,
                    workSource,
                    () => visionData.SelectedToolInstance);

            ShowCameraChangeCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            ShowThresholdImageCommand =
                new ShowThresholdImageCommand(
                    communicationService,
                    workSource,
                    () => visionData.SelectedToolInstance);

            ShowThresholdImageCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            ShowEdgeThresholdImageCommand =
                new ShowEdgeThresholdImageCommand(
                    communicationService,
                    workSource,
                    () => visionData.SelectedToolInstance);

            ShowEdgeThresholdImageCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            PixelWindowColorTrainCommand =
                new PixelWindowColorTrainCommand(
                    visionPromptService,
                    communicationService,
                    workSource,
                    () => visionData.SelectedToolInstance);

            PixelWindowColorTrainCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            AcquirePropertiesCommand =
                new AcquirePropertiesCommand(
                    visionPromptService,
                    communicationService,
                    workSource,
                    () => visionData.SelectedToolInstance);

            AcquirePropertiesCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            LightPropertiesCommand =
                new LightPropertiesCommand(
                    visionPromptService,
                    communicationService,
                    workSource,
                    () => visionData.SelectedToolInstance);

            LightPropertiesCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // Receives a snapshot of all cameras and a callback that writes its bool argument into
            // visionData.AutoSelectExecutingTool.
            StereoscopicCameraCalibrationCommand =
                new StereoscopicCameraCalibrationCommand(
                    visionPromptService,
                    communicationService,
                    workSource,
                    () => visionData.Cameras.ToArray(),
                    (isRunning) => visionData.AutoSelectExecutingTool = isRunning);

            StereoscopicCameraCalibrationCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            ShowLicenseActivationCommand =
                new ShowLicenseActivationCommand(
                    visionPromptService,
                    communicationService,
                    workSource);

            ShowLicenseActivationCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            RectangularRoiFullCommand =
                new RectangularRoiFullCommand(
                    communicationService,
                    workSource,
                    () => visionData.SelectedToolInstance);

            RectangularRoiFullCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // Differs from its neighbours by taking the language service.
            SaveCameraImageCommand =
                new SaveCameraImageCommand(
                    languageService,
                    communicationService,
                    workSource,
                    () => visionData.SelectedToolInstance);

            SaveCameraImageCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // Receives both a getter and a setter for visionData.VisionOffset, plus the camera
            // snapshot and the AutoSelectExecutingTool callback.
            TeachVisionOffsetCommand =
                new TeachVisionOffsetCommand(
                    visionPromptService,
                    communicationService,
                    workSource,
                    () => visionData.Cameras.ToArray(),
                    () => visionData.VisionOffset,
                    o => visionData.VisionOffset = o,
                    (isRunning) => visionData.AutoSelectExecutingTool = isRunning);

            TeachVisionOffsetCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // Gets only a setter for VisionOffset, so it can write the offset but is given no
            // lambda to read it.
            LocateVisionTargetCommand =
                new LocateVisionTargetCommand(
                    visionPromptService,
                    communicationService,
                    workSource,
                    () => visionData.Cameras.ToArray(),
                    o => visionData.VisionOffset = o,
                    (isRunning) => visionData.AutoSelectExecutingTool = isRunning);

            LocateVisionTargetCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // Built only from the owner's callback, with no engine client or working state.
            ShowVisionToolPropertiesCommand =
                new ShowVisionToolPropertiesCommand(
                    showToolProperties);

            ShowVisionToolPropertiesCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // The classifier and object finder template viewers get the whole VisionContext rather
            // than individual lambdas.
            ShowClassifierModelsCommand =
                new ShowClassifierModelsCommand(
                    visionPromptService,
                    communicationService,
                    workSource,
                    visionData);

            ShowClassifierModelsCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // Its setter lambda writes a chosen address into visionData.Address, which
            // ToggleConnectionCommand reads through its getter.
            ShowScanVisionServersCommand =
                new ShowScanVisionServersCommand(
                    visionPromptService,
                    communicationService,
                    workSource,
                    a => visionData.Address = a);

            ShowScanVisionServersCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            CalibrationManageCommand =
                new CalibrationManageCommand(
                    visionPromptService,
                    communicationService,
                    workSource);

            CalibrationManageCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            ShowObjectFinderTemplatesCommand =
                new ShowObjectFinderTemplatesCommand(
                    visionPromptService,
                    communicationService,
                    workSource,
                    visionData);

            ShowObjectFinderTemplatesCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // The project, classifier model and object finder template import and export commands
            // are the ones that receive fileManager, and the import commands also get the language
            // service.
            ExportProjectCommand =
                new ExportProjectCommand(
                    logService,
                    visionPromptService,
                    communicationService,
                    workSource,
                    fileManager);

            ((CommandBase)ExportProjectCommand).ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            ImportProjectCommand =
                new ImportProjectCommand(
                    logService,
                    languageService,
                    visionPromptService,
                    communicationService,
                    workSource,
                    fileManager);

            ((CommandBase)ImportProjectCommand).ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // Edit, delete, copy and export classifier model read
            // visionData.SelectedClassifierModel at call time; create takes no selection.
            EditClassifierModelCommand =
                new EditClassifierModelCommand(
                    logService,
                    visionPromptService,
                    communicationService,
                    workSource,
                    () => visionData.SelectedClassifierModel);

            EditClassifierModelCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            CreateClassifierModelCommand =
                new CreateClassifierModelCommand(
                    logService,
                    visionPromptService,
                    communicationService,
                    workSource);

            CreateClassifierModelCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            DeleteClassifierModelCommand =
                new DeleteClassifierModelCommand(
                    visionPromptService,
                    communicationService,
                    workSource,
                    () => visionData.SelectedClassifierModel);

            DeleteClassifierModelCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            CopyClassifierModelCommand =
                new CopyClassifierModelCommand(
                    visionPromptService,
                    communicationService,
                    workSource,
                    () => visionData.SelectedClassifierModel);

            CopyClassifierModelCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            ExportClassifierModelCommand =
                new ExportClassifierModelCommand(
                    logService,
                    visionPromptService,
                    communicationService,
                    workSource,
                    fileManager,
                    () => visionData.SelectedClassifierModel);

            ((CommandBase)ExportClassifierModelCommand).ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            ImportClassifierModelCommand =
                new ImportClassifierModelCommand(
                    logService,
                    languageService,
                    visionPromptService,
                    communicationService,
                    workSource,
                    fileManager);

            ((CommandBase)ImportClassifierModelCommand).ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // Object finder template delete, copy, edit and export read
            // visionData.SelectedObjectFinderTemplate; create and import take no selection.
            DeleteObjectFinderTemplateCommand =
                new DeleteObjectFinderTemplateCommand(
                    visionPromptService,
                    communicationService,
                    workSource,
                    () => visionData.SelectedObjectFinderTemplate);

            DeleteObjectFinderTemplateCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            CopyObjectFinderTemplateCommand =
                new CopyObjectFinderTemplateCommand(
                    visionPromptService,
                    communicationService,
                    workSource,
                    () => visionData.SelectedObjectFinderTemplate);

            CopyObjectFinderTemplateCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            CreateObjectFinderTemplateCommand =
                new CreateObjectFinderTemplateCommand(
                    logService,
                    visionPromptService,
                    communicationService,
                    workSource);

            CreateObjectFinderTemplateCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            EditObjectFinderTemplateCommand =
                new EditObjectFinderTemplateCommand(
                    logService,
                    visionPromptService,
                    communicationService,
                    workSource,
                    () => visionData.SelectedObjectFinderTemplate);

            EditObjectFinderTemplateCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            ImportObjectFinderTemplateCommand =
                new ImportObjectFinderTemplateCommand(
                    logService,
                    languageService,
                    visionPromptService,
                    communicationService,
                    workSource,
                    fileManager);

            ((CommandBase)ImportObjectFinderTemplateCommand).ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            ExportObjectFinderTemplateCommand =
                new ExportObjectFinderTemplateCommand(
                    logService,
                    visionPromptService,
                    communicationService,
                    workSource,
                    fileManager,
                    () => visionData.SelectedObjectFinderTemplate);

            ((CommandBase)ExportObjectFinderTemplateCommand).ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // Last command built; it reads the single selected tool instance like the other
            // tool-button commands.
            EditToolInstanceResultsCommand =
                new EditToolInstanceResultsCommand(
                    visionPromptService,
                    communicationService,
                    workSource,
                    () => visionData.SelectedToolInstance);

            EditToolInstanceResultsCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);
        }

        /// <summary>
        /// Shared callback for the project-changing commands; it nulls only the selected tool
        /// instance and process and leaves the camera, classifier model, object finder template and
        /// SelectedToolInstances selections as they were.
        /// </summary>
        private void OnProjectChangeClearSelections()
        {
            visionData.SelectedToolInstance = null;
            visionData.SelectedVisionProcess = null;
        }

        /// <summary>
        /// The tool-instance group refreshed by both UpdateForSelectedToolInstance and
        /// UpdateCommandStates; a new tool-level command must be added here to have its CanExecute
        /// refreshed.
        /// </summary>
        private void UpdateToolInstanceCommands()
        {
            CopyToolInstanceCommand.RaiseCanExecuteChanged();
            CreateToolInstanceCommand.RaiseCanExecuteChanged();
            DeleteToolInstanceCommand.RaiseCanExecuteChanged();
            RunToolInstanceCommand.RaiseCanExecuteChanged();
            RenameToolInstanceCommand.RaiseCanExecuteChanged();
            ThresholdToolInstanceCommand.RaiseCanExecuteChanged();
            ShowCameraChangeCommand.RaiseCanExecuteChanged();
            ShowThresholdImageCommand.RaiseCanExecuteChanged();
            ShowEdgeThresholdImageCommand.RaiseCanExecuteChanged();
            PixelWindowColorTrainCommand.RaiseCanExecuteChanged();
            AcquirePropertiesCommand.RaiseCanExecuteChanged();
            LightPropertiesCommand.RaiseCanExecuteChanged();
            RectangularRoiFullCommand.RaiseCanExecuteChanged();
            SaveCameraImageCommand.RaiseCanExecuteChanged();
            EditToolInstanceResultsCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Handler attached to each tool type's CreateTool event in InitializeToolTypes; it expects
        /// the raising VisionToolType as the sender.
        /// </summary>
        private void OnCreateSelectedToolType(object sender, EventArgs e)
        {
            // While the working state reports a running job, the request is dropped silently with
            // no prompt or error.
            if (workSource.IsRunning)
            {
                return;
            }

            // If the sender is not a VisionToolType, the as cast yields null and null is passed to
            // Execute.
            var toolType = sender as VisionToolType;

            // The IsRunning guard is the only condition checked here; this method calls Execute
            // without consulting CanExecute first.
            CreateToolInstanceCommand.Execute(toolType);
        }
    }
}

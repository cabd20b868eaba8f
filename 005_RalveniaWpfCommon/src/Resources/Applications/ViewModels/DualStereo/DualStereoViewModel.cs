using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.Processes;
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Code.Processes.DualStereo;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Processes;
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common;
using Ralvenia.Wpf.Common.Resources.Applications.ViewModels.DualStereo.Steps;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Visualization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.DualStereo
{
    /// <summary>
    /// The main view model for a dual stero application, serves as the steps parent
    /// </summary>
    class DualStereoViewModel : UIRobotProcess
    {
        /// <summary>
        /// Holds the language service
        /// </summary>
        private readonly ILanguageService languageService;

        /// <summary>
        /// Holds the log service
        /// </summary>
        private readonly ILogService logService;

        /// <summary>
        /// Holds the notification service
        /// </summary>
        private readonly INotificationService notificationService;

        /// <summary>
        /// Holds the vision engine client service
        /// </summary>
        private readonly IVisionEngineClientService visionEngineClientService;

        /// <summary>
        /// Holds the robot vision calibration service
        /// </summary>
        private readonly IRobotVisionCalibrationService robotVisionCalibrationService;

        /// <summary>
        /// Holds the robot process driver
        /// </summary>
        private readonly IRobotProcessDriver robotProcessDriver;

        /// <summary>
        /// Holds the project manager
        /// </summary>
        private readonly ProjectManager projectManager;

        /// <summary>
        /// Holds the vision project information
        /// </summary>
        private readonly DualStereoVisionProjectInformation visionProjectInformation;

        /// <summary>
        /// Holds the controller helper
        /// </summary>
        private readonly ControllerHelper controllerHelper;

        /// <summary>
        /// Holds the robot number
        /// </summary>
        private readonly int robotNumber;

        /// <summary>
        /// Holds the dual stereo configuration
        /// </summary>
        private DualStereoConfiguration dualStereoConfiguration;

        /// <summary>
        /// Holds the ask use dump position step
        /// </summary>
        private StepAskUseDump stepAskUserDump;

        /// <summary>
        /// Holds the dump position step
        /// </summary>
        private StepStaticPositionTeach stepDumnpPositionTeach;

        /// <summary>
        /// Holds the ask vision mode step
        /// </summary>
        private StepAskStereoLocation stepAskStereoLocation;

        /// <summary>
        /// Holds the ask pick camera step
        /// </summary>
        private StepAskCamera stepPickAskCamera;

        /// <summary>
        /// Holds the teach the pick picture position
        /// </summary>
        private StepTeachPicturePosition stepTeachPickPicturePosition;

        /// <summary>
        /// Holds the auto set pick image settings
        /// </summary>
        private StepDualStereoAutoSetAcquireSettings stepAutoAdjustPickSettings;

        /// <summary>
        /// Holds the acquire pick settings
        /// </summary>
        private StepAcquisitionSettingsAdjust stepPickAcquisitionSettingsAdjust;

        /// <summary>
        /// Holds the pick part fiducial properties
        /// </summary>
        private StepDualStereoPickPlaceProperties stepPickFiducialProperties;

        /// <summary>
        /// Holds the pick locate fiducial tool steps
        /// </summary>
        private StepDualStereoFiducialExecute stepPickExecuteFiducialTool;

        /// <summary>
        /// Holds the pick locate steps
        /// </summary>
        private StepLocateDualStereoPickPlaceTarget stepPickDualStereoLocate;

        /// <summary>
        /// Holds the pick configuration steps
        /// </summary>
        private StepDualStereoPickPlaceConfiguration stepPickConfiguration;

        /// <summary>
        /// Holds the pick ask approach heights
        /// </summary>
        private StepAskApproachHeights stepPickApproachHeights;

        /// <summary>
        /// Holds the static pick position
        /// </summary>
        private StepStaticPositionTeach stepTeachStaticPick;

        /// <summary>
        /// Holds the pick pallet dimensions step
        /// </summary>
        private StepAskPalletDimensions stepAskPickPalletDimensions;

        /// <summary>
        /// Holds the pick pallet origin step
        /// </summary>
        private StepStaticPositionTeach stepTeachPickPalletOrigin;

        /// <summary>
        /// Holds the pick pallet x step
        /// </summary>
        private StepStaticPositionTeach stepTeachPickPalletX;

        /// <summary>
        /// Holds the pick pallet y step
        /// </summary>
        private StepStaticPositionTeach stepTeachPickPalletY;

        /// <summary>
        /// Holds the pick pallet z step
        /// </summary>
        private StepStaticPositionTeach stepTeachPickPalletZ;

        /// <summary>
        /// Holds the ask place camera step
        /// </summary>
        private StepAskCamera stepPlaceAskCamera;

        /// <summary>
        /// Holds the teach place with robot
        /// </summary>
        private StepTeachPicturePosition stepTeachPlacePicturePosition;

        /// <summary>
        /// Holds the auto set place image settings
        /// </summary>
        private StepDualStereoAutoSetAcquireSettings stepAutoAdjustPlaceSettings;

        /// <summary>
        /// Holds the acquire place settings
        /// </summary>
        private StepAcquisitionSettingsAdjust stepPlaceAcquisitionSettingsAdjust;

        /// <summary>
        /// Holds the place part fiducial properties
        /// </summary>
        private StepDualStereoPickPlaceProperties stepPlaceFiducialProperties;

        /// <summary>
        /// Holds the pallet locate fiducial tool steps
        /// </summary>
        private StepDualStereoFiducialExecute stepPlaceExecuteFiducialTool;

        /// <summary>
        /// Holds the place locate steps
        /// </summary>
        private StepLocateDualStereoPickPlaceTarget stepPlaceDualStereoLocate;

        /// <summary>
        /// Holds the place configuration steps
        /// </summary>
        private StepDualStereoPickPlaceConfiguration stepPlaceConfiguration;

        /// <summary>
        /// Holds the place ask approach heights
        /// </summary>
        private StepAskApproachHeights stepPlaceApproachHeights;

        /// <summary>
        /// Holds the static place position
        /// </summary>
        private StepStaticPositionTeach stepTeachStaticPlace;

        /// <summary>
        /// Holds the place pallet dimensions step
        /// </summary>
        private StepAskPalletDimensions stepAskPlacePalletDimensions;

        /// <summary>
        /// Holds the place pallet origin step
        /// </summary>
        private StepStaticPositionTeach stepTeachPlacePalletOrigin;

        /// <summary>
        /// Holds the place pallet x step
        /// </summary>
        private StepStaticPositionTeach stepTeachPlacePalletX;

        /// <summary>
        /// Holds the place pallet y step
        /// </summary>
        private StepStaticPositionTeach stepTeachPlacePalletY;

        /// <summary>
        /// Holds the place pallet z step
        /// </summary>
        private StepStaticPositionTeach stepTeachPlacePalletZ;

        /// <summary>
        /// Holds the application sample process
        /// </summary>
        public DualStereoApplicationSampleProcess Process { get; private set; }

        /// <summary>
        /// Holder for the robot visualizer helper
        /// </summary>
        public RobotVisualizerHelper VisualizerHelper { get; private set; }

        /// <summary>
        /// Holds the dual stereo configuration
        /// </summary>
        public DualStereoConfiguration DualStereoConfiguration { get => dualStereoConfiguration;
            set
            {
                // The follow-up work runs only when UpdateValue reports a real change, so
                // assigning the same configuration again leaves the step list untouched.
                if (UpdateValue(value, ref dualStereoConfiguration))
                {
                    // The mode is adjusted first because UpdatePickPlaceSteps reads
                    // properties.Mode to choose between the static and pallet steps.
                    UpdatePickPlaceMode();
                    UpdatePickPlaceSteps();
                }
            }
        }

        /// <summary>
        /// Holds the pick auto set settings command
        /// </summary>
        public DualStereoAutoSettingsCommand PickAutoSetSettingsCommand { get; private set; }

        /// <summary>
        /// Holds the place auto set settings command
        /// </summary>
        public DualStereoAutoSettingsCommand PlaceAutoSetSettingsCommand { get; private set; }

        /// <summary>
        /// Holds the cancel auto settings command
        /// </summary>
        public DelegateCommand CancelAutoSettingsCommand { get; private set; }

        /// <summary>
        /// Constructs the view model
        /// </summary>
        /// <param name="languageService">The injected language service</param>
        /// <param name="logService">The injected log service</param>
        /// <param name="notificationService">The injected notification service</param>
        /// <param name="nameService">The injected name service</param>
        /// <param name="statementRegistry">The injected statement registry</param>
        /// <param name="visionEngineClientService">The injected vision engine client service</param>
        /// <param name="robotVisionCalibrationService">The injected robot vision calibration service</param>
        /// <param name="applicationSampleProjectFileGenerator">The injected application sample project file generator</param>
        /// <param name="robotProcessDriver">The injected robot process driver</param>
        /// <param name="jogControlManager">The injected jog control manager</param>
        /// <param name="jogToManager">The injected jog to manager</param>
        /// <param name="projectManager">The injected project manager</param>
        /// <param name="gpoDataManager">The injected gpo data manager</param>
        /// <param name="sequenceDataManager">The injected sequence data manager</param>
        /// <param name="visualDisplayDataManager">The injected visual display data manager</param>
        /// <param name="robotVisualizerHelper">The injected robot visualizer helper</param>
        /// <param name="controllerHelper">The injected controller helper</param>
        /// <param name="visionProjectInformation">The vision project information</param>
        /// <param name="robotNumber">The robot number</param>
        public DualStereoViewModel( ILanguageService languageService, ILogService logService, INotificationService notificationService, IGplNameService nameService,
            IStatementRegistry statementRegistry, IVisionEngineClientService visionEngineClientService, IRobotVisionCalibrationService robotVisionCalibrationService, 
            IApplicationSampleProjectFileGenerator applicationSampleProjectFileGenerator, IRobotProcessDriver robotProcessDriver,
            JogControlManager jogControlManager, JogToManager jogToManager, ProjectManager projectManager, GpoDataManager gpoDataManager, 
            SequenceDataManager sequenceDataManager, VisualDisplayDataManager visualDisplayDataManager, RobotVisualizerHelper robotVisualizerHelper,
            ControllerHelper controllerHelper, DualStereoVisionProjectInformation visionProjectInformation, int robotNumber) : base(languageService, logService, notificationService, controllerHelper)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.notificationService = notificationService;
            this.visionEngineClientService = visionEngineClientService;
            this.robotVisionCalibrationService = robotVisionCalibrationService;
            this.robotProcessDriver = robotProcessDriver;
            this.projectManager = projectManager;
            this.VisualizerHelper = robotVisualizerHelper;
            this.controllerHelper = controllerHelper;
            this.visionProjectInformation = visionProjectInformation;
            this.robotNumber = robotNumber;

            // Construct everything else
            Process = new DualStereoApplicationSampleProcess( languageService, logService, robotProcessDriver, nameService, statementRegistry, 
                visionEngineClientService, applicationSampleProjectFileGenerator, controllerHelper, jogControlManager, jogToManager, 
                projectManager, gpoDataManager, sequenceDataManager, visualDisplayDataManager, robotNumber);

            // The dispatcher is assigned before Initialize and before any handlers run, so the
            // process has it from the start.
            Process.Dispatcher = new WpfProcessDispatcher();
            // Handle the error detected by the process
            Process.ErrorDetected += ex => DisplayError(ex);

            // Initialize the process
            Process.Initialize();

            // Subscribe to the settings changed event
            Process.Settings.PropertyChanged += Settings_PropertyChanged;

            // Initialize the various components
            InitializeCommands();
            // InitializeSteps uses the commands built just above and ends with
            // UpdateAvailableSteps, which inserts the conditional steps into the list.
            InitializeSteps();

            // Update pick place mode
            UpdatePickPlaceMode();

            // Subscribe to the vision engione client events
            visionEngineClientService.PropertyChanged += VisionEngineClientService_PropertyChanged;
        }

        /// <summary>
        /// Initializes the commands
        /// </summary>
        private void InitializeCommands()
        {
            // Construct the pick auto set settings command
            PickAutoSetSettingsCommand = new DualStereoAutoSettingsCommand(languageService, logService, visionEngineClientService, Process.Settings.PickProperties.VisionProperties,
                () => visionProjectInformation.GetAcquisitionTool(Process.Settings.PickProperties.VisionProperties.CameraNumber));
            // Errors from the command are routed to the common error handler of this view model.
            PickAutoSetSettingsCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);
            PickAutoSetSettingsCommand.PropertyChanged += AutoSetSettingsCommand_PropertyChanged;

            // Construct the place auto set settings command
            PlaceAutoSetSettingsCommand = new DualStereoAutoSettingsCommand(languageService, logService, visionEngineClientService, Process.Settings.PlaceProperties.VisionProperties,
                    () => visionProjectInformation.GetAcquisitionTool(Process.Settings.PlaceProperties.VisionProperties.CameraNumber));
            PlaceAutoSetSettingsCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);
            PlaceAutoSetSettingsCommand.PropertyChanged += AutoSetSettingsCommand_PropertyChanged;

            // Construct the cancel auto settings command
            CancelAutoSettingsCommand = new DelegateCommand(OnCancelAutoSettings, CanCancelAutoSettings);
            CancelAutoSettingsCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);
        }

        /// <summary>
        /// Initializes the steps
        /// </summary>
        private void InitializeSteps()
        {
            // Load the common steps
            var stepOverview = new StepOverview(languageService, logService, "CALVOBEX_Step_Overview_DualStereo_Instructions", "CALVOBEX_Step_Overview_DualStereo_Details");
            var projectProperties = new StepProjectProperties(languageService, logService, visionEngineClientService, projectManager,
                Process.Settings.ProjectProperties);
            var stepGripper = new StepGripperProperties(languageService, logService, Process.Settings.GripperProperties);
            var initialPosition = new StepTeachSafePosition(languageService, logService, notificationService, robotProcessDriver, Process.Settings.InitialPositionProperties);
            this.stepAskUserDump = new StepAskUseDump(languageService, logService, Process.Settings.InitialPositionProperties);
            this.stepDumnpPositionTeach = new StepTeachDumpPosition( languageService, logService, notificationService, robotProcessDriver, Process.Settings.InitialPositionProperties );

            // Load the pick steps
            this.stepAskStereoLocation = new StepAskStereoLocation(languageService, logService, () => DualStereoConfiguration, value => DualStereoConfiguration = value);
            // The trailing flag tells the shared step type whether it serves the pick point (true)
            // or the place point (false).
            this.stepPickAskCamera = new StepAskCamera(languageService, logService, visionEngineClientService, Process.Settings.PickProperties.VisionProperties, true);
            this.stepTeachPickPicturePosition = new StepTeachPicturePosition(languageService, logService, notificationService, visionEngineClientService, robotProcessDriver, Process.Settings.PickProperties.VisionProperties,
                () => visionProjectInformation.GetCamera(Process.Settings.PickProperties.VisionProperties.CameraNumber), true);
            this.stepAutoAdjustPickSettings = new StepDualStereoAutoSetAcquireSettings( languageService, logService, true, () => visionProjectInformation.GetCamera(Process.Settings.PickProperties.VisionProperties.CameraNumber),
                PickAutoSetSettingsCommand, CancelAutoSettingsCommand );
            this.stepPickAcquisitionSettingsAdjust = new StepAcquisitionSettingsAdjust(languageService, logService, visionEngineClientService,
                () => visionProjectInformation.GetCamera(Process.Settings.PickProperties.VisionProperties.CameraNumber), () => visionProjectInformation.GetAcquisitionTool(Process.Settings.PickProperties.VisionProperties.CameraNumber),
                p => OnAcquisitionSettingUpdated(Process.Settings.PickProperties.VisionProperties, p));
            this.stepPickFiducialProperties = new StepDualStereoPickPlaceProperties(languageService, logService, true, Process.Settings.PickProperties.VisionProperties);
            this.stepPickExecuteFiducialTool = new StepDualStereoFiducialExecute(languageService, logService, notificationService, visionEngineClientService, Process.Settings.PickProperties,
                () => visionProjectInformation.GetCamera(Process.Settings.PickProperties.VisionProperties.CameraNumber), () => visionProjectInformation.GetProcess(Process.Settings.PickProperties.VisionProperties.CameraNumber), () => visionProjectInformation.GetFiducialTool(Process.Settings.PickProperties.VisionProperties.CameraNumber));
            this.stepPickDualStereoLocate = new StepLocateDualStereoPickPlaceTarget(languageService, logService, notificationService, visionEngineClientService, robotVisionCalibrationService, controllerHelper, 1,
                () => visionProjectInformation.GetCamera(Process.Settings.PickProperties.VisionProperties.CameraNumber), () => visionProjectInformation.GetFiducialTool(Process.Settings.PickProperties.VisionProperties.CameraNumber),
                () => visionProjectInformation.GetProcess(Process.Settings.PickProperties.VisionProperties.CameraNumber), true, Process.Settings.PickProperties);
            this.stepPickConfiguration = new StepDualStereoPickPlaceConfiguration(languageService, logService, true, Process.Settings.PickProperties);
            this.stepPickApproachHeights = new StepAskApproachHeights(languageService, logService, Process.Settings.PickProperties.ApproachProperties);
            // The position is read and written through delegates, so the step always works on the
            // current pick position value.
            this.stepTeachStaticPick = new StepStaticPositionTeach(languageService, logService, notificationService, robotProcessDriver, "CALVOBEX_Step_StaticPickPosition_Title", "CALVOBEX_Step_StaticPickPosition_TableOfContents_Title",
                "CALVOBEX_Step_StaticPickPosition_TableOfContents_Instructions", "CALVOBEX_Step_StaticPickPosition_TableOfContents_Details", () => Process.Settings.PickProperties.Position, t => Process.Settings.PickProperties.Position = t);
            this.stepAskPickPalletDimensions = new StepAskPalletDimensions(languageService, logService, Process.Settings.PickProperties.PalletProperties);
            this.stepTeachPickPalletOrigin = new StepTeachPalletOriginPosition(languageService, logService, notificationService, robotProcessDriver, Process.Settings.PickProperties.PalletProperties, true);
            this.stepTeachPickPalletX = new StepTeachPalletXPosition(languageService, logService, notificationService, robotProcessDriver, Process.Settings.PickProperties.PalletProperties, true);
            this.stepTeachPickPalletY = new StepTeachPalletYPosition(languageService, logService, notificationService, robotProcessDriver, Process.Settings.PickProperties.PalletProperties, true);
            this.stepTeachPickPalletZ = new StepTeachPalletZPosition(languageService, logService, notificationService, robotProcessDriver, Process.Settings.PickProperties.PalletProperties, true);

            // Load the place steps
            this.stepPlaceAskCamera = new StepAskCamera(languageService, logService, visionEngineClientService, Process.Settings.PlaceProperties.VisionProperties, false);
            this.stepTeachPlacePicturePosition = new StepTeachPicturePosition(languageService, logService, notificationService, visionEngineClientService, robotProcessDriver, Process.Settings.PlaceProperties.VisionProperties,
                () => visionProjectInformation.GetCamera(Process.Settings.PlaceProperties.VisionProperties.CameraNumber), false);
            this.stepAutoAdjustPlaceSettings = new StepDualStereoAutoSetAcquireSettings(languageService, logService, false, () => visionProjectInformation.GetCamera(Process.Settings.PlaceProperties.VisionProperties.CameraNumber),
                PlaceAutoSetSettingsCommand, CancelAutoSettingsCommand);
            this.stepPlaceAcquisitionSettingsAdjust = new StepAcquisitionSettingsAdjust(languageService, logService, visionEngineClientService,
                () => visionProjectInformation.GetCamera(Process.Settings.PlaceProperties.VisionProperties.CameraNumber), () => visionProjectInformation.GetAcquisitionTool(Process.Settings.PlaceProperties.VisionProperties.CameraNumber),
                p => OnAcquisitionSettingUpdated(Process.Settings.PlaceProperties.VisionProperties, p));
            this.stepPlaceFiducialProperties = new StepDualStereoPickPlaceProperties(languageService, logService, false, Process.Settings.PlaceProperties.VisionProperties);
            this.stepPlaceExecuteFiducialTool = new StepDualStereoFiducialExecute(languageService, logService, notificationService, visionEngineClientService, Process.Settings.PlaceProperties,
                () => visionProjectInformation.GetCamera(Process.Settings.PlaceProperties.VisionProperties.CameraNumber), () => visionProjectInformation.GetProcess(Process.Settings.PlaceProperties.VisionProperties.CameraNumber), () => visionProjectInformation.GetFiducialTool(Process.Settings.PlaceProperties.VisionProperties.CameraNumber));
            this.stepPlaceDualStereoLocate = new StepLocateDualStereoPickPlaceTarget(languageService, logService, notificationService, visionEngineClientService, robotVisionCalibrationService, controllerHelper, 1,
                () => visionProjectInformation.GetCamera(Process.Settings.PlaceProperties.VisionProperties.CameraNumber), () => visionProjectInformation.GetFiducialTool(Process.Settings.PlaceProperties.VisionProperties.CameraNumber),
                () => visionProjectInformation.GetProcess(Process.Settings.PlaceProperties.VisionProperties.CameraNumber), false, Process.Settings.PlaceProperties);
            this.stepPlaceConfiguration = new StepDualStereoPickPlaceConfiguration(languageService, logService, false, Process.Settings.PlaceProperties);
            this.stepPlaceApproachHeights = new StepAskApproachHeights(languageService, logService, Process.Settings.PlaceProperties.ApproachProperties);
            this.stepTeachStaticPlace = new StepStaticPositionTeach(languageService, logService, notificationService, robotProcessDriver, "CALVOBEX_Step_StaticPlacePosition_Title", "CALVOBEX_Step_StaticPlacePosition_TableOfContents_Title",
                "CALVOBEX_Step_StaticPlacePosition_TableOfContents_Instructions", "CALVOBEX_Step_StaticPlacePosition_TableOfContents_Details", () => Process.Settings.PlaceProperties.Position, t => Process.Settings.PlaceProperties.Position = t);
            this.stepAskPlacePalletDimensions = new StepAskPalletDimensions(languageService, logService, Process.Settings.PlaceProperties.PalletProperties);
            this.stepTeachPlacePalletOrigin = new StepTeachPalletOriginPosition(languageService, logService, notificationService, robotProcessDriver, Process.Settings.PlaceProperties.PalletProperties, false);
            this.stepTeachPlacePalletX = new StepTeachPalletXPosition(languageService, logService, notificationService, robotProcessDriver, Process.Settings.PlaceProperties.PalletProperties, false);
            this.stepTeachPlacePalletY = new StepTeachPalletYPosition(languageService, logService, notificationService, robotProcessDriver, Process.Settings.PlaceProperties.PalletProperties, false);
            this.stepTeachPlacePalletZ = new StepTeachPalletZPosition(languageService, logService, notificationService, robotProcessDriver, Process.Settings.PlaceProperties.PalletProperties, false);

            // Load the reference steps
            var stepGenerate = new StepGenerate(languageService, logService, this, Process, Process.GenerateCommand);

            // Load the review steps
            var stepCompleted = new StepCompleted(languageService, logService);

            // Add setup steps
            ProcessSteps.Add(stepOverview);
            ProcessSteps.Add(projectProperties);
            ProcessSteps.Add(stepGripper);
            ProcessSteps.Add(initialPosition);
            // The dump teach step follows its question step and is removed again while
            // UseDumpPosition is false.
            ProcessSteps.Add(stepAskUserDump);
            ProcessSteps.Add(stepDumnpPositionTeach);
            ProcessSteps.Add(stepAskStereoLocation);

            // Only the fixed anchors are listed here. The camera, static and pallet steps are
            // inserted between them later by UpdateAvailableSteps.
            ProcessSteps.Add(stepPickConfiguration);
            ProcessSteps.Add(stepPickApproachHeights);
            ProcessSteps.Add(stepPlaceConfiguration);
            ProcessSteps.Add(stepPlaceApproachHeights);

            ProcessSteps.Add(stepGenerate);
            ProcessSteps.Add(stepCompleted);

            // Set the current step
            CurrentStep = ProcessSteps.First();

            // Update the available steps
            UpdateAvailableSteps();
        }

        /// <summary>
        /// Updates the available steps
        /// </summary>
        private void UpdateAvailableSteps()
        {
            // Update the dump position steps
            UpdateDumpPositionSteps();

            // Update the pick place steps
            UpdatePickPlaceSteps();
        }

        /// <summary>
        /// Updates the dump positino steps
        /// </summary>
        private void UpdateDumpPositionSteps()
        {
            // Update the conditional process steps
            UpdateConditionalProcessSteps(() => Process.Settings.InitialPositionProperties.UseDumpPosition,
                stepAskUserDump, new[] { stepDumnpPositionTeach }, new StepBase[0]);
        }

        /// <summary>
        /// Updates the pick place mode to organize the dual stereo properties
        /// </summary>
        private void UpdatePickPlaceMode()
        {
            // Determine whether the pick and the place use vision
            bool isPickVision = DualStereoConfiguration == DualStereoConfiguration.Pick || DualStereoConfiguration == DualStereoConfiguration.Both;
            bool isPlaceVision = DualStereoConfiguration == DualStereoConfiguration.Place || DualStereoConfiguration == DualStereoConfiguration.Both;

            // Set the dual stereo properties mode
            SetDualStereoPropertiesMode(Process.Settings.PickProperties, isPickVision);
            SetDualStereoPropertiesMode(Process.Settings.PlaceProperties, isPlaceVision);
        }

        /// <summary>
        /// Sets the dual stero properties mode
        /// </summary>
        /// <param name="properties">The properties to set</param>
        /// <param name="isDualStereo">Whether or not this is dual stereo</param>
        private void SetDualStereoPropertiesMode(DualStereoProperties properties, bool isDualStereo)
        {
            if (isDualStereo)
            {
                // Only the vision-only and dual-stereo variants of the same vision kind are
                // swapped here, so the static or pallet choice is kept. Any other mode is left as it
                // is.
                switch (properties.Mode)
                {
                    case DualStereoMode.Static: 
                        properties.Mode = DualStereoMode.StaticDualStereo; 
                        break;

                    case DualStereoMode.StaticPallet: 
                        properties.Mode = DualStereoMode.StaticPalletDualStereo; 
                        break;
                }
            }
            else
            {
                // This is the reverse mapping used when this point no longer uses stereo vision.
                switch (properties.Mode)
                {
                    case DualStereoMode.StaticDualStereo: 
                        properties.Mode = DualStereoMode.Static; 
                        break;

                    case DualStereoMode.StaticPalletDualStereo: 
                        properties.Mode = DualStereoMode.StaticPallet; 
                        break;
                }
            }
        }

        /// <summary>
        /// Updates the pick place steps
        /// </summary>
        private void UpdatePickPlaceSteps()
        {
            // Determine if this is pick vision
            bool isPickVision = DualStereoConfiguration == DualStereoConfiguration.Pick || DualStereoConfiguration == DualStereoConfiguration.Both;

            // The pick vision steps sit directly after the stereo location question and are
            // removed when the pick point does not use vision.
            UpdateConditionalProcessSteps(() => isPickVision,
                stepAskStereoLocation, new StepBase[] { stepPickAskCamera, stepTeachPickPicturePosition, stepAutoAdjustPickSettings, stepPickAcquisitionSettingsAdjust,
                stepPickFiducialProperties, stepPickExecuteFiducialTool, stepPickDualStereoLocate }, new StepBase[0]);
            // The pick static or pallet steps follow the pick approach heights step. The last of
            // them anchors the place vision steps, which keeps the place vision block after the
            // whole pick series.
            var lastPickVisionStep = UpdatePickPlaceProcessSteps(Process.Settings.PickProperties, stepPickApproachHeights, stepTeachStaticPick, stepAskPickPalletDimensions,
                stepTeachPickPalletOrigin, stepTeachPickPalletX, stepTeachPickPalletY, stepTeachPickPalletZ);

            // Determine if this is place vision
            bool isPlaceVision = DualStereoConfiguration == DualStereoConfiguration.Place || DualStereoConfiguration == DualStereoConfiguration.Both;

            // The place vision block is placed after whichever pick step ends the series, so it
            // moves with the static or pallet choice.
            UpdateConditionalProcessSteps(() => isPlaceVision,
                lastPickVisionStep, new StepBase[] { stepPlaceAskCamera, stepTeachPlacePicturePosition, stepAutoAdjustPlaceSettings, stepPlaceAcquisitionSettingsAdjust,
                stepPlaceFiducialProperties, stepPlaceExecuteFiducialTool, stepPlaceDualStereoLocate }, new StepBase[0]);
            // The place static or pallet steps are anchored after the place approach heights step,
            // which stays fixed in the list.
            UpdatePickPlaceProcessSteps(Process.Settings.PlaceProperties, stepPlaceApproachHeights, stepTeachStaticPlace, stepAskPlacePalletDimensions,
                stepTeachPlacePalletOrigin, stepTeachPlacePalletX, stepTeachPlacePalletY, stepTeachPlacePalletZ);
        }

        /// <summary>
        /// Updates when conditional process steps are added or removed given a check and anchor point for where they will live in the steps
        /// </summary>
        /// <param name="checkFunction">Checks whether or not to add the steps to the list or remove from list</param>
        /// <param name="anchorStep">Adds after this step</param>
        /// <param name="positiveSteps">The steps to add when true</param>
        /// <param name="negativeSteps">The steps to add when false</param>
        private void UpdateConditionalProcessSteps(Func<bool> checkFunction, StepBase anchorStep, IEnumerable<StepBase> positiveSteps, IEnumerable<StepBase> negativeSteps)
        {
            // Set whether to add or remove
            bool isPositive = checkFunction();

            // Get the steps to add/remove
            var stepsToRemove = new List<StepBase>();
            var stepsToAdd = new List<StepBase>();
            if (isPositive)
            {
                stepsToRemove.AddRange(negativeSteps);
                stepsToAdd.AddRange(positiveSteps);
            }
            else
            {
                stepsToRemove.AddRange(positiveSteps);
                stepsToAdd.AddRange(negativeSteps);
            }

            // Get the index to add after
            int anchorIndex = ProcessSteps.IndexOf(anchorStep);

            // Remove the steps
            ProcessSteps.RemoveRange(stepsToRemove);

            // Since we are inserting in the same location, the order of inserting will be opposite. So we need to revers the array
            stepsToAdd.Reverse();

            // Add the steps
            foreach (var step in stepsToAdd)
            {
                // Steps already in the list are left where they are, so calling this again with
                // the same result neither duplicates nor reorders them.
                if (!ProcessSteps.Contains(step))
                {
                    // Each insert goes to the same slot just after the anchor, so the earlier
                    // reversal puts the steps back in their given order. For example, with [A, B]
                    // reversed to [B, A], B is inserted first and A then lands in front of it,
                    // giving anchor, A, B.
                    ProcessSteps.Insert(anchorIndex + 1, step);
                }
            }
        }

        /// <summary>
        /// Updates the process steps for the pick/place point
        /// </summary>
        /// <param name="properties">The properties to update for</param>
        /// <param name="anchorStep">The anchor step</param>
        /// <param name="staticStep">The static step</param>
        /// <param name="palletDimensionSteps">The pallet dimension steps</param>
        /// <param name="palletTeachOriginStep">The pallet teach origin step</param>
        /// <param name="palletTeachXStep">The pallet teach x step</param>
        /// <param name="palletTeachYStep">The pallet teach y step</param>
        /// <param name="palletTeachZStep">The pallet teach z step</param>
        /// <returns>Returns the last step in the series</returns>
        private StepBase UpdatePickPlaceProcessSteps(DualStereoProperties properties,
            StepBase anchorStep, StepBase staticStep, StepBase palletDimensionSteps, StepBase palletTeachOriginStep, StepBase palletTeachXStep, StepBase palletTeachYStep, StepBase palletTeachZStep)
        {
            // First figure out the configuration
            bool isStatic = properties.Mode == DualStereoMode.Static || properties.Mode == DualStereoMode.StaticDualStereo;

            // Based on if this is static, add or remove based on it
            var stepsToRemove = new List<StepBase>();
            var stepsToInsert = new List<StepBase>();
            if (isStatic)
            {
                // Configuration to static
                stepsToRemove.Add(palletDimensionSteps);
                stepsToRemove.Add(palletTeachOriginStep);
                stepsToRemove.Add(palletTeachXStep);
                stepsToRemove.Add(palletTeachYStep);
                stepsToRemove.Add(palletTeachZStep);
                stepsToInsert.Add(staticStep);
            }
            else
            {
                // Configuration to pallet
                stepsToRemove.Add(staticStep);
                stepsToInsert.Add(palletDimensionSteps);
                stepsToInsert.Add(palletTeachOriginStep);
                stepsToInsert.Add(palletTeachXStep);

                // Layout of pallet will determine the ymz
                switch(properties.PalletProperties.Mode)
                {
                    case PalletMode.OriginXY:
                        stepsToInsert.Add(palletTeachYStep);
                        stepsToRemove.Add(palletTeachZStep);
                        break;

                    case PalletMode.OriginXYZ:
                        stepsToInsert.Add(palletTeachYStep);
                        stepsToInsert.Add(palletTeachZStep);
                        break;

                    default:
                        stepsToRemove.Add(palletTeachYStep);
                        stepsToRemove.Add(palletTeachZStep);
                        break;
                }
            }

            // Get the index to add after
            int anchorIndex = ProcessSteps.IndexOf(anchorStep);

            // Remove the steps
            ProcessSteps.RemoveRange(stepsToRemove);

            // Add the steps
            foreach (var step in stepsToInsert)
            {
                if (!ProcessSteps.Contains(step))
                {
                    ProcessSteps.Insert(anchorIndex + 1, step);
                }
                // The anchor advances even when the step was already present, so each following
                // step lands after its predecessor rather than before it. For example, if origin
                // is already listed, X is still placed after origin.
                anchorIndex++;
            }

            // Return the last step
            return stepsToInsert.Last();
        }

        /// <summary>
        /// Checks if the cancelauto settings command can be executed
        /// </summary>
        /// <returns>Returns true if it can be executed, false otherwise</returns>
        private bool CanCancelAutoSettings()
        {
            // Both commands are checked because one cancel command serves the pick and the place
            // auto settings.
            return PickAutoSetSettingsCommand.IsRunning || PlaceAutoSetSettingsCommand.IsRunning;
        }

        /// <summary>
        /// Execute the cancel auto settings command
        /// </summary>
        private void OnCancelAutoSettings()
        {
            visionEngineClientService.CancelAutoSettings();
        }

        /// <summary>
        /// Executed when an acquistion 'auto-settings' occurs
        /// </summary>
        /// <param name="visionProperty">The vision property used to configure the acquisition tool</param>
        /// <param name="toolProperty">The tool property that was changed</param>
        private void OnAcquisitionSettingUpdated(DualStereoVisionProperties visionProperty, VisionToolInstanceProperty toolProperty)
        {
            // Update exposure
            if (string.Compare(toolProperty.PropertyName, "exposure", true) == 0)
            {
                visionProperty.Exposure = toolProperty.CurrentValueAsInt32;
            }

            // Update brightness
            if (string.Compare(toolProperty.PropertyName, "brightness", true) == 0)
            {
                visionProperty.Brightness = toolProperty.CurrentValueAsInt32;
            }

            // Update gain
            if (string.Compare(toolProperty.PropertyName, "gain", true) == 0)
            {
                visionProperty.Gain = toolProperty.CurrentValueAsInt32;
            }

            // Update contrast
            if (string.Compare(toolProperty.PropertyName, "contrast", true) == 0)
            {
                visionProperty.Contrast = toolProperty.CurrentValueAsInt32;
            }
        }

        /// <summary>
        /// Executed when any of the settings change
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The arguments of the event</param>
        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // "Mode" may come from the pick or the place properties, so both sides are recomputed.
            if (e.PropertyName == "Mode")
            {
                UpdatePickPlaceSteps();
            }

            // Only the dump step visibility depends on this setting.
            if (e.PropertyName == "UseDumpPosition")
            {
                // Update the dump position steps
                UpdateDumpPositionSteps();
            }
        }

        /// <summary>
        /// Executed when the auto settings command changes
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The argument</param>
        private void AutoSetSettingsCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Monitor the running state change
            if (e.PropertyName == "IsRunning")
            {
                // Refresh all basic resources UI
                BeginInvoke(UpdateCommandStates);
            }
        }

        /// <summary>
        /// Executed when the veiw engine client service changes
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The argument</param>
        private void VisionEngineClientService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Monitor the running state change
            if (e.PropertyName == "IsRunning")
            {
                // Refresh all basic resources UI
                BeginInvoke(UpdateCommandStates);
            }
        }

        /// <summary>
        /// Disposes of this object
        /// </summary>
        /// <param name="disposing">Whether or not this is disposing</param>
        protected override void Dispose(bool disposing)
        {
            // Unmonitor the vesion engine client service
            visionEngineClientService.PropertyChanged -= VisionEngineClientService_PropertyChanged;

            // Check if anything is runnign
            if (PickAutoSetSettingsCommand.IsRunning || PlaceAutoSetSettingsCommand.IsRunning)
            {
                // Cancel all of it
                CancelAutoSettingsCommand.Execute();
            }

            // Dispose of the process
            Process.Dispose();

            // Base dispose
            base.Dispose(disposing);
        }

        /// <summary>
        /// Updates any command states
        /// </summary>
        private void UpdateCommandStates()
        {
            // All three are refreshed together because the cancel command's state depends on both
            // auto settings commands.
            PickAutoSetSettingsCommand.RaiseCanExecuteChanged();
            PlaceAutoSetSettingsCommand.RaiseCanExecuteChanged();
            CancelAutoSettingsCommand.RaiseCanExecuteChanged();
        }
    }
}

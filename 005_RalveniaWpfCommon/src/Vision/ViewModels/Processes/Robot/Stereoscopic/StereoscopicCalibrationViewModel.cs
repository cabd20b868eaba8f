/*
 * Builds and drives the stereoscopic calibration wizard. The constructor creates the calibration
 * process and gives it a WPF dispatcher, initializes it, and loads saved settings. It then stamps
 * the client version, routes process errors to DisplayError, builds the nine steps, and applies
 * any camera-specific default picture position. GetNextStep adds one side effect to normal
 * navigation: it starts default vision project generation when leaving the vision tool step with
 * the default process chosen. Dispose saves the settings, restores the default vision project, and
 * then disposes the process.
 */
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Processes.Vision;
using Ralvenia.Common.Communication.Processes.Vision.Stereoscopic;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Steps;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Stereoscopic.Steps;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Services.StereoRobotInfo;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Stereoscopic
{
    /// <summary>
    /// The base receives robotCommService.Helper in addition to the shared language, log and
    /// notification services.
    /// </summary>
    class StereoscopicCalibrationViewModel : UIRobotProcess
    {
        private readonly ILogService logService;
        private readonly ILanguageService languageService;
        private readonly ISettingsService settingsService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IRobotVisionCalibrationService robotCommService;
        private readonly IStereoCalibrationRobotInfoResolver stereoCalibrationRobotInfoResolver;
        /// <summary>
        /// Created in the constructor and disposed in Dispose, so this view model owns it for its
        /// whole lifetime.
        /// </summary>
        private readonly Ralvenia.Common.Communication.Processes.Vision.Stereoscopic.StereoscopicCalibrationProcess process;

        /// <summary>
        /// These two steps are kept as fields so GetNextStep can recognise the move between them by
        /// reference.
        /// </summary>
        private StepBase selectVisionToolStep = null;
        private StepBase selectOptionsStep = null;

        public Ralvenia.Common.Communication.Processes.Vision.Stereoscopic.StereoscopicCalibrationProcess Process
        {
            get
            {
                return this.process;
            }
        }

        public StereoscopicCalibrationViewModel(ILanguageService languageService, ILogService logService, INotificationService notificationService,
                                                ISettingsService settingsService, IVisionEngineClientService communicationService, IRobotVisionCalibrationService robotCommService, IStereoCalibrationVersionService stereoCalibrationVersionService,
                                                IStereoCalibrationRobotInfoResolver stereoCalibrationRobotInfoResolver, RemoteCamera camera) :
                                                base(languageService, logService, notificationService, robotCommService.Helper)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.settingsService = settingsService;
            this.communicationService = communicationService;
            this.robotCommService = robotCommService;
            this.stereoCalibrationRobotInfoResolver = stereoCalibrationRobotInfoResolver;

            // Create the process and load the settings.
            this.process = new StereoscopicCalibrationProcess(languageService, logService, this.communicationService, this.robotCommService, stereoCalibrationVersionService, camera, stereoCalibrationRobotInfoResolver.GetDefaultTwistAngle);
            this.process.Dispatcher = new WpfProcessDispatcher();
            this.process.Initialize();
            // Settings are read from settingsService here and written back to it in Dispose.
            this.process.Settings.Load(this.settingsService);
            // Set after Load, so the running assembly's file version always replaces any saved
            // value.
            this.process.Settings.ClientVersionNumber = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

            // Wireup error handling.
            this.process.ErrorDetected += (ex) => { this.DisplayError(ex); };

            // InitializeSteps reads the camera number from the settings, so it runs after they are
            // loaded.
            this.InitializeSteps();
            // Runs after Load, so a default supplied by the resolver replaces any loaded picture
            // position.
            this.InitializeDefaultPicturePosition();
        }

        private void InitializeSteps()
        {
            // The camera number selects the setup image and the optional setup detail lines.
            int cameraNumber = this.Process.Settings.Camera.CameraNumber;

            // Display the setup image.
            var stepSetup = new StepSetup(this.languageService, this.logService);
            stepSetup.ImageName = this.stereoCalibrationRobotInfoResolver.GetImage(cameraNumber);
            string[] setupDetails;
            // The resolver's return value decides whether details are used; the array is assigned
            // only when it is true, otherwise StepSetup keeps its empty array.
            stepSetup.UseSetupDetails = this.stereoCalibrationRobotInfoResolver.GetSetupDetails(cameraNumber, out setupDetails);
            if (stepSetup.UseSetupDetails)
                stepSetup.SetupDetails = setupDetails;

            // Connect to the robot
            var stepRobotConnect = new StepRobotConnect<StereoscopicCalibrationSettings>(this.languageService, this.logService, this.process, this.NextStepCommand);
            // Allows going back from the connect step to the setup page.
            stepRobotConnect.IsPreviousAvailable = true;

            this.selectVisionToolStep = new StepSelectStereoVisionTool(this.languageService, this.logService, this.Process.Settings);
            this.selectOptionsStep = new StepSelectStereoscopicOptions(this.languageService, this.logService, this.Process);

            var stepTeachPicturePosition = new StepTeachPicturePosition(this.languageService, this.logService, this.robotCommService, this.Process.Settings);

            // Configure the capture settings.
            var stepAutoSet = new StepAutoSetAcquisitionSettings(this.languageService, this.logService, this.process.AutoSetAcquisitionSettingsCommand);
            // Gets the same settings object as the other steps, so it uses whichever acquisition
            // tool those settings currently hold.
            var stepAdjustCapture = new StepAdjustAcquisitionSettings(this.languageService, this.logService, this.communicationService, this.Process.Settings);

            // Run the automatic calibration.
            var stepAutomaticCalibration = new StepAutomaticStereoscopicCalibration(this.languageService, this.logService, this.Process);

            // Show the completion page.
            var stepComplete = new StepComplete(this.languageService, this.logService);

            // Change the details in picture position and completion steps for the stereoscopic process.
            stepTeachPicturePosition.Details = Translate("PV_Step_TeachPicturePosition_StereoscopicDetails");
            // Replaces the texts set by the step constructors with the stereoscopic wording.
            stepComplete.Details = Translate("PV_Step_Complete_StereoscopicDetails");

            // The order of these adds is the wizard order: setup, connect, tool, options, teach
            // picture position, auto-set, adjust, calibration, complete.
            this.ProcessSteps.Add(stepSetup);
            this.ProcessSteps.Add(stepRobotConnect);
            this.ProcessSteps.Add(this.selectVisionToolStep);
            this.ProcessSteps.Add(this.selectOptionsStep);
            this.ProcessSteps.Add(stepTeachPicturePosition);
            this.ProcessSteps.Add(stepAutoSet);
            this.ProcessSteps.Add(stepAdjustCapture);
            this.ProcessSteps.Add(stepAutomaticCalibration);
            this.ProcessSteps.Add(stepComplete);

            // The wizard always starts at the setup page.
            this.CurrentStep = this.ProcessSteps.First();
        }

        protected override StepBase GetNextStep()
        {
            StepBase current = this.CurrentStep;

            // The base class picks the next step; this override only adds a side effect.
            StepBase next = base.GetNextStep();

            // For example, pressing Next on the vision tool step with UseDefaultVisionProcess true
            // runs the generate command, which the options step watches for IsConfiguring.
            if (current == this.selectVisionToolStep && next == this.selectOptionsStep)
            {
                if (this.Process.Settings.UseDefaultVisionProcess)
                    this.Process.GenerateDefaultVisionProjectCommand.Execute(null);
            }

            // The step is returned unchanged whether or not generation was started.
            return next;
        }

        private void InitializeDefaultPicturePosition()
        {
            int cameraNumber = this.Process.Settings.Camera.CameraNumber;

            GplTransform transform;
            GplTransform tool;
            // When the resolver returns false, the picture position settings are left as loaded.
            if (this.stereoCalibrationRobotInfoResolver.GetDefaultCartesianPicturePosition(cameraNumber, out transform, out tool))
            {
                // The tool transform is stored separately from the location built from the picture
                // transform.
                this.Process.Settings.PicturePosition = new GplLocation(transform);
                this.Process.Settings.PicturePositionWithTool = tool;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Save the settings.
            this.process.Settings.Save(this.settingsService);

            // Reset to default process to ensure that the vision engine is left in a safe state.
            this.process.RestoreDefaultVisionProjectCommand.Execute(null);

            // Disposed only after its settings are saved and its restore command has run.
            this.process.Dispose();

            base.Dispose(disposing);
        }
    }
}

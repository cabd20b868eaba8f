/*
 * Runs an eight-step robot wizard that locates a vision target. The constructor builds a
 * LocateTargetProcess from the services, the project data and the camera, and gives it a WPF
 * dispatcher. It initializes the process and loads its settings before registering the steps. The
 * process settings are also exposed through IHasVisionProcessSettings. Errors are routed to
 * DisplayError. Unlike the classifier wizard, no handler advances the wizard from a process
 * property. Dispose saves the settings before disposing the process and then the base.
 */
using System.Collections.Generic;
using System.Linq;

using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Processes.Vision;
using Ralvenia.Common.Communication.Processes.Vision.LocateTarget;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Locate.Steps;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Steps;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Locate
{
    internal class LocateCalibrationViewModel : UIRobotProcess, IHasVisionProcessSettings
    {
        private readonly ILogService logService;
        private readonly ILanguageService languageService;
        private readonly ISettingsService settingsService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IRobotVisionCalibrationService robotCommService;

        /// <summary>
        /// Locate process owned by this view model and disposed in Dispose.
        /// </summary>
        private readonly LocateTargetProcess process;

        public LocateTargetProcess Process => process;

        /// <summary>
        /// Explicit interface member, so it is reachable only through IHasVisionProcessSettings.
        /// The process's LocateTargetSettings are returned as VisionLocationSettings.
        /// </summary>
        VisionLocationSettings IHasVisionProcessSettings.VisionSettings => Process.Settings;

        public LocateCalibrationViewModel(
            ILanguageService languageService,
            ILogService logService,
            INotificationService notificationService,
            ISettingsService settingsService,
            IVisionEngineClientService communicationService,
            IRobotVisionCalibrationService robotCommService,
            IEnumerable<GplProjectData> projectData,
            RemoteCamera camera)
            : base(languageService, logService, notificationService, robotCommService.Helper)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.settingsService = settingsService;
            this.communicationService = communicationService;
            this.robotCommService = robotCommService;

            // The dispatcher is set before Initialize and settings are loaded after it, the same
            // order as in the classifier wizard.
            process = new LocateTargetProcess(languageService, logService, communicationService, robotCommService, projectData, camera);
            Process.Dispatcher = new WpfProcessDispatcher();
            Process.Initialize();
            Process.Settings.Load(settingsService);

            // Process errors are shown through the base class's DisplayError.
            Process.ErrorDetected += ex => DisplayError(ex);

            InitializeSteps();
        }

        private void InitializeSteps()
        {
            // Gets NextStepCommand so the first time the controller is seen connected the wizard
            // moves on by itself.
            StepRobotConnect<LocateTargetSettings> stepRobotConnect = new StepRobotConnect<LocateTargetSettings>(languageService, logService, Process, NextStepCommand);
            // The options, tool and picture-position steps all edit the same Settings instance the
            // process uses.
            StepSelectLocateOptions stepSelectLocateOptions = new StepSelectLocateOptions(languageService, logService, Process.Settings);
            StepSelectVisionTool stepSelectVisionTool = new StepSelectVisionTool(languageService, logService, Process.Settings);
            StepTeachPicturePosition stepTeachPicturePosition = new StepTeachPicturePosition(languageService, logService, robotCommService, Process.Settings);
            // This step receives only the process's auto-set command, not the process itself.
            StepAutoSetAcquisitionSettings stepAutoSetAcquisitionSettings = new StepAutoSetAcquisitionSettings(languageService, logService, Process.AutoSetAcquisitionSettingsCommand);
            StepAdjustAcquisitionSettings stepAdjustAcquisitionSettings = new StepAdjustAcquisitionSettings(languageService, logService, communicationService, Process.Settings);
            // Watches the process's AutoLocateCommand to decide when navigation is allowed.
            StepAutomaticLocation stepAutomaticLocation = new StepAutomaticLocation(languageService, logService, Process);
            StepLocateComplete stepLocateComplete = new StepLocateComplete(languageService, logService);

            // The wizard shows the steps in the order they are added here.
            ProcessSteps.Add(stepRobotConnect);
            ProcessSteps.Add(stepSelectLocateOptions);
            ProcessSteps.Add(stepSelectVisionTool);
            ProcessSteps.Add(stepTeachPicturePosition);
            ProcessSteps.Add(stepAutoSetAcquisitionSettings);
            ProcessSteps.Add(stepAdjustAcquisitionSettings);
            ProcessSteps.Add(stepAutomaticLocation);
            ProcessSteps.Add(stepLocateComplete);

            CurrentStep = ProcessSteps.First();
        }

        /// <summary>
        /// Saves settings even when disposing is false. The save is placed before Process.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Process.Settings.Save(settingsService);
            Process.Dispose();

            base.Dispose(disposing);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Processes.Vision;
using Ralvenia.Common.Communication.Processes.Vision.AutoTeach;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.AutoTeach.Steps;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Steps;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.AutoTeach
{
    /// <summary>
    /// Wizard that connects to the robot, picks the location array to fill and the vision tool,
    /// teaches the picture position, then finds every slot of the pallet location and writes them
    /// into the array; settings persist across sessions through the settings service.
    /// </summary>
    internal class AutoTeachViewModel : UIRobotProcess, IHasVisionProcessSettings
    {
        private readonly ILogService logService;
        private readonly ILanguageService languageService;
        private readonly ISettingsService settingsService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IRobotVisionCalibrationService robotCommService;

        private readonly AutoTeachProcess process;

        public AutoTeachProcess Process => process;

        VisionLocationSettings IHasVisionProcessSettings.VisionSettings => Process.Settings;

        public AutoTeachViewModel(
            ILanguageService languageService,
            ILogService logService,
            INotificationService notificationService,
            ISettingsService settingsService,
            IVisionEngineClientService communicationService,
            IRobotVisionCalibrationService robotCommService,
            LocationData palletLocation,
            IEnumerable<GplProjectData> projectData,
            RemoteCamera camera)
            : base(languageService, logService, notificationService, robotCommService.Helper)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.settingsService = settingsService;
            this.communicationService = communicationService;
            this.robotCommService = robotCommService;

            // As in the other vision wizards, the process gets its dispatcher before Initialize
            // and its saved settings before the steps read them.
            process = new AutoTeachProcess(languageService, logService, communicationService, robotCommService, palletLocation, projectData, camera);
            Process.Dispatcher = new WpfProcessDispatcher();
            Process.Initialize();
            Process.Settings.Load(settingsService);

            // Errors raised by the process are shown by this wizard.
            Process.ErrorDetected += ex => DisplayError(ex);

            // The steps are built after the settings load because several of them are handed
            // Process.Settings.
            InitializeSteps();
        }

        private void InitializeSteps()
        {
            // This is the only step given the wizard's NextStepCommand.
            StepRobotConnect<AutoTeachSettings> stepRobotConnect = new StepRobotConnect<AutoTeachSettings>(languageService, logService, Process, NextStepCommand);
            StepSelectAutoTeachOptions stepSelectAutoTeachOptions = new StepSelectAutoTeachOptions(languageService, logService);
            StepSelectVisionTool stepSelectVisionTool = new StepSelectVisionTool(languageService, logService, Process.Settings);
            StepTeachPicturePosition stepTeachPicturePosition = new StepTeachPicturePosition(languageService, logService, robotCommService, Process.Settings);
            StepAutoSetAcquisitionSettings stepAutoSetAcquisitionSettings = new StepAutoSetAcquisitionSettings(languageService, logService, Process.AutoSetAcquisitionSettingsCommand);
            StepAdjustAcquisitionSettings stepAdjustAcquisitionSettings = new StepAdjustAcquisitionSettings(languageService, logService, communicationService, Process.Settings);
            // The last page runs the auto teach and writes the found slots into the array.
            StepComplete stepComplete = new StepComplete(languageService, logService);

            // The order of these Add calls is the page order of the wizard. Reordering them
            // changes the sequence the operator sees.
            ProcessSteps.Add(stepRobotConnect);
            ProcessSteps.Add(stepSelectAutoTeachOptions);
            ProcessSteps.Add(stepSelectVisionTool);
            ProcessSteps.Add(stepTeachPicturePosition);
            ProcessSteps.Add(stepAutoSetAcquisitionSettings);
            ProcessSteps.Add(stepAdjustAcquisitionSettings);
            ProcessSteps.Add(stepComplete);

            // The wizard always opens on robot connection.
            CurrentStep = ProcessSteps.First();
        }

        protected override void Dispose(bool disposing)
        {
            // Settings are saved while the process is still alive, before it is disposed. This
            // happens on every Dispose call, whatever the value of disposing.
            Process.Settings.Save(settingsService);
            Process.Dispose();

            base.Dispose(disposing);
        }
    }
}

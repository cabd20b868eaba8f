/*
 * Runs a wizard that teaches or tests a robot offset against a vision location, on top of a
 * TeachOffsetProcess that the view model builds and owns. The constructor creates the process and
 * loads its settings. It then builds the step list: seven shared setup steps, followed by either
 * the teach tail or the test tail, chosen by Settings.IsTeach. A later change to IsTeach or IsTest
 * queues a swap of that tail. GetNextStep loops from the continue-testing question back to the
 * picture-position step. Dispose saves the settings before disposing the process.
 */
using System.Collections.Generic;
using System.Linq;

using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Teach.Steps;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Steps;
using Ralvenia.Common.Communication.Processes;
using Ralvenia.Common.Communication.Processes.Vision;
using Ralvenia.Common.Communication.Processes.Vision.TeachOffset;
using Ralvenia.Common.Communication.Managers;
using Ralvenia.Common.Communication.Managers.Projects;

using System;
using System.ComponentModel;
using System.Windows;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Teach
{
    class OffsetTeachCalibrationViewModel : UIRobotProcess, IHasVisionProcessSettings
    {
        private readonly ILogService logService;
        private readonly ILanguageService languageService;
        private readonly ISettingsService settingsService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IRobotVisionCalibrationService robotCommService;

        /// <summary>
        /// The two tail sequences. Only one of them sits in ProcessSteps at a time. The
        /// approach-target, move-offset and complete step instances belong to both lists.
        /// </summary>
        private readonly List<StepBase> teachSteps;
        private readonly List<StepBase> testSteps;
        private readonly TeachOffsetProcess process;
        /// <summary>
        /// Records which tail is currently in ProcessSteps. UpdateCalibrationSteps compares it with
        /// the settings so that a second notification for the same switch changes nothing, for
        /// example IsTeach and IsTest both reporting one toggle.
        /// </summary>
        private bool isTeachModeSelected;

        /// <summary>
        /// Kept as fields because GetNextStep compares the current step with stepAskContinueTesting
        /// and jumps back to stepTeachPicturePosition.
        /// </summary>
        private StepTeachPicturePosition stepTeachPicturePosition;
        private StepAskContinueTesting stepAskContinueTesting;

        public TeachOffsetProcess Process
        {
            get { return process; }
        }
        /// <summary>
        /// Exposes the process settings through the interface. The same settings object is also
        /// handed to several steps, so all of them observe one instance.
        /// </summary>
        VisionLocationSettings IHasVisionProcessSettings.VisionSettings
        {
            get { return Process.Settings; }
        }

        /// <summary>
        /// Settings are loaded before InitializeSteps because the choice of tail reads IsTeach.
        /// </summary>
        public OffsetTeachCalibrationViewModel(ILanguageService languageService, ILogService logService, INotificationService notificationService, ISettingsService settingsService,
            IVisionEngineClientService communicationService, IRobotVisionCalibrationService robotCommService, IEnumerable<GplProjectData> projectData, RemoteCamera camera)
            : base(languageService, logService, notificationService, robotCommService.Helper)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.settingsService = settingsService;
            this.communicationService = communicationService;
            this.robotCommService = robotCommService;

            teachSteps = new List<StepBase>();
            testSteps = new List<StepBase>();

            process = new TeachOffsetProcess(languageService, logService, communicationService, robotCommService, projectData, camera);
            Process.Dispatcher = new WpfProcessDispatcher();
            Process.Initialize();
            Process.Settings.Load(settingsService);
            // Exceptions reported by the process are shown to the user through DisplayError.
            Process.ErrorDetected += new Action<Exception>((ex) =>
            {
                DisplayError(ex);
            });
            InitializeSteps();
            // Subscribed only after InitializeSteps has set isTeachModeSelected, so any later mode
            // change is measured against the tail actually in place.
            Process.Settings.PropertyChanged += Settings_PropertyChanged;
        }
        /// <summary>
        /// Builds every step once, then fills ProcessSteps. The setup steps come first and the
        /// mode-specific tail follows. The tail lists keep references to all their steps so that
        /// switching modes can remove and re-append them.
        /// </summary>
        private void InitializeSteps()
        {
            var stepRobotConnect = new StepRobotConnect<TeachOffsetSettings>(languageService, logService, Process, NextStepCommand);
            var stepTeachOptions = new StepSelectOffsetTeachOptions(languageService, logService, Process.Settings);
            var stepSelectTool = new StepSelectVisionTool(languageService, logService, Process.Settings);
            stepTeachPicturePosition = new StepTeachPicturePosition(languageService, logService, robotCommService, Process.Settings);
            var stepAutoSettings = new StepAutoSetAcquisitionSettings(languageService, logService, Process.AutoSetAcquisitionSettingsCommand);
            var stepAdjustAcquisitionSettings = new StepAdjustAcquisitionSettings(languageService, logService, communicationService, Process.Settings);
            var stepTeachPosition = new StepAutomaticTeachLocation(languageService, logService, Process);

            var stepAlignPick = new StepAlignRobotToPick(languageService, logService, Process);
            var stepMoveOffset = new StepMovePicturePosition(languageService, logService, robotCommService, Process.Settings, false);
            var stepMoveTarget = new StepMoveToTargetPosition(languageService, logService);
            var stepApproachTarget = new StepApproachTargetPosition(languageService, logService);
            stepAskContinueTesting = new StepAskContinueTesting(languageService, logService);
            var stepComplete = new StepOffsetTeachComplete(languageService, logService);
            
            //  Initialize Calibration State list if steps
            ProcessSteps.Add(stepRobotConnect);
            ProcessSteps.Add(stepTeachOptions);
            ProcessSteps.Add(stepSelectTool);
            ProcessSteps.Add(stepTeachPicturePosition);
            ProcessSteps.Add(stepAutoSettings);
            ProcessSteps.Add(stepAdjustAcquisitionSettings);
            ProcessSteps.Add(stepTeachPosition);

            teachSteps.Add(stepAlignPick);
            teachSteps.Add(stepApproachTarget);
            teachSteps.Add(stepMoveOffset);
            teachSteps.Add(stepComplete);

            testSteps.Add(stepMoveTarget);
            testSteps.Add(stepApproachTarget);
            testSteps.Add(stepMoveOffset);
            testSteps.Add(stepAskContinueTesting);
            testSteps.Add(stepComplete);

            // The teach tail is align pick, approach, move offset, complete. The test tail is move
            // to target, approach, move offset, ask to continue, complete.
            if (Process.Settings.IsTeach)
                ProcessSteps.AddRange(teachSteps);
            else
                ProcessSteps.AddRange(testSteps);

            isTeachModeSelected = Process.Settings.IsTeach;
            // The wizard always starts at the robot-connect step.
            CurrentStep = ProcessSteps.First();
        }
        /// <summary>
        /// Swaps the tail when the mode really changed. Example: switching from test to teach
        /// removes the five test steps, which includes the three shared ones. It then appends the
        /// four teach steps, so the shared steps come back in teach order after the align-pick
        /// step.
        /// </summary>
        private void UpdateCalibrationSteps()
        {
            if (isTeachModeSelected == Process.Settings.IsTeach)
                return;

            isTeachModeSelected = Process.Settings.IsTeach;
            var removeCols = isTeachModeSelected ? testSteps : teachSteps;
            var addCols = isTeachModeSelected ? teachSteps : testSteps;

            ProcessSteps.RemoveRange(removeCols);
            ProcessSteps.AddRange(addCols);
        }
        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The swap is queued with BeginInvoke rather than run inside the settings
            // notification, so ProcessSteps is modified later through the step's own dispatching.
            if (e.PropertyName == nameof(TeachOffsetSettings.IsTeach) || e.PropertyName == nameof(TeachOffsetSettings.IsTest))
                BeginInvoke(new Action(() =>
                {
                    UpdateCalibrationSteps();
                }));
        }
        /// <summary>
        /// In the test tail, once the user answers the continue question with ContinueTesting set,
        /// Next returns to the picture-position step instead of completing. Otherwise the base
        /// order applies.
        /// </summary>
        protected override StepBase GetNextStep()
        {
            if (CurrentStep == stepAskContinueTesting && Process.Settings.ContinueTesting)
                return stepTeachPicturePosition;

            return base.GetNextStep();
        }
        /// <summary>
        /// The settings are saved before the process is disposed. The base class is disposed last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            foreach (var step in teachSteps)
                step.Dispose();
            teachSteps.Clear();

            foreach (var step in testSteps)
                step.Dispose();
            testSteps.Clear();

            Process.Settings.Save(settingsService);
            Process.Dispose();
            base.Dispose(disposing);
        }
    }
}

/*
 * Runs a nine-step robot wizard for classifier training. The constructor builds a
 * ClassifierTrainProcess from the injected services, camera and model. It then gives the process a
 * WPF dispatcher, initializes it, loads its settings and attaches a ClassifierImageReader before
 * building the steps. Process errors go to DisplayError, and any IsComplete change notification
 * from the process advances the wizard through NextStepCommand. Dispose saves the process
 * settings, disposes the process, then disposes the base.
 */
using System.Linq;

using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Processes.Vision;
using Ralvenia.Common.Communication.Processes.Vision.Classification;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Classifier.Steps;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Steps;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Classifier
{
    internal class ClassifierCalibrationViewModel : UIRobotProcess
    {
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly ISettingsService settingsService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IRobotVisionCalibrationService robotCommService;

        /// <summary>
        /// Training process created and owned by this view model; it is disposed in Dispose, and
        /// several steps receive it directly.
        /// </summary>
        private readonly ClassifierTrainProcess classifierTrainProcess;

        public ClassifierTrainProcess Process => classifierTrainProcess;

        public ClassifierCalibrationViewModel(
            ILanguageService languageService,
            ILogService logService,
            INotificationService notificationService,
            ISettingsService settingsService,
            IVisionEngineClientService communicationService,
            IRobotVisionCalibrationService robotCommService,
            RemoteCamera camera,
            ClassifierModelInformation model)
            : base(languageService, logService, notificationService, robotCommService.Helper)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.settingsService = settingsService;
            this.communicationService = communicationService;
            this.robotCommService = robotCommService;

            // The dispatcher is assigned before Initialize, and settings are loaded only after
            // Initialize, so the process is set up before its saved settings are applied.
            classifierTrainProcess = new ClassifierTrainProcess(languageService, logService, communicationService, robotCommService, camera, model);
            Process.Dispatcher = new WpfProcessDispatcher();
            Process.Initialize();
            Process.Settings.Load(settingsService);
            // The reader is attached after Load, on the Settings instance that exists once loading
            // is done.
            Process.Settings.ImageReader = new ClassifierImageReader();

            // Errors from the process surface through the base class's DisplayError.
            Process.ErrorDetected += ex => DisplayError(ex);
            // Lets the process move the wizard forward on its own when training finishes.
            Process.PropertyChanged += ClassifierTrainProcess_PropertyChanged;

            InitializeSteps();
        }

        private void InitializeSteps()
        {
            // Receives NextStepCommand so it can advance the wizard once, the first time the
            // controller is seen connected.
            StepRobotConnect<ClassifierTrainSettings> stepRobotConnect = new StepRobotConnect<ClassifierTrainSettings>(languageService, logService, Process, NextStepCommand);
            // These steps share the same Settings instance, so a value set in one step is seen by
            // the others and by the process.
            StepSelectVisionTool stepSelectVisionTool = new StepSelectVisionTool(languageService, logService, Process.Settings);
            StepTeachPicturePosition stepTeachPicturePosition = new StepTeachPicturePosition(languageService, logService, robotCommService, Process.Settings);
            StepAdjustAcquisitionSettings stepAdjustAcquisitionSettings = new StepAdjustAcquisitionSettings(languageService, logService, communicationService, Process.Settings);
            // The region, sample and solve steps take the whole training process rather than only
            // its settings.
            StepSelectRegionOfInterest stepSelectRoi = new StepSelectRegionOfInterest(languageService, logService, communicationService, classifierTrainProcess);
            StepSelectClassifierOptions stepSelectClassifierOptions = new StepSelectClassifierOptions(languageService, logService);
            StepAddClassifierSample stepAddClassifierSample = new StepAddClassifierSample(languageService, logService, classifierTrainProcess);
            StepClassifierSolve stepClassifierSolve = new StepClassifierSolve(languageService, logService, classifierTrainProcess);
            // The last step blocks going back, so a finished run cannot be reopened from the
            // wizard.
            StepComplete stepComplete = new StepComplete(languageService, logService)
            {
                Details = Translate("PV_Step_Complete_ClassifierCalibrationViewModelDetails"),
                IsPreviousAvailable = false
            };

            // The order of these additions is the order in which the wizard shows the steps.
            ProcessSteps.Add(stepRobotConnect);
            ProcessSteps.Add(stepSelectVisionTool);
            ProcessSteps.Add(stepTeachPicturePosition);
            ProcessSteps.Add(stepAdjustAcquisitionSettings);
            ProcessSteps.Add(stepSelectRoi);
            ProcessSteps.Add(stepSelectClassifierOptions);
            ProcessSteps.Add(stepAddClassifierSample);
            ProcessSteps.Add(stepClassifierSolve);
            ProcessSteps.Add(stepComplete);

            // The wizard starts at the first registered step.
            CurrentStep = ProcessSteps.First();
        }

        /// <summary>
        /// Runs whatever the value of disposing. Saving comes before Process.Dispose so the
        /// settings are written while the process is still intact.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Process.Settings.Save(settingsService);
            Process.Dispose();

            base.Dispose(disposing);
        }

        private void ClassifierTrainProcess_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Matches only the property name, so a notification for IsComplete executes
            // NextStepCommand whatever the new value is.
            if (e.PropertyName == nameof(ClassifierTrainProcess.IsComplete))
                NextStepCommand.Execute();
        }
    }
}

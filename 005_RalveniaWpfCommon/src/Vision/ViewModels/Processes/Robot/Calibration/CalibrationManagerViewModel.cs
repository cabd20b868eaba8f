/*
 * Hosts the calibration manager as a UI process with a single step. The constructor builds the
 * underlying CalibrationManagerProcess, gives it a WPF dispatcher, initializes it and loads its
 * settings from the settings service. It then routes the process's error event to DisplayError,
 * adds the one view step and makes that step current. Dispose reverses this by saving the settings
 * through the same service before disposing the process and then the base.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Processes.Vision.Calibration;
using Ralvenia.Common.Communication.Processes.Vision.Classification;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Calibration.Steps;
using System.Linq;
using System.Windows;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Calibration
{
    /// <summary>
    /// Manages the configuration of calibrations
    /// </summary>
    internal class CalibrationManagerViewModel : UIProcess
    {
        public CalibrationManagerProcess Process => process;
        private readonly ILogService logService;
        private readonly ILanguageService languageService;
        private readonly ISettingsService settingsService;
        private readonly CalibrationManagerProcess process;

        public CalibrationManagerViewModel(ILanguageService languageService, ILogService logService, INotificationService notificationService, 
            ISettingsService settingsService, IVisionEngineClientService communicationService, ControllerHelper controllerHelper) : base(languageService, logService, notificationService)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.settingsService = settingsService;

            process = new CalibrationManagerProcess(languageService, logService, controllerHelper, communicationService);
            process.Dispatcher = new WpfProcessDispatcher();
            process.Initialize();
            process.Settings.Load(settingsService);

            // The handler is attached after Initialize and Load, so errors raised by the process
            // during those calls are not routed through it.
            process.ErrorDetected += (ex) => DisplayError(ex);
            // initialize process steps
            InitializeSteps();
        }

        private void InitializeSteps()
        {
            // Initialize all process steps here
            StepViewCalibrations stepViewCalibrations = new StepViewCalibrations(languageService, logService);
            ProcessSteps.Add(stepViewCalibrations);

            // First() throws on an empty list; the step added just above keeps the list non-empty.
            CurrentStep = ProcessSteps.First();
        }

        protected override void Dispose(bool disposing)
        {
            // Saving comes before process.Dispose, while the process and its settings are not yet
            // disposed.
            process.Settings.Save(settingsService);
            process.Dispose();
            base.Dispose(disposing);
        }
    }
}

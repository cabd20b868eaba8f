using System;
using System.ComponentModel;
using System.Linq;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Processes.Robot.SafetyZones;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Visualization;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Processes.SafetyZones
{
    /// <summary>
    /// Single-step process that reads the robot's safety zones, lets the user edit them and
    /// writes them back. Once written, the user is told to reboot the controller and the window
    /// closes as accepted.
    /// </summary>
    internal class ConfigureSafetyZonesViewModel : UIRobotProcess
    {
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly ConfigureSafetyZoneProcess process;

        public ConfigureSafetyZoneProcess Process => process;

        public RobotVisualizerHelper VisualizerHelper { get; private set; }

        /// <summary>
        /// Every value of the enum is offered, in declaration order.
        /// </summary>
        public SafetyZoneType[] AvailableZoneTypes { get; } = (SafetyZoneType[])Enum.GetValues(typeof(SafetyZoneType));

        public ConfigureSafetyZonesViewModel(ILanguageService languageService, ILogService logService, INotificationService notificationService,
            IGDSPromptService calvoBexPromptService, IKinematicService kinematicService, ControllerHelper controllerHelper,
            IRobotDescriptorContext robotDescriptorContext, RobotVisualizerHelper robotVisualizerHelper, int robotNumber)
            : base(languageService, logService, notificationService, controllerHelper)
        {
            this.calvoBexPromptService = calvoBexPromptService;
            VisualizerHelper = robotVisualizerHelper;

            // The dispatcher is set before Initialize runs.
            process = new ConfigureSafetyZoneProcess(languageService, logService, controllerHelper, robotNumber)
            {
                Dispatcher = new WpfProcessDispatcher()
            };
            // Both handlers are attached before Initialize, so an error or completion raised
            // during it is not missed.
            process.ErrorDetected += exception => DisplayError(exception);
            process.PropertyChanged += Process_PropertyChanged;
            process.Initialize();

            // Previous and Next are off because there is only this step. The window ends on
            // completion or close.
            var step = new StepBase(languageService, logService, "StepSafetyZonesTemplate")
            {
                Title = Translate("CALVOBEX_ConfigureSafetyZonesView_Title"),
                IsPreviousAvailable = false,
                IsNextAvailable = false
            };
            ProcessSteps.Add(step);
            CurrentStep = ProcessSteps.First();
        }

        private void Process_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The value is checked too, so IsComplete turning back to false never closes the
            // window.
            if (e.PropertyName == nameof(ConfigureSafetyZoneProcess.IsComplete) && process.IsComplete)
            {
                calvoBexPromptService.NotifySafetyZonesUpdated();
                CloseCommand.Execute();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Detached before the process is disposed, so nothing raised while it is disposed can
            // close the window again.
            process.PropertyChanged -= Process_PropertyChanged;
            process.Dispose();
            // The helper passed in is disposed here, so the caller must not use it after this view
            // model is disposed. It may be null.
            VisualizerHelper?.Dispose();
            base.Dispose(disposing);
        }
    }
}

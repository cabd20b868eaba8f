/*
 * Hosts the tool-teach robot process as a one-step wizard. The constructor creates and initializes
 * a ToolTeachProcess with a WPF dispatcher, routes the process's errors to DisplayError, then adds
 * the single step and makes it current. Each change to the process settings is deferred through
 * BeginInvoke, which re-evaluates the step's Next button from Process.IsComplete. Dispose releases
 * the process and the visualizer helper before the base class runs its own cleanup.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Communication.Processes.Robot.ToolTeach;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Processes.ToolTeach.Steps;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Visualization;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Processes.ToolTeach
{
    /// <summary>
    /// ViewModel of the CALVOBEX Process Tool Teach.
    /// </summary>
    class ToolTeachViewModel : UIRobotProcess
    {
        private readonly ILanguageService languageService;
        private readonly ILogService logService;

        /// <summary>
        /// Created and owned by this view model, which disposes it; callers reach it read-only
        /// through Process.
        /// </summary>
        private readonly ToolTeachProcess process;

        private StepToolTeach teachToolStep;

        /// <summary>
        /// Returns the ToolTeach process.
        /// </summary>
        public ToolTeachProcess Process
        {
            get { return process; }
        }

        public RobotVisualizerHelper VisualizerHelper { get; private set; }

        public ToolTeachViewModel(
            ILanguageService languageService,
            ILogService logService,
            INotificationService notificationService,
            IJogDriver jogDriver,
            IRobotProcessDriver robotProcessDriver,
            ControllerHelper controllerHelper,
            RobotVisualizerHelper robotVisualizerHelper)
            : base(languageService, logService, notificationService, jogDriver, controllerHelper)
        {
            this.languageService = languageService;
            this.logService = logService;

            process = new ToolTeachProcess(languageService, logService, robotProcessDriver);
            process.Dispatcher = new Resources.Process.WpfProcessDispatcher();
            process.Initialize();
            process.ErrorDetected += (ex) =>
            {
                DisplayError(ex);
            };

            this.VisualizerHelper = robotVisualizerHelper;

            InitializeSteps();

            // Subscribed only after InitializeSteps, because the handler's update writes to
            // teachToolStep, which is still null before then.
            process.Settings.PropertyChanged += Settings_PropertyChanged;
        }

        private void InitializeSteps()
        {
            teachToolStep = new StepToolTeach(languageService, logService);
            // Overrides the step's own default of true, so Next stays disabled until a settings
            // change finds the process complete.
            teachToolStep.IsNextAvailable = false;
            this.ProcessSteps.Add(teachToolStep);

            this.CurrentStep = this.ProcessSteps.First();
        }

        protected override void Dispose(bool disposing)
        {
            // The process and the visualizer helper are disposed whatever the value of disposing;
            // then the base class finishes.
            process.Dispose();
            VisualizerHelper.Dispose();

            base.Dispose(disposing);
        }

        private void UpdateCommandStatus()
        {
            // Enables the next button only when the process is complete
            teachToolStep.IsNextAvailable = Process.IsComplete;
        }

        private void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // BeginInvoke defers the update instead of changing the step inside the settings event
            // handler.
            BeginInvoke(UpdateCommandStatus);
        }
    }
}

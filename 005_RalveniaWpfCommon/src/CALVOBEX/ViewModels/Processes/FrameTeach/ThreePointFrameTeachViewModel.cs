/*
 * Drives a three-point frame teach as a one-step wizard around a FrameTeachProcess that this view
 * model creates, initializes and owns. Three locate commands call a vision callback and store the
 * transform it returns as the origin, +X or +Y setting of the process. Each change to the process
 * settings is deferred through BeginInvoke. The deferred update recomputes whether the step may
 * advance and re-queries the commands' CanExecute. Errors from the process and from each command
 * are routed to DisplayError, and Dispose releases the process and the visualizer helper before
 * the base.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Communication.Processes.Robot.FrameTeach;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Processes.FrameTeach.Steps;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Visualization;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using System;
using System.ComponentModel;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Processes.FrameTeach
{
    internal class ThreePointFrameTeachViewModel : UIRobotProcess
    {
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly ControllerHelper controllerHelper;
        private readonly FrameTeachProcess process;
        /// <summary>
        /// Supplies the transform a locate command stores; a null result leaves the settings
        /// untouched.
        /// </summary>
        private readonly Func<GplTransform> visionLocationHandler;

        /// <summary>
        /// Kept so UpdateCommandStatus can tie the step's Next button to process completion.
        /// </summary>
        private StepFrameTeach teachFrameStep;

        public FrameTeachProcess Process => process;

        public RobotVisualizerHelper VisualizerHelper
        {
            get; private set;
        }

        public DelegateCommand LocateOriginCommand { get; private set; }
        public DelegateCommand LocatePositiveXCommand { get; private set; }
        public DelegateCommand LocatePositiveYCommand { get; private set; }

        public ThreePointFrameTeachViewModel(ILanguageService languageService, ILogService logService, INotificationService notificationService,
            IJogDriver jogDriver, IRobotProcessDriver robotProcessDriver, ControllerHelper controllerHelper,
            Func<GplTransform> visionLocationHandler, RobotVisualizerHelper robotVisualizerHelper) : base(languageService, logService, notificationService, jogDriver, controllerHelper)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.controllerHelper = controllerHelper;
            this.visionLocationHandler = visionLocationHandler;
            // The process gets a WPF dispatcher before Initialize runs, so the dispatcher is
            // already in place during initialization.
            process = new FrameTeachProcess(languageService, logService, robotProcessDriver)
            {
                Dispatcher = new WpfProcessDispatcher()
            };
            process.Initialize();

            process.ErrorDetected += exception => DisplayError(exception);

            VisualizerHelper = robotVisualizerHelper;

            InitializeCommands();
            InitializeSteps();
            // Subscribed after the commands and step exist, because the handler's deferred update
            // touches both.
            process.Settings.PropertyChanged += Settings_PropertyChanged;
        }

        private void InitializeSteps()
        {
            teachFrameStep = new StepFrameTeach(languageService, logService);
            // Overrides the step's own default so Next stays off until the first settings change
            // reports a complete process.
            teachFrameStep.IsNextAvailable = false;

            ProcessSteps.Add(teachFrameStep);

            CurrentStep = ProcessSteps.First();
        }

        protected override void Dispose(bool disposing)
        {
            // The process is disposed first, then the visualizer helper, then the base class.
            process.Dispose();
            VisualizerHelper.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeCommands()
        {
            // The argument fixes which setting OnLocate writes: 0 is origin, 1 is +X, 2 is +Y.
            LocateOriginCommand = new DelegateCommand(() => OnLocate(0), CanLocate);
            LocateOriginCommand.ErrorDetected += (s, ex) => DisplayError(ex);
            LocatePositiveXCommand = new DelegateCommand(() => OnLocate(1), CanLocate);
            LocatePositiveXCommand.ErrorDetected += (s, ex) => DisplayError(ex);
            LocatePositiveYCommand = new DelegateCommand(() => OnLocate(2), CanLocate);
            LocatePositiveYCommand.ErrorDetected += (s, ex) => DisplayError(ex);
        }

        private void UpdateCommandStatus()
        {
            // Next becomes available only once the process is complete, e.g. after all three
            // points are set.
            teachFrameStep.IsNextAvailable = Process.IsComplete;

            LocateOriginCommand.RaiseCanExecuteChanged();
            LocatePositiveXCommand.RaiseCanExecuteChanged();
            LocatePositiveYCommand.RaiseCanExecuteChanged();
        }

        private void OnLocate(int selection)
        {
            // The vision callback runs synchronously on each command execution.
            var visionLocation = visionLocationHandler();
            if (visionLocation != null)
            {
                // Any selection other than 0, 1 or 2 falls to default and changes nothing.
                switch (selection)
                {
                    case 0:
                        process.Settings.OriginLocation = visionLocation;
                        break;
                    case 1:
                        process.Settings.XLocation = visionLocation;
                        break;
                    case 2:
                        process.Settings.YLocation = visionLocation;
                        break;
                    default:
                        break;
                }
            }
        }

        private bool CanLocate()
        {
            // All three locate commands are enabled only while the controller helper is active.
            return controllerHelper.IsActive;
        }

        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Deferred because settings may change off the view model's dispatcher, and the update
            // touches UI-bound state.
            BeginInvoke(() => UpdateCommandStatus());
        }
    }
}

/*
 * Drives the wizard step in which the robot locates the trained object. It exposes the camera to
 * display and a locate command built from the step's services and the shared pick properties. Next
 * is enabled once VisionPosition holds a location, and Previous only while the command is idle.
 * Changes to the command's IsRunning are watched for the step's whole lifetime, but pick property
 * changes only between OnSelected and OnUnselected. Both kinds of change refresh the buttons
 * through BeginInvoke, and command errors are shown through the notification service.
 */
using Ralvenia.Common.Code.Processes.ObjectFinder;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using System;
using System.ComponentModel;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.ObjectFinder.Steps
{
    class StepLocateObjectFinderObject : StepBase
    {
        private readonly ILogService logService;
        private readonly INotificationService notificationService;
        private readonly IVisionEngineClientService visionEngineClientService;
        private readonly IRobotVisionCalibrationService robotVisionCalibrationService;
        private readonly ControllerHelper controllerHelper;
        /// <summary>
        /// Backing field for Camera. It holds the camera from cameraFunction only while the step is
        /// selected and is null otherwise.
        /// </summary>
        private RemoteCamera camera;
        private readonly Func<RemoteCamera> cameraFunction;
        private readonly Func<string> objectFinderToolFunction;
        private readonly Func<string> processFunction;
        private readonly int robotNumber;

        public RemoteCamera Camera
        {
            get 
            {
                return camera;
            }

            set
            {
                UpdateValue(value, ref camera);
            }
        }

        public ObjectFinderPickProperties Properties { get; private set; }

        public ObjectFinderExecuteCommand LocateCommand { get; private set; }

        public StepLocateObjectFinderObject(ILanguageService languageService, ILogService logService, INotificationService notificationService, 
            IVisionEngineClientService visionEngineClientService, IRobotVisionCalibrationService robotVisionCalibrationService, ControllerHelper controllerHelper,
            Func<RemoteCamera> cameraFunction, Func<string> objectFinderToolFunction, Func<string> processFunction,  ObjectFinderPickProperties properties, int robotNumber) 
            : base(languageService, logService, "StepLocateObjectFinderObjectTemplate")
        {
            this.logService = logService;
            this.notificationService = notificationService;
            this.visionEngineClientService = visionEngineClientService;
            this.robotVisionCalibrationService = robotVisionCalibrationService;
            this.controllerHelper = controllerHelper;
            this.cameraFunction = cameraFunction;
            this.objectFinderToolFunction = objectFinderToolFunction;
            this.processFunction = processFunction;
            this.Properties = properties;
            this.robotNumber = robotNumber;
            // Both navigation buttons start disabled and are first set by UpdateStates when the
            // step is selected.
            IsPreviousAvailable = false;
            IsNextAvailable = false;
            Title = Translate("CALVOBEX_Step_LocateObjectFinderObject_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_LocateObjectFinderObject_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_LocateObjectFinderObject_Instructions");
            Details = Translate("CALVOBEX_Step_LocateObjectFinderObject_Details");

            InitializeCommands();
        }

        private void InitializeCommands()
        {
            // The process and tool functions are handed over unevaluated, so the command reads the
            // current names each time it runs.
            LocateCommand = new ObjectFinderExecuteCommand(logService, visionEngineClientService, robotVisionCalibrationService, controllerHelper, Properties, processFunction, objectFinderToolFunction, robotNumber);
            // These subscriptions are never removed, so command errors and running-state changes
            // are still handled while the step is not selected.
            LocateCommand.ErrorDetected += (sender, ex) => ShowError(ex);
            LocateCommand.PropertyChanged += LocateCommand_PropertyChanged;
        }

        private void ShowError(Exception ex)
        {
            notificationService.DisplayError(ex, true);
        }

        private void UpdateStates()
        {
            // Next depends only on a location being present, so a position kept from an earlier
            // run also enables it.
            IsNextAvailable = Properties.VisionPosition != null;
            IsPreviousAvailable = !LocateCommand.IsRunning;

            // Makes the command re-evaluate OnCanExecute, which depends on its own IsRunning and
            // the vision engine's state.
            LocateCommand.RaiseCanExecuteChanged();
        }

        protected override void OnSelected()
        {
            // The camera is fetched again each time the step is shown, so a camera changed on
            // another step is picked up.
            Camera = cameraFunction();
            Properties.PropertyChanged += Properties_PropertyChanged;
            // VisionPosition changes made while the step was unselected had no handler attached,
            // so this call brings the buttons up to date.
            UpdateStates();
            base.OnSelected();
        }

        protected override void OnUnselected()
        {
            Camera = null;
            Properties.PropertyChanged -= Properties_PropertyChanged;
            base.OnUnselected();
        }

        private void Properties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ObjectFinderPickProperties.VisionPosition))
            {
                // The update is queued through BeginInvoke instead of running inside the raising
                // call, because VisionPosition is assigned from within the command's execution.
                BeginInvoke(() => UpdateStates());
            }
        }

        private void LocateCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LocateCommand.IsRunning))
            {
                BeginInvoke(() => UpdateStates());
            }
        }
    }
}

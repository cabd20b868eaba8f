/*
 * Drives the wizard step in which a fiducial is located in stereo to measure the object's plane,
 * which is stored in the shared pick properties as VisionPlane. It exposes the camera to display
 * and a stereo location command. Next is enabled once VisionPlane is set, and Previous only while
 * the command is idle. Command running-state changes are watched for the step's whole lifetime,
 * but plane changes only between OnSelected and OnUnselected, and both refresh the buttons through
 * BeginInvoke. Leaving the step also disconnects the robot vision calibration service if it is
 * still connected.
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
    class StepLocateObjectFinderStereoLocation : StepBase
    {
        private readonly ILogService logService;
        private readonly IRobotVisionCalibrationService robotVisionCalibrationService;
        private readonly IVisionEngineClientService visionEngineClientService;
        private readonly INotificationService notificationService;
        private readonly ControllerHelper controllerHelper;
        private readonly int robotNumber;
        /// <summary>
        /// Holds a camera only while the step is selected; OnUnselected sets it back to null.
        /// </summary>
        private RemoteCamera camera;
        private readonly Func<RemoteCamera> cameraFunction;
        private readonly Func<string> fiducialToolFunction;
        private readonly Func<string> processFunction;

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

        public ObjectFinderStereoLocationCommand LocateCommand { get; private set; }

        public StepLocateObjectFinderStereoLocation(ILanguageService languageService, ILogService logService, INotificationService notificationService, 
            IVisionEngineClientService visionEngineClientService, IRobotVisionCalibrationService robotVisionCalibrationService, ControllerHelper controllerHelper, 
            int robotNumber, Func<RemoteCamera> cameraFunction, Func<string> fiducialToolFunction, Func<string> processFunction, ObjectFinderPickProperties properties)
            : base(languageService, logService, "StepLocateObjectFinderStereoLocationTemplate")
        {
            this.logService = logService;
            this.notificationService = notificationService;
            this.visionEngineClientService = visionEngineClientService;
            this.robotVisionCalibrationService = robotVisionCalibrationService;
            this.cameraFunction = cameraFunction;
            this.fiducialToolFunction = fiducialToolFunction;
            this.processFunction = processFunction;
            this.Properties = properties;
            this.controllerHelper = controllerHelper;
            this.robotNumber = robotNumber;
            // Navigation stays disabled until UpdateStates runs when the step is selected.
            IsPreviousAvailable = false;
            IsNextAvailable = false;
            Title = Translate("CALVOBEX_Step_LocateObjectFinderStereoLocation_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_LocateObjectFinderStereoLocation_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_LocateObjectFinderStereoLocation_Instructions");
            Details = Translate("CALVOBEX_Step_LocateObjectFinderStereoLocation_Details");

            InitializeCommands();
        }

        private void InitializeCommands()
        {
            // The tool and process functions are passed in the command's parameter order, fiducial
            // tool first. They are evaluated only when a location runs.
            LocateCommand = new ObjectFinderStereoLocationCommand(logService, visionEngineClientService, robotVisionCalibrationService, controllerHelper, Properties, fiducialToolFunction, processFunction, robotNumber);
            // These subscriptions last as long as the object, so command errors and running-state
            // changes are still handled after the step is left.
            LocateCommand.ErrorDetected += (sender, ex) => ShowError(ex);
            LocateCommand.PropertyChanged += LocateCommand_PropertyChanged;
        }

        private void ShowError(Exception ex)
        {
            notificationService.DisplayError(ex, true);
        }

        private void UpdateStates()
        {
            // Any stored plane enables Next, including one from an earlier run. This plane later
            // supplies the fixed Z height for locating the object.
            IsNextAvailable = Properties.VisionPlane != null;
            IsPreviousAvailable = !LocateCommand.IsRunning;

            // Makes the command re-run OnCanExecute, which depends on its IsRunning and on the
            // vision engine's connection.
            LocateCommand.RaiseCanExecuteChanged();
        }

        protected override void OnSelected()
        {
            // The camera is fetched on every selection, so a change made on another step is used.
            Camera = cameraFunction();
            Properties.PropertyChanged += Properties_PropertyChanged;
            // Plane changes made while the step was unselected had no handler attached, so this
            // call brings the buttons up to date.
            UpdateStates();
            base.OnSelected();
        }

        protected override void OnUnselected()
        {
            Camera = null;

            // The command's finally block disconnects only after its try block has been entered.
            // This check also covers a service that is still connected when the step is left.
            if (robotVisionCalibrationService.IsConnected)
            {
                robotVisionCalibrationService.Disconnect();
            }

            Properties.PropertyChanged -= Properties_PropertyChanged;
            base.OnUnselected();
        }

        private void Properties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ObjectFinderPickProperties.VisionPlane))
            {
                // Queued through BeginInvoke rather than run inside the raising call, since
                // VisionPlane is assigned from within the command's location run.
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

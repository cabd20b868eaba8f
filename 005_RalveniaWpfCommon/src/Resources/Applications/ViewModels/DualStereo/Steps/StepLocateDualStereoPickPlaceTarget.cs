/*
 * Wizard step that locates the pick or place target through a DualStereoLocationCommand, which is
 * handed the shared DualStereoProperties. The step listens only while selected: selecting it
 * fetches the camera and subscribes to property changes, and unselecting it drops the camera,
 * disconnects the calibration service if connected and unsubscribes. Forward navigation opens once
 * FramePosition is set, back navigation is locked while the command runs, and command errors are
 * shown through the notification service.
 */
using System;
using System.Reflection;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Code.Processes.DualStereo;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Services.Notification;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.DualStereo.Steps {
   internal class StepLocateDualStereoPickPlaceTarget : StepBase {
      #region Private Members

      private readonly ILogService logService;
      private readonly IRobotVisionCalibrationService robotVisionCalibrationService;
      private readonly IVisionEngineClientService visionEngineClientService;
      private readonly INotificationService notificationService;
      private readonly ControllerHelper controllerHelper;
      private readonly int robotNumber;
      /// <summary>
      /// The camera, fiducial tool and process are supplied as functions rather than values; the
      /// camera function is called on each selection.
      /// </summary>
      private readonly Func<RemoteCamera> cameraFunction;
      private readonly Func<string> fiducialToolFunction;
      private readonly Func<string> processFunction;

      private RemoteCamera camera;

      #endregion Private Members

      #region Public Properties

      public RemoteCamera Camera {
         get {
            return camera;
         }
         set {
            UpdateValue(value, ref camera);
         }
      }

      public DualStereoProperties Properties { get; private set; }

      public DualStereoLocationCommand LocateCommand { get; private set; }

      public StepLocateDualStereoPickPlaceTarget(
         ILanguageService languageService,
         ILogService logService,
         INotificationService notificationService,
         IVisionEngineClientService visionEngineClientService,
         IRobotVisionCalibrationService robotVisionCalibrationService,
         ControllerHelper controllerHelper,
         int robotNumber,
         Func<RemoteCamera> cameraFunction,
         Func<string> fiducialToolFunction,
         Func<string> processFunction,
         bool isPick,
         DualStereoProperties properties)
         : base(languageService, logService, MethodInfo.GetCurrentMethod().DeclaringType.Name + "Template") {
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

         // Both directions start closed; UpdateStates sets the real values when the step is
         // selected.
         IsPreviousAvailable = false;
         IsNextAvailable = false;

         if (isPick) { 
            Title = Translate("CALVOBEX_Step_LocateDualStereoPickTarget_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_LocateDualStereoPickTarget_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_LocateDualStereoPickTarget_Instructions");
            Details = Translate("CALVOBEX_Step_LocateDualStereoPickTarget_Details");
         } else { 
            Title = Translate("CALVOBEX_Step_LocateDualStereoPlaceTarget_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_LocateDualStereoPlaceTarget_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_LocateDualStereoPlaceTarget_Instructions");
            Details = Translate("CALVOBEX_Step_LocateDualStereoPlaceTarget_Details");
         }

         InitializeCommands();
      }

      #endregion Public Properties

      #region Protected Functions

      protected override void OnSelected() {
         // Fetched anew on each selection and cleared on unselection, so the step holds a camera
         // only while it is shown.
         Camera = cameraFunction();
         // Subscribed here and removed in OnUnselected, so the shared Properties object stops
         // calling this step while another step is shown; each selection has to be paired with one
         // unselection or the handler runs twice.
         Properties.PropertyChanged += Properties_PropertyChanged;
         UpdateStates();
         base.OnSelected();
      }

      protected override void OnUnselected() {
         Camera = null;
         // Leaving the step disconnects the calibration service if it is still connected,
         // whichever call connected it.
         if (robotVisionCalibrationService.IsConnected) {
            robotVisionCalibrationService.Disconnect();
         }
         Properties.PropertyChanged -= Properties_PropertyChanged;
         base.OnUnselected();
      }

      #endregion

      #region Private Functions

      private void InitializeCommands() {
         // The command receives the same Properties object and the tool and process functions
         // themselves, not their current values.
         LocateCommand = new DualStereoLocationCommand(logService, visionEngineClientService, robotVisionCalibrationService, controllerHelper, Properties, fiducialToolFunction, processFunction, robotNumber);
         LocateCommand.ErrorDetected += (sender, ex) => {
            ShowError(ex);
         };
         LocateCommand.PropertyChanged += LocateCommand_PropertyChanged;
      }

      private void ShowError(Exception ex) {
         notificationService.DisplayError(ex, true);
      }

      private void UpdateStates() {
         // Forward is allowed only once a frame position exists; while FramePosition is still
         // null, Next stays disabled.
         IsNextAvailable = Properties.FramePosition != null;
         // Back is blocked while the command runs, so the user cannot leave during a locate.
         IsPreviousAvailable = !LocateCommand.IsRunning;
         // Lets the command re-query whether it can execute after the states change.
         LocateCommand.RaiseCanExecuteChanged();
      }

      private void Properties_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
         if (e.PropertyName == nameof(Properties.FramePosition)) { 
            // Queued through BeginInvoke rather than run inline; only FramePosition changes matter
            // to the navigation state.
            BeginInvoke(UpdateStates);
         }
      }

      private void LocateCommand_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
         // Only IsRunning affects navigation, so each start and stop of the command refreshes the
         // states.
         if (e.PropertyName == nameof(LocateCommand.IsRunning)) { 
            BeginInvoke(UpdateStates);
         }
      }

      #endregion Private Functions
   }
}

/*
 * Waits for the vision engine to report a specific ArUco fiducial, and only lets the wizard
 * advance once it has been seen. On selection, the step takes the camera and the expected fiducial
 * number from the pick properties and subscribes to engine property changes and result events. The
 * execute command runs the named tool. Results from that tool set FiducialLocated, which drives
 * the Next button, the command state and a not-detected message. Event handlers hand their work to
 * BeginInvoke instead of updating state directly.
 */
using Ralvenia.Common.Code.Processes;
using Ralvenia.Common.Code.Processes.ObjectFinder;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using System;
using System.ComponentModel;
using System.Linq;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.ObjectFinder.Steps
{
    /// <summary>
    /// Step that blocks Next until the configured fiducial appears in the named tool's results.
    /// </summary>
    internal class StepObjectFinderFiducialExecute : StepBase
    {
        private readonly ILogService logService;
        private readonly IVisionEngineClientService visionEngineClientService;
        private readonly INotificationService notificationService;
        private readonly ObjectFinderPickProperties properties;
        private readonly Func<RemoteCamera> cameraFunction;
        private readonly Func<string> processNameFunction;
        private readonly Func<string> toolNameFunction;

        private RemoteCamera camera;
        public RemoteCamera Camera
        {
            get => camera;
            set => UpdateValue(value, ref camera, nameof(Camera));
        }

        public ObjectFinderFiducialExecuteCommand ExecuteToolCommand { get; private set; }


        private bool fiducialLocated;
        public bool FiducialLocated
        {
            get => fiducialLocated;
            set
            {
                // Command states refresh only when the value actually changes. The message is
                // rebuilt on every set: it is empty when the fiducial is located, otherwise the
                // translated text formatted with the fiducial number.
                if (UpdateValue(value, ref fiducialLocated, nameof(FiducialLocated)))
                    UpdateCommandStates();

                FiducialMessage = (FiducialLocated ? "" : string.Format(Translate("CALVOBEX_Step_DualStereoFiducialExecute_FiducialNotDetected"), Fiducial));
            }
        }

        private int fiducial;
        public int Fiducial
        {
            get => fiducial;
            set
            {
                // A different fiducial number invalidates any earlier detection. Setting the same
                // number keeps the current FiducialLocated state.
                if (UpdateValue(value, ref fiducial, nameof(Fiducial)))
                    FiducialLocated = false;
            }
        }

        private string fiducialMessage;
        public string FiducialMessage
        {
            get => fiducialMessage;
            set => UpdateValue(value, ref fiducialMessage, nameof(FiducialMessage));
        }

        public StepObjectFinderFiducialExecute(ILanguageService languageService, ILogService logService, INotificationService notificationService, IVisionEngineClientService visionEngineClientService, ObjectFinderPickProperties properties, Func<RemoteCamera> cameraFunction, Func<string> processNameFunction, Func<string> toolNameFunction)
            : base(languageService, logService, "StepFiducialExecuteTemplate")
        {
            this.logService = logService;
            this.notificationService = notificationService;
            this.visionEngineClientService = visionEngineClientService;
            this.properties = properties;
            this.cameraFunction = cameraFunction;
            this.processNameFunction = processNameFunction;
            this.toolNameFunction = toolNameFunction;

            IsPreviousAvailable = true;
            // Next starts disabled and is enabled only through UpdateCommandStates once the
            // fiducial is located.
            IsNextAvailable = false;

            Title = Translate("CALVOBEX_Step_ObjectFinderFiducialExecute_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_ObjectFinderFiducialExecute_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_ObjectFinderFiducialExecute_Instructions");
            Details = Translate("CALVOBEX_Step_ObjectFinderFiducialExecute_Details");

            InitializeCommands();
        }

        private void InitializeCommands()
        {
            ExecuteToolCommand = new ObjectFinderFiducialExecuteCommand(logService, visionEngineClientService, properties, processNameFunction, toolNameFunction);
            // Command failures are shown through the notification service and not rethrown here.
            ExecuteToolCommand.ErrorDetected += (sender, ex) => notificationService.DisplayError(ex, true);
            ExecuteToolCommand.PropertyChanged += ExecuteToolCommand_PropertyChanged;
        }

        private void UpdateCommandStates()
        {
            ExecuteToolCommand.RaiseCanExecuteChanged();

            // Next follows detection exactly, so losing the fiducial in a later result disables it
            // again.
            IsNextAvailable = FiducialLocated;
        }

        private void VisionEngineClientService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any engine property change re-evaluates whether the command can execute.
            BeginInvoke(new Action(() => UpdateCommandStates()));
        }

        private void ExecuteToolCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            BeginInvoke(new Action(() => UpdateCommandStates()));
        }

        protected override void OnSelected()
        {
            Camera = cameraFunction();
            // If ArucoNumber is 5 and the step already held 5, an earlier detection still counts.
            // Any other number resets FiducialLocated to false.
            Fiducial = properties.VisionProperties.ArucoNumber;
            
            UpdateCommandStates();

            // These subscriptions are undone in OnUnselected. Each select and unselect pair must
            // balance, or handlers would run more than once per event.
            visionEngineClientService.PropertyChanged += VisionEngineClientService_PropertyChanged;
            visionEngineClientService.ResultsDetected += VisionEngineClientService_ResultsDetected;

            base.OnSelected();
        }

        private void VisionEngineClientService_ResultsDetected(object sender, ResultsDetectedArguments e)
        {
            BeginInvoke(new Action(() => ProcessResults(e)));
        }

        private void ProcessResults(ResultsDetectedArguments e)
        {
            var toolName = toolNameFunction();

            // Results from other tools are ignored. The tool name is compared without regard to
            // case.
            if (string.Compare(e.ToolName, toolName, true) != 0)
            {
                return;
            }

            // Each result batch from the tool replaces the previous answer. For example, with
            // Fiducial 7, a batch containing a result whose first sData entry is 7 sets it true,
            // and a later batch without one sets it false.
            FiducialLocated = e.Results.Any(r => IsFiducialDetected(Fiducial, r));
        }

        private bool IsFiducialDetected(int fiducialNumber, VisionExecutionResult r)
        {
            // A result with no sData entries cannot identify a fiducial.
            if(r.sData.Length < 1)
            {
                return false;
            }

            return r.sData[0] == fiducialNumber;
        }

        protected override void OnUnselected()
        {
            visionEngineClientService.PropertyChanged -= VisionEngineClientService_PropertyChanged;
            visionEngineClientService.ResultsDetected -= VisionEngineClientService_ResultsDetected;

            Camera = null;
            base.OnUnselected();
        }
    }
}

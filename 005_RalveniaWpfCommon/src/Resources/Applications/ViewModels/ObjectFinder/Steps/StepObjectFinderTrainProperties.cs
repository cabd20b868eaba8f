/*
 * Lets the user train an object finder model with the current vision properties and advance only
 * once a template with the model's name exists in the vision engine. A train command is built at
 * construction and its errors go to the notification service. While the step is selected, changes
 * to the engine's running state or template list, to VisionPlane, and to the command's IsRunning
 * are deferred through BeginInvoke into UpdateStates. UpdateStates sets Next and Previous and
 * refreshes the command's executability.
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
    /// Step that holds Next until training has produced a template with the chosen model name.
    /// </summary>
    internal class StepObjectFinderTrainProperties : StepBase
    {
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly INotificationService notificationService;
        private readonly IVisionEngineClientService visionEngineClientService;
        private readonly Func<RemoteCamera> cameraFunction;


        private RemoteCamera camera;
        public RemoteCamera Camera
        {
            get => camera;
            set => UpdateValue(value, ref camera, nameof(Camera));
        }

        public ObjectFinderTrainCommand TrainCommand
        {
            get;
            private set;
        }

        public ObjectFinderVisionProperties Properties { get; private set; }

        public StepObjectFinderTrainProperties(ILanguageService languageService, ILogService logService, INotificationService notificationService, IVisionEngineClientService visionEngineClientService, Func<RemoteCamera> cameraFunction, ObjectFinderVisionProperties properties)
            : base(languageService, logService, "StepObjectFinderTrainPropertiesTemplate")
        {
            this.languageService = languageService;
            this.logService = logService;
            this.notificationService = notificationService;
            this.visionEngineClientService = visionEngineClientService;
            this.cameraFunction = cameraFunction;
            this.Properties = properties;

            IsPreviousAvailable = true;
            IsNextAvailable = true;

            Title = Translate("CALVOBEX_Step_ObjectFinderTrainProperties_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_ObjectFinderTrainProperties_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_ObjectFinderTrainProperties_Instructions");
            Details = Translate("CALVOBEX_Step_ObjectFinderTrainProperties_Details");

            InitializeCommands();
        }

        private void InitializeCommands()
        {
            // The command works on the same Properties instance this step exposes, so edits bound
            // in the template are used for training.
            TrainCommand = new ObjectFinderTrainCommand(languageService, logService, visionEngineClientService, Properties);
            TrainCommand.ErrorDetected += (sender, ex) => ShowError(ex);
            TrainCommand.PropertyChanged += TrainCommand_PropertyChanged;
        }

        protected override void OnSelected()
        {
            // The camera is fetched again on every selection and cleared on unselection.
            Camera = cameraFunction();

            // Both subscriptions are removed in OnUnselected, so select and unselect calls must
            // stay paired.
            Properties.PropertyChanged += Properties_PropertyChanged;

            visionEngineClientService.PropertyChanged += VisionEngineClientService_PropertyChanged;

            UpdateStates();

            base.OnSelected();
        }

        protected override void OnUnselected()
        {
            Camera = null;

            Properties.PropertyChanged -= Properties_PropertyChanged;
            visionEngineClientService.PropertyChanged -= VisionEngineClientService_PropertyChanged;

            base.OnUnselected();
        }

        private void UpdateStates()
        {
            // Template names are compared without regard to case, so a model "Part" matches an
            // existing template "part". Previous is blocked while training runs, so the user
            // cannot leave mid-training.
            IsNextAvailable = visionEngineClientService.ObjectFinderTemplates.Any(m => string.Compare(m.Name, Properties.ModelName, true) == 0);
            IsPreviousAvailable = !TrainCommand.IsRunning;

            TrainCommand.RaiseCanExecuteChanged();
        }

        private void ShowError(Exception ex)
        {
            notificationService.DisplayError(ex, true);
        }

        private void VisionEngineClientService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the running state or the template list can alter what UpdateStates
            // computes from the engine.
            if (e.PropertyName == "IsRunning" || 
                e.PropertyName == nameof(IVisionEngineClientService.ObjectFinderTemplates))
            {
                BeginInvoke(new Action(() => UpdateStates()));
            }
        }

        private void Properties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only VisionPlane changes trigger a refresh. Other property changes, ModelName
            // included, do not.
            if (e.PropertyName == "VisionPlane")
            {
                BeginInvoke(new Action(() => UpdateStates()));
            }
        }

        private void TrainCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Start and end of training toggle Previous and the command's executability through
            // UpdateStates.
            if (e.PropertyName == nameof(ObjectFinderTrainCommand.IsRunning))
            {
                BeginInvoke(new Action(() => UpdateStates()));
            }
        }
    }
}

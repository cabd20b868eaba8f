using System;
using System.ComponentModel;
using System.Linq;
using Ralvenia.Common.Communication.Protocols.PVComm;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Processes.Vision.ObjectFinding
{
    /// <summary>
    /// This class encapsulates the act of training an Object Finding Template.
    /// </summary>
    public class ObjectFinderTrainProcess : VisionProcessBase<ObjectFinderTrainSettings>
    {
        #region Members
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IVisionEngineClientService communicationService;

        #endregion

        #region Properties

        public ObjectFinderTrainCommand TrainCommand { get; private set; }

        public ObjectFinderUpdateOffsetCommand UpdateOffsetCommand { get; private set; }

        public ObjectFinderPictureCommand TakeTemplatePictureCommand { get; private set; }

        public DelegateCommand CancelTrainingCommand { get; private set; }

        /// <summary>True while the train, offset or picture command runs in the background.</summary>
        public bool IsRunning => TrainCommand.IsRunning || UpdateOffsetCommand.IsRunning || TakeTemplatePictureCommand.IsRunning;

        #endregion

        #region Constructor

        /// <summary>
        /// The settings object is owned by this process. The template is passed in here and then
        /// edited through its copy in the settings.
        /// </summary>
        public ObjectFinderTrainProcess(ILanguageService languageService, ILogService logService,
            IVisionEngineClientService communicationService, IRobotVisionCalibrationService robotCommService,
            RemoteCamera camera, ObjectFinderTemplateInformation template)
            : base(languageService, logService, communicationService, robotCommService)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.communicationService = communicationService;

            // Create local storage for all of the settings to be edited during the update process.
            Settings = new ObjectFinderTrainSettings(languageService, logService);
            Settings.Camera = camera;
            Settings.TemplateInformation = template;
        }
        #endregion

        #region Base Override(s)

        protected override void InitializeCommands()
        {
            TrainCommand = new ObjectFinderTrainCommand(logService, languageService,
                communicationService, Settings);

            TrainCommand.ErrorDetected += (sender, ex) => { OnErrorDetected(ex); };
            TrainCommand.PropertyChanged += Command_PropertyChanged;

            UpdateOffsetCommand = new ObjectFinderUpdateOffsetCommand(logService, languageService,
    communicationService, Settings);

            UpdateOffsetCommand.ErrorDetected += (sender, ex) => { OnErrorDetected(ex); };
            UpdateOffsetCommand.PropertyChanged += Command_PropertyChanged;

            TakeTemplatePictureCommand = new ObjectFinderPictureCommand(logService, languageService,
    communicationService, Settings);

            TakeTemplatePictureCommand.ErrorDetected += (sender, ex) => { OnErrorDetected(ex); };
            TakeTemplatePictureCommand.PropertyChanged += Command_PropertyChanged;

            CancelTrainingCommand = new DelegateCommand(OnCancelTraining, CanCancelTraining);
            CancelTrainingCommand.ErrorDetected += (sender, ex) => { OnErrorDetected(ex); };

            // Call base method.
            base.InitializeCommands();
        }

        private bool CanCancelTraining()
        {
            // Cancel is available only while training is in progress and before a cancel has been
            // requested.
            return TrainCommand.IsTraining && !TrainCommand.IsCanceled;
        }

        private void OnCancelTraining()
        {
            // Set flag and wait for operation to cancel.
            TrainCommand.IsCanceled = true;
        }

        protected override void OnInitialize()
        {
            // Register to receive notifications.
            communicationService.PropertyChanged += CommunicationService_PropertyChanged;

            // Call base method.
            base.OnInitialize();
        }

        /// <summary>
        /// Updates the command states based on the underlying values.
        /// </summary>
        protected override void UpdateCommandStates()
        {
            base.UpdateCommandStates();

            // Update the template update command.
            TrainCommand.RaiseCanExecuteChanged();

            // Update the template update command.
            UpdateOffsetCommand.RaiseCanExecuteChanged();

            // Update the template update command.
            TakeTemplatePictureCommand.RaiseCanExecuteChanged();

            // Update the cancel training command.
            CancelTrainingCommand.RaiseCanExecuteChanged();

            // IsRunning is computed from the commands, so its change is announced with theirs.
            OnPropertyChanged(nameof(IsRunning));
        }

        protected override void SettingChanged(string propertyName)
        {
            base.SettingChanged(propertyName);

            // The process is complete only once both a training solution and an offset exist.
            if (propertyName == "SolutionGenerated" || propertyName == "OffsetSet")
            {
                // Update the complete value - both need to return true to allow us to save the changes.
                IsComplete = Settings.SolutionGenerated && Settings.OffsetSet;
            }
        }

        protected override VisionToolInstance[] GetAvailableVisionTools(VisionProcess process)
        {
            // Only "acquire" tools (matched case-insensitively) on this process's camera are
            // offered.
            return process.VisionTools.Where(vt => vt.VisionTool.TypeName.ToLower() == "acquire"
                && vt.VisionTool.CameraNumber == Settings.Camera.CameraNumber).Select(vt => vt.VisionTool).ToArray();
        }

        protected override void Dispose(bool disposing)
        {
            // Call base class.
            communicationService.PropertyChanged -= CommunicationService_PropertyChanged;

            base.Dispose(disposing);
        }

        #endregion

        #region Event Handling

        private void CommunicationService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsRunning")
            {
                // Initiate a call to the update method.
                BeginInvoke(() => { UpdateCommandStates(); });
            }
        }

        private void Command_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsRunning" || e.PropertyName == "IsCanceled")
            {
                // Initiate a call to the update method.
                BeginInvoke(() => { UpdateCommandStates(); });
            }
        }        

        #endregion
    }
}

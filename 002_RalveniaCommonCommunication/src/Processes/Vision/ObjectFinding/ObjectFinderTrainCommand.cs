using System;
using System.Threading;
using Ralvenia.Common.Communication.Protocols.PVComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Processes.Vision.ObjectFinding
{
    public class ObjectFinderTrainCommand : BackgroundCommandBase
    {
        #region Members

        private readonly ILanguageService languageService;
        private readonly IVisionEngineClientService communicationService;
        private readonly ObjectFinderTrainSettings settings;
        private bool isTraining;
        private bool isCanceled;

        #endregion

        #region Properties

        public bool IsTraining
        {
            get
            {
                return isTraining;
            }
            private set
            {
                if (value != isTraining)
                {
                    isTraining = value;

                    // Notify subscribers.
                    OnPropertyChanged("IsTraining");
                }
            }
        }        

        public bool IsCanceled
        {
            get
            {
                return isCanceled;
            }
            set
            {
                if (value != isCanceled)
                {
                    isCanceled = value;

                    // Notify subscribers.
                    OnPropertyChanged("IsCanceled");
                }
            }
        }

        #endregion

        #region Constructor

        public ObjectFinderTrainCommand(ILogService logService, ILanguageService languageService,
            IVisionEngineClientService communicationService, ObjectFinderTrainSettings settings) : base(logService)
        {
            this.languageService = languageService;
            this.communicationService = communicationService;
            this.settings = settings;
        }

        #endregion

        #region Command Overrides

        protected override bool OnCanExecute()
        {
            return communicationService.IsConnected && !IsRunning;
        }        

        protected override void OnExecute()
        {
            // Reset the cancel flag.
            IsCanceled = false;

            // Set the current values to the the VE 
            communicationService.SetObjectFinderTemplateSettings(settings.TemplateInformation);

            // Setup the completion callback.
            int trainingStatus = 0; // Default to OK
            // Records this run's success; SolutionGenerated may still hold an earlier run's.
            bool solutionGenerated = false;
            // A status of 0 or more counts as success and sets SolutionGenerated, which copies the
            // edited template information back to its source. A negative status is kept and later
            // shown as an ErrorCodes message.
            Action<int> callback = (status) =>
            {
                // Update the solution generated flag
                if (status >= 0)
                {
                    solutionGenerated = true;
                    settings.SolutionGenerated = true; 
                }

                // Store the value.
                trainingStatus = status;
            };

            // Initiate the request.
            communicationService.TrainObjectFinderTemplate("@Edit", callback);

            // Set the flag indicating the training process has been initiated.
            IsTraining = true;

            // The cancel request is sent at most once, however long the engine keeps running after
            // it.
            bool cancelSent = false;

            // Wait until the training has completed.
            while (communicationService.IsRunning)
            {
                // Check to see if the training process should be canceled.
                if (IsCanceled && !cancelSent)
                {
                    // Send the cancel request.
                    communicationService.CancelObjectFinderTemplateTraining();
                    cancelSent = true;  // do this once
                }

                // Slow down the processing a little.
                Thread.Sleep(100);
            }

            // Reset the flag.
            IsTraining = false;

            // Only do these steps training was successful
            if (solutionGenerated)
            {
                // Read the updated primary anchor location.
                // Note: Don't use the PIM to Camera to pixel read command. For OF takeOver, we want the actual template phtoto
                // to center on the crosshair... bug prevented shift from working.
                communicationService.ReadDefaultObjectFinderTemplateSettings(settings.TemplateInformation);

                // When an offset is used, the copy to the named template is left to the
                // update-offset command.
                if (!settings.TemplateInformation.UseOffset)
                {
                    // Save to Edit
                    communicationService.DeleteObjectFinderTemplate(settings.TemplateInformation.Name);
                    Wait(() => { return !communicationService.IsRunning; }, 10000);

                    communicationService.CopyObjectFinderTemplate("@Edit", settings.TemplateInformation.Name);
                    Wait(() => { return !communicationService.IsRunning; }, 10000);
                }
            }
            else
            {
                // If we didn't fail to the Cancel button, then this was the training setup fail, we need to throw an error.
                if (!cancelSent)
                {
                    // The negative status from the callback is cast to an ErrorCodes value to look
                    // up a localized message.
                    ErrorCodes errorCode = (ErrorCodes)trainingStatus;
                    string message = languageService.GetLanguageText<ErrorCodes>(errorCode);
                    throw new System.InvalidOperationException(message);
                }
            }
        }               

        #endregion
    }

}

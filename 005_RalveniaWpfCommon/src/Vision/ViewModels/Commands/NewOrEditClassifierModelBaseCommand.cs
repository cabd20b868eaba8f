/*
 * Shared steps for creating or editing a classifier model through a working model named "@Edit" on
 * the vision engine. A subclass calls PrepareModelForEdit first, which waits for the engine after
 * each request. It then calls EditModel, usually on the UI dispatcher. EditModel picks or looks up
 * the camera, shows the training process, and refreshes the engine's model listing for new models.
 * LogException lets subclasses log exceptions from code queued on the dispatcher.
 */
using System;
using System.Linq;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{

    public abstract class NewOrEditClassifierModelBaseCommand: BackgroundCommandBase
    {
        #region Services
        private readonly ILogSource logSource;
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        #endregion

        private readonly bool isNew;

        #region Properties
        public bool IsConnected { get { return communicationService.IsConnected; } }
        #endregion

        #region Constructor
        public NewOrEditClassifierModelBaseCommand(ILogService logService, IVisionPromptService visionPromptService, IVisionEngineClientService communicationService)
            :base( logService)
        {
            this.logSource = logService.GetLogSource("NewOrEditClassifierModelBaseCommand");
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
        }
        #endregion

        #region Methods - Protected

        protected void PrepareModelForEdit(ClassifierModelInformation model, bool isNew) 
        {
            communicationService.DeleteClassifierModel("@Edit");
            Wait(() => { return !communicationService.IsRunning; }, 10000);

            if (isNew) { communicationService.ReadDefaultClassifierModelSettings(model); }
            else { communicationService.CopyClassifierModel(model.Name, "@Edit"); }
            Wait(() => { return !communicationService.IsRunning; }, 10000);
        }

        protected void EditModel(ClassifierModelInformation selection, bool isNew)
        {
            var cameraList = communicationService.Cameras;

            RemoteCamera selectedCamera = null;
            if (isNew)
            {
                // Cancelling camera selection ends the edit before any training UI is shown or the
                // listing is refreshed.
                if (!visionPromptService.ShowCameraSelectionUI(cameraList, out selectedCamera)) return;

                // A new model takes the chosen camera's number and an initial region of interest
                // based on that camera.
                selection.CameraNumber = selectedCamera.CameraNumber;
                selection.InitializeROI(selectedCamera);
            }
            else
            {
                var cameraNumber = selection.CameraNumber;
                // An existing model must still refer to a camera the engine reports. For example,
                // stored camera 3 with only cameras 1 and 2 present gives null.
                selectedCamera = ( from c in cameraList where c.CameraNumber == cameraNumber select c).FirstOrDefault();
                if ( selectedCamera == null)
                {
                    // The user is told the camera number is invalid, and no training is shown.
                    visionPromptService.NotifyInvalidModelOrTemplateCameraNumber(cameraNumber);
                    return;
                }
            }
            visionPromptService.ShowClassifierTrainProcess(selectedCamera, selection);

            // Only new models need a listing refresh so that they appear. Edits to existing models
            // skip it.
            if (isNew) { communicationService.RefreshClassifierModelListing(); }
        }

        protected void LogException(Exception exception)
        {
            // The exception is logged with an empty message.
            logSource.Log(exception, "");
        }
        #endregion
    }
}

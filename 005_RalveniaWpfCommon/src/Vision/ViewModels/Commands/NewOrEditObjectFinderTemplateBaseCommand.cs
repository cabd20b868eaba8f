/*
 * Shared steps for creating or editing an object finder template through a working template named
 * "@Edit" on the vision engine. Subclasses call PrepareTemplateForEdit first, then EditTemplate,
 * usually on the UI dispatcher. For a new template, EditTemplate has the user pick a camera and
 * acquires an image from it. For an existing template, it checks that the stored camera still
 * exists and loads "@Edit" into the engine. Both paths then show the training process and wait for
 * the engine after each request; new templates also trigger a list refresh afterwards.
 */
using System;
using System.Linq;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{

    public abstract class NewOrEditObjectFinderTemplateBaseCommand: BackgroundCommandBase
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
        public NewOrEditObjectFinderTemplateBaseCommand(ILogService logService, IVisionPromptService visionPromptService, IVisionEngineClientService communicationService)
            :base( logService)
        {
            this.logSource = logService.GetLogSource("NewOrEditClassifierModelBaseCommand");
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
        }
        #endregion

        #region Methods - Protected

        protected void PrepareTemplateForEdit(ObjectFinderTemplateInformation template, bool isNew) 
        {
            communicationService.DeleteObjectFinderTemplate("@Edit");
            Wait(() => { return !communicationService.IsRunning; }, 10000);

            if (isNew) { communicationService.ReadDefaultObjectFinderTemplateSettings(template); }
            else { communicationService.CopyObjectFinderTemplate(template.Name, "@Edit"); }
            Wait(() => { return !communicationService.IsRunning; }, 10000);
        }

        protected void EditTemplate(ObjectFinderTemplateInformation selection, bool isNew)
        {
            var cameraList = communicationService.Cameras;

            RemoteCamera selectedCamera = null;
            if (isNew)
            {
                // Cancelling camera selection returns before an image is acquired or training is
                // shown.
                if (!visionPromptService.ShowCameraSelectionUI(cameraList, out selectedCamera)) return;
                selection.CameraNumber = selectedCamera.CameraNumber;

                // An image is acquired from the chosen camera, and the method waits for the engine
                // before training starts.
                communicationService.AcquireImage(selection.CameraNumber);
                Wait(() => { return !communicationService.IsRunning; }, 10000);
            }
            else
            {
                var cameraNumber = selection.CameraNumber;
                // The stored camera number must match a camera the engine reports. If none
                // matches, the user is notified and no training is shown.
                selectedCamera = cameraList.FirstOrDefault( c => c.CameraNumber == cameraNumber);
                if (selectedCamera == null)
                {
                    visionPromptService.NotifyInvalidModelOrTemplateCameraNumber(cameraNumber);
                    return;
                }

                // Loads the "@Edit" copy made by PrepareTemplateForEdit and waits for the engine
                // before showing the UI.
                communicationService.LoadObjectFinderTemplate("@Edit");
                Wait(() => { return !communicationService.IsRunning; }, 10000);
            }
            // Unlike the classifier version, the training UI is told whether the template is new.
            visionPromptService.ShowObjectFinderTemplateTrainProcess(selectedCamera, selection, isNew);

            // Only new templates trigger a list refresh so that they appear in the engine's
            // listing.
            if (isNew) { communicationService.RefreshObjectFinderTemplates(); }
        }

        protected void LogException(Exception exception)
        {
            logSource.Log(exception, "");
        }
        #endregion
    }
}

/*
 * Trains an object finder template from a new camera picture and saves it under the configured
 * model name. The work is done on a scratch template named @Edit: it is cleared, given the camera
 * number, photographed and trained. Only if training succeeds is the real model deleted and
 * replaced by a copy of the scratch template, and the template list refreshed. Each vision engine
 * call is followed by a wait, and the scratch template is deleted in a finally block however the
 * run ends.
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
using System;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.ObjectFinder.Steps
{
    public class ObjectFinderTrainCommand : BackgroundCommandBase
    {
        private readonly ILanguageService languageService;
        private readonly IVisionEngineClientService visionEngineClientService;
        private readonly ObjectFinderVisionProperties properties;

        public ObjectFinderTrainCommand(ILanguageService languageService, ILogService logService, IVisionEngineClientService visionEngineClientService, ObjectFinderVisionProperties properties) : base(logService)
        {
            this.languageService = languageService;
            this.visionEngineClientService = visionEngineClientService;
            this.properties = properties;
        }

        protected override bool OnCanExecute()
        {
            return visionEngineClientService.IsConnected && !visionEngineClientService.IsRunning && !IsRunning;
        }

        protected override void OnExecute()
        {
            var tempModel = "@Edit";

            bool trainingCompleted = false;
            int errorCode = 0;
            // Training reports its result through this callback. The wait after
            // TrainObjectFinderTemplate therefore watches trainingCompleted, not the engine's
            // running flag.
            var callback = new Action<int>((code) =>
            {
                trainingCompleted = true;
                errorCode = code;
            });

            try
            {
                visionEngineClientService.DeleteObjectFinderTemplate(tempModel);
                // Each step waits, with a limit of 10000, until the engine is idle before the next
                // request is sent, so the requests do not overlap.
                Wait(() => !visionEngineClientService.IsRunning, 10000);

                var templateInformation = new ObjectFinderTemplateInformation(tempModel)
                {
                    CameraNumber = properties.CameraNumber
                };
                visionEngineClientService.SetObjectFinderTemplateSettings(templateInformation);
                Wait(() => !visionEngineClientService.IsRunning, 10000);

                visionEngineClientService.TakeObjectFinderTemplatePicture(tempModel);
                Wait(() => !visionEngineClientService.IsRunning, 10000);

                visionEngineClientService.TrainObjectFinderTemplate(tempModel, callback);
                Wait(() => trainingCompleted, 10000);

                // Only negative codes count as failure; zero or positive means success. A negative
                // code is cast to ControllerError to get a translated message, and the delete and
                // copy below are skipped, so the existing model stays intact.
                if (errorCode < 0)
                {
                    throw new ApplicationException(languageService.GetLanguageText((ControllerError) errorCode));
                }

                visionEngineClientService.DeleteObjectFinderTemplate(properties.ModelName);
                Wait(() => !visionEngineClientService.IsRunning, 10000);

                visionEngineClientService.CopyObjectFinderTemplate(tempModel, properties.ModelName);
                Wait(() => !visionEngineClientService.IsRunning, 10000);

                visionEngineClientService.RefreshObjectFinderTemplates();
                Wait(() => !visionEngineClientService.IsRunning, 10000);
            }
            finally
            {
                // No wait follows this delete, so the command can return while the engine is still
                // removing the scratch template.
                visionEngineClientService.DeleteObjectFinderTemplate(tempModel);
            }
        }
    }
}

/*
 * Runs the vision engine's automatic camera-settings routine as a background command for the
 * acquisition tool held in the shared VisionSettings, and turns a negative result into a localized
 * exception. OnCanExecute allows a run only while the engine is connected and idle. OnExecute
 * sends the request, blocks until the engine stops running, and then checks the status that the
 * callback captured.
 */
using System;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Processes.Vision
{
    public class AutoSetSettingsCommand : BackgroundCommandBase
    {
        private readonly ILanguageService languageService;
        private readonly IVisionEngineClientService communicationService;
        /// <summary>
        /// Read when the command runs, so the acquisition tool and both thresholds are the values
        /// current at execution time.
        /// </summary>
        private readonly VisionSettings settings;

        public AutoSetSettingsCommand(ILogService logService, 
            ILanguageService languageService,
            IVisionEngineClientService communicationService, 
            VisionSettings settings) : base(logService)
        {
            this.languageService = languageService;
            this.communicationService = communicationService;
            this.settings = settings;
        }

        protected override bool OnCanExecute()
        {
            return communicationService.IsConnected && 
                !communicationService.IsRunning && 
                settings.AcquisitionTool != null;
        }

        protected override void OnExecute()
        {
            VisionToolInstance tool = settings.AcquisitionTool;

            // Checked again because OnCanExecute and OnExecute are separate calls; with no tool
            // nothing is sent and the command ends without error.
            if (tool == null)
            {
                return;
            }

            // Only the first callback argument is kept. It stays 0, which counts as success, if
            // the callback never runs before the wait ends.
            int status = 0;

            communicationService.AutoSettings(tool.CameraNumber, settings.AutoSettingsGainThreshold, settings.AutoSettingsContrastThreshold, tool.InstanceName,
                (s, w, b, i, sh) =>
                {
                    status = s;
                });

            // Blocks for at most 3 minutes (180000 ms) until the engine reports that it is no
            // longer running.
            base.Wait(() => !communicationService.IsRunning, (int)TimeSpan.FromMinutes(3).TotalMilliseconds);

            // A negative status maps straight onto a ControllerError value, e.g. -5 becomes
            // (ControllerError)-5, and that value's localized text becomes the exception message.
            if (status < 0)
            {
                var controllerError = (ControllerError)status;
                throw new InvalidOperationException(languageService.GetLanguageText(controllerError));
            }
        }
    }
}

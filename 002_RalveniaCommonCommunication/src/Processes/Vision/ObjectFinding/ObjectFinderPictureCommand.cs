/*
 * Runs as a background command that puts the vision engine into template capture and takes a
 * template picture. OnExecute makes three requests in a fixed order: start the configured vision
 * process, send the template settings, then take the picture into "@Edit". After each request it
 * waits for the service to leave its running state, so no request overlaps the previous one. The
 * settings object is supplied by the caller.
 */
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Processes.Vision.ObjectFinding
{
    public class ObjectFinderPictureCommand : BackgroundCommandBase
    {
        #region Members

        private readonly ILanguageService languageService;
        private readonly IVisionEngineClientService communicationService;
        private readonly ObjectFinderTrainSettings settings;

        #endregion

        #region Constructor

        public ObjectFinderPictureCommand(ILogService logService, ILanguageService languageService,
                IVisionEngineClientService communicationService, ObjectFinderTrainSettings settings) : base(logService)
        {
            this.languageService = languageService;
            this.communicationService = communicationService;
            this.settings = settings;
        }

        #endregion

        #region Command Overrides

        /// <summary>
        /// Enabled only when the service is connected, the service is idle, and this command is not
        /// already executing.
        /// </summary>
        protected override bool OnCanExecute()
        {
            return communicationService.IsConnected && !communicationService.IsRunning && !IsRunning;
        }

        protected override void OnExecute()
        {
            // Run the Vision-Process    
            communicationService.RunVisionProcess(settings.VisionProcess.ProcessName);
            // Each wait holds the sequence until the service is no longer running, bounded by the
            // 10000 limit passed to Wait.
            Wait(() => { return !communicationService.IsRunning; }, 10000);

            // Set Template Settings
            communicationService.SetObjectFinderTemplateSettings(settings.TemplateInformation);
            Wait(() => { return !communicationService.IsRunning; }, 10000);

            // Take Template Picture
            communicationService.TakeObjectFinderTemplatePicture("@Edit");
            Wait(() => { return !communicationService.IsRunning; }, 10000);
        }

        #endregion
    }
}

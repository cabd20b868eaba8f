using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Processes.Vision.ObjectFinding
{
    public class ObjectFinderUpdateOffsetCommand : BackgroundCommandBase
    {
        #region Members

        private readonly ILanguageService languageService;
        private readonly IVisionEngineClientService communicationService;
        private readonly ObjectFinderTrainSettings settings;

        #endregion

        #region Constructor

        public ObjectFinderUpdateOffsetCommand(ILogService logService, ILanguageService languageService,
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
            // Unlike the picture command, this does not check whether the engine is already
            // running.
            return communicationService.IsConnected && !IsRunning;
        }

        protected override void OnExecute()
        {
            // Set the current values to the the VE 
            communicationService.SetObjectFinderTemplateSettings(settings.TemplateInformation);
            // Each engine call is followed by a wait of up to 10000 for the engine to go idle, so
            // the next request does not overlap a running one.
            Wait(() => { return !communicationService.IsRunning; }, 10000);

            // Must Set Values in the VE, before the save command will work. 
            communicationService.SaveObjectFinderTemplate("@Edit");
            Wait(() => { return !communicationService.IsRunning; }, 10000);

            // Indicate it's okay to Save the template
            // This needs to be set after the previous save to prevent it from being resent
            settings.OffsetSet = true;

            // Save to Edit
            communicationService.DeleteObjectFinderTemplate(settings.TemplateInformation.Name);
            Wait(() => { return !communicationService.IsRunning; }, 10000);

            // The named template must be deleted first so the copy from "@Edit" replaces it.
            communicationService.CopyObjectFinderTemplate("@Edit", settings.TemplateInformation.Name);
            Wait(() => { return !communicationService.IsRunning; }, 10000);
		}

        #endregion
    }
}

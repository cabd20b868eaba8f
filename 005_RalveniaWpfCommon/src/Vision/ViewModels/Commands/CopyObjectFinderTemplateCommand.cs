/*
 * Copies the object finder template that is selected elsewhere to a new name on the vision engine.
 * The selection comes from a supplied delegate that is called on every read, so the command always
 * follows the current selection. The command is enabled only while connected, while the work
 * source is idle and while a template is selected. It asks the user for the new name, pre-filled
 * with the old one, before sending the copy request.
 */
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class CopyObjectFinderTemplateCommand : CommandBase
    {
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workingSource;
        private readonly Func<ObjectFinderTemplateInformation> selectedTemplateSource;

        public bool IsConnected => communicationService.IsConnected;
        /// <summary>
        /// Invokes the delegate on each access, so OnCanExecute and OnExecute can see different
        /// templates if the selection changes in between.
        /// </summary>
        private ObjectFinderTemplateInformation SelectedTemplate => selectedTemplateSource.Invoke();
        public CopyObjectFinderTemplateCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workingSource, 
            Func<ObjectFinderTemplateInformation> selectedTemplateSource)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workingSource = workingSource;
            this.selectedTemplateSource = selectedTemplateSource;
        }
        protected override bool OnCanExecute() => IsConnected && !workingSource.IsRunning && SelectedTemplate != null;
        protected override void OnExecute()
        {
            // Read once into a local so the null check, the prompt text and the copy request all
            // use one template, even if the selection changes while the prompt is open; the null
            // check covers a selection cleared after the enable check.
            ObjectFinderTemplateInformation selection = SelectedTemplate;
            if (selection == null) return;
            // prompt user for name
            if (!visionPromptService.ShowObjectFinderTemplateNameUI(selection.Name, out string newName)) return;
            // execute the command
            communicationService.CopyObjectFinderTemplate(selection.Name, newName);
        }
    }
}

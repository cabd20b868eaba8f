/*
 * Deletes the currently selected object finder template from the vision engine after the user
 * confirms. The selection delegate is invoked on every read. The command is enabled only while
 * connected, while the work source is idle and while a template is selected. A declined
 * confirmation sends nothing.
 */
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class DeleteObjectFinderTemplateCommand : CommandBase
    {
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workingSource;
        private readonly Func<ObjectFinderTemplateInformation> selectedTemplateSource;

        public bool IsConnected => communicationService.IsConnected;
        private ObjectFinderTemplateInformation SelectedTemplate => selectedTemplateSource.Invoke();
        public DeleteObjectFinderTemplateCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workingSource,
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
            // Taken once so the null check, the confirmation text and the delete request all name
            // the same template; the null check covers a selection cleared after the enable check.
            ObjectFinderTemplateInformation selection = SelectedTemplate;
            if (selection == null) return;
            // confirm delete
            if (!visionPromptService.ConfirmObjectFinderTemplateDelete(selection.Name)) return;
            // execute the command
            communicationService.DeleteObjectFinderTemplate(selection.Name);
        }
    }
}

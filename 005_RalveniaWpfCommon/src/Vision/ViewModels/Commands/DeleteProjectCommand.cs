/*
 * Deletes the engine's active project after the user confirms. The owner's clearSelectionsHelper
 * runs before any engine call. When there is no active project name the engine project is cleared
 * instead of being deleted by name.
 */
using System;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class DeleteProjectCommand : CommandBase
    {
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workSource;
        /// <summary>
        /// Action supplied by the owner; invoked once per confirmed delete, before the engine call.
        /// </summary>
        private readonly Action clearSelectionsHelper;

        public bool IsConnected { get { return communicationService.IsConnected; } }

        public DeleteProjectCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource, Action clearSelectionsHelper)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.clearSelectionsHelper = clearSelectionsHelper;
        }

        protected override bool OnCanExecute()
        {
            return IsConnected && !workSource.IsRunning;
        }

        protected override void OnExecute()
        {
            // May be null or empty; the confirmation is still shown with that value.
            string projectName = communicationService.ActiveProjectName;
            if (visionPromptService.ConfirmVisionProjectDelete(projectName))
            {
                clearSelectionsHelper();
                // With a null or empty name there is nothing to pass to DeleteProject, so
                // ClearProject is sent instead.
                if (!string.IsNullOrEmpty(projectName))
                {
                    communicationService.DeleteProject(projectName);
                }
                else
                {
                    communicationService.ClearProject();
                }
            }
        }
    }
}

/*
 * Deletes the selected classifier model from the vision engine after the user confirms.
 * OnCanExecute requires a connection, no running work, and a selected model with a non-empty name.
 * OnExecute reads the selection again through the supplied delegate and asks for confirmation by
 * model name. It sends the delete request only when the user confirms.
 */
using System;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class DeleteClassifierModelCommand: CommandBase
    {
        #region Services
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workingSource;
        #endregion

        #region Sources
        /// <summary>
        /// This delegate is called on each access, so the command always acts on the current view
        /// selection.
        /// </summary>
        private readonly Func<ClassifierModelInformation> selectedModelSource;
        #endregion

        #region Properties
        public bool IsConnected { get { return communicationService.IsConnected; } }
        private ClassifierModelInformation SelectedModel { get { return selectedModelSource(); } }
        #endregion

        #region Constructor
        public DeleteClassifierModelCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workingSource, Func<ClassifierModelInformation> selectedModelSource)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workingSource = workingSource;
            this.selectedModelSource = selectedModelSource;
        }
        #endregion

        #region Methods - Protected

        protected override bool OnCanExecute()
        {
            if (IsConnected && !workingSource.IsRunning)
            {
                // A missing selection or an empty model name disables the command.
                return ! string.IsNullOrEmpty( SelectedModel?.Name );
            }
            return false;
        }
        

        protected override void OnExecute()
        {
            var model = SelectedModel;
            // The selection may have been cleared since CanExecute ran.
            if (model == null) return;

            var confirmed = visionPromptService.ConfirmClassifierModelDelete(model.Name);
            // If the user declines, the model is left untouched.
            if (!confirmed) { return; }

            communicationService.DeleteClassifierModel(model.Name);
        }
        #endregion
    }
}

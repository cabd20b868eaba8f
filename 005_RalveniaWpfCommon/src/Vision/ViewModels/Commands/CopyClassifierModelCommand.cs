/*
 * Copies the selected classifier model on the vision engine under a name the user enters.
 * OnCanExecute enables the command only when the engine is connected, no work is running, and the
 * selected model has a non-empty name. OnExecute reads the selection again, opens the name prompt
 * with the current name filled in, and sends the copy request only if the user accepts the prompt.
 */
using System;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class CopyClassifierModelCommand: CommandBase
    {
        #region Services
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workingSource;
        #endregion

        #region Sources
        /// <summary>
        /// This delegate is called on every access to SelectedModel, so the command uses whatever
        /// the view has selected at that moment instead of a stored value.
        /// </summary>
        private readonly Func<ClassifierModelInformation> selectedModelSource;
        #endregion

        #region Properties
        public bool IsConnected { get { return communicationService.IsConnected; } }
        private ClassifierModelInformation SelectedModel { get { return selectedModelSource(); } }
        #endregion

        #region Constructor
        public CopyClassifierModelCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workingSource, Func<ClassifierModelInformation> selectedModelSource)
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
            if (IsConnected  && !workingSource.IsRunning)
            {
                // A null selection and a model with a null or empty name both disable the command.
                return !string.IsNullOrEmpty(SelectedModel?.Name);
            }
            return false;
        }
        

        protected override void OnExecute()
        {
            var model = SelectedModel;

            // The selection can change between CanExecute and Execute, so a null is checked again
            // here.
            if (model == null) return;

            string copyModelName;
            var gotModelName = visionPromptService.ShowClassifierModelNameUI( model.Name, out copyModelName);
            // If the user cancels the prompt, nothing is sent to the engine.
            if (!gotModelName) return;

            communicationService.CopyClassifierModel(model.Name, copyModelName);
        }
        #endregion
    }
}

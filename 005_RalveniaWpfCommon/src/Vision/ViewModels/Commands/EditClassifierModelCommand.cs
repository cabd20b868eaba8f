/*
 * Opens the training UI for an existing classifier model. OnExecute first calls
 * PrepareModelForEdit with isNew false, which copies the selected model into the engine's "@Edit"
 * working model. It then queues EditModel on the WPF dispatcher, where the model's stored camera
 * is looked up and the training process is shown. Unlike the copy and delete commands, this
 * command only needs a non-null selection and does not check the model name.
 */
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using System;
using System.Windows;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class EditClassifierModelCommand : NewOrEditClassifierModelBaseCommand
    {
        #region Services
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workingSource;
        #endregion

        #region Sources
        /// <summary>
        /// This delegate is evaluated on every access, so the command follows the view's current
        /// selection.
        /// </summary>
        private readonly Func<ClassifierModelInformation> selectedModelSource;
        #endregion

        #region Properties
        private ClassifierModelInformation SelectedModel { get { return selectedModelSource(); } }
        #endregion

        #region Constructor
        public EditClassifierModelCommand(ILogService logService, IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workingSource, Func<ClassifierModelInformation> selectedModelSource)
            :base( logService, visionPromptService, communicationService)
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
            // Connection and running state come from the base class and the working source, and
            // the selection must not be null.
            return IsConnected && !workingSource.IsRunning && SelectedModel != null;
        }
        

        protected override void OnExecute()
        {
            var selection = SelectedModel;
            // The selection is checked again because it can change between CanExecute and Execute.
            if (selection == null) return;

            // This runs before the dispatcher call, and it waits for the engine to finish deleting
            // and copying the "@Edit" model.
            PrepareModelForEdit(selection, false);

            Action editAction = () => { 
                try
                {
                    EditModel(selection, false);  
                }                
                catch(Exception ex) { LogException(ex); }
            };
            // Exceptions from the queued edit are logged inside the action, because BeginInvoke
            // does not return them to this method.
            Application.Current.Dispatcher.BeginInvoke(editAction);
        }
        #endregion
    }
}

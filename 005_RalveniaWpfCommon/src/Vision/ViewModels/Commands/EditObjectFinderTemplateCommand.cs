/*
 * Opens the training UI for an existing object finder template. OnExecute calls
 * PrepareTemplateForEdit with isNew false, which deletes any "@Edit" template and copies the
 * selected one into it. It then queues EditTemplate on the WPF dispatcher. EditTemplate loads
 * "@Edit", finds the template's stored camera, and shows the training process. The command is
 * enabled only while the engine is connected, no work is running, and a template is selected.
 */
using System;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using System.Windows;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class EditObjectFinderTemplateCommand: NewOrEditObjectFinderTemplateBaseCommand
    {
       
        #region Services
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workingSource;
        #endregion
        
        #region Sources
        /// <summary>
        /// This delegate is called on every access to SelectedTemplate, so no selection is stored
        /// in the command.
        /// </summary>
        private readonly Func<ObjectFinderTemplateInformation> selectedTemplateSource;
        #endregion
        
        #region Properties
        private ObjectFinderTemplateInformation SelectedTemplate { get { return selectedTemplateSource(); } }
        #endregion

        #region Constructor
        public EditObjectFinderTemplateCommand(ILogService logService, IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workingSource, Func<ObjectFinderTemplateInformation> selectedTemplateSource)
            :base( logService, visionPromptService, communicationService)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workingSource = workingSource;
            this.selectedTemplateSource = selectedTemplateSource;
        }
        #endregion

        #region Methods - Protected

        protected override bool OnCanExecute()
        {
            return IsConnected && !workingSource.IsRunning && SelectedTemplate != null;
        }
       

        protected override void OnExecute()
        {
            var selection = SelectedTemplate;
            // The selection is checked again here because it may have changed since CanExecute
            // ran.
            if (selection == null) return;

            // Engine preparation finishes before the UI is queued, because each engine call in the
            // base class is followed by a wait.
            PrepareTemplateForEdit(selection, false);

            Action editAction = () => { 
                try
                {
                    EditTemplate(selection, false);  
                }                
                catch(Exception ex) { LogException(ex); }
            };
            // The edit runs later on the UI thread, and any exception is logged inside the action
            // instead of being raised here.
            Application.Current.Dispatcher.BeginInvoke(editAction);
        }
        #endregion
    }
}

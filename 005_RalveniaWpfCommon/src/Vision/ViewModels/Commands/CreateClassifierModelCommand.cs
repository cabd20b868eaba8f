/*
 * Creates a new classifier model in two stages. OnBeforeExecution asks for a name and refuses any
 * name the engine already lists. It then stores a fresh ClassifierModelInformation in
 * modelDetails. OnExecute passes that object to the base class to prepare the engine with default
 * settings. It then queues the camera selection and training UI on the WPF dispatcher.
 * OnCanExecute needs only a connection and no running work, because creation does not depend on a
 * selection.
 */
using System.Linq;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using System;
using System.Windows;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class CreateClassifierModelCommand : NewOrEditClassifierModelBaseCommand
    {
        #region Services
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workingSource;
        #endregion
        
        #region Properties
        /// <summary>
        /// Set only by OnBeforeExecution after a unique name is accepted. OnExecute returns early
        /// while this field is still null.
        /// </summary>
        private ClassifierModelInformation modelDetails;
        #endregion

        #region Constructor
        public CreateClassifierModelCommand(ILogService logService, IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workingSource)
            :base( logService, visionPromptService, communicationService)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workingSource = workingSource;
        }
        #endregion

        #region Methods - Protected

        protected override bool OnCanExecute()
        {
            return IsConnected && !workingSource.IsRunning;
        }

        protected override bool OnBeforeExecution()
        {
            string modelName;
            // The prompt starts with an empty name, and a cancel stops the command before
            // execution.
            var gotName = visionPromptService.ShowClassifierModelNameUI( "", out modelName);
            if (!gotName) return false;

            // The comparison ignores case, so "Parts" is reported as a duplicate when "PARTS"
            // already exists.
            var exists = communicationService.ClassifierModels.Any(m => string.Compare(m.Name, modelName, true) == 0);
            if (exists)
            {
                visionPromptService.NotifyDuplicateModelName(modelName);
                return false;
            }
            modelDetails = new ClassifierModelInformation(modelName);
            return true;
        }

        protected override void OnExecute()
        {
            var selection = modelDetails;
            if (selection == null) return;

            // Preparing with isNew true reads default settings into the new object before any UI
            // is shown.
            PrepareModelForEdit(selection, true);

            Action editAction = () => { 
                try
                {
                    EditModel(selection, true);  
                }                
                catch(Exception ex) { LogException(ex); }
            };
            // The edit is queued on the UI dispatcher. Because BeginInvoke does not rethrow to
            // this method, exceptions are caught inside the action and logged.
            Application.Current.Dispatcher.BeginInvoke(editAction);
        }
        #endregion
    }
}

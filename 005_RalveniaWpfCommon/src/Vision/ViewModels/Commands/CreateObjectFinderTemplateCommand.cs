/*
 * Creates a new object finder template and opens it for editing. OnBeforeExecution asks for a name
 * starting from an empty string and rejects it with a notice when an existing template already has
 * that name, ignoring case. Otherwise it stores a fresh template object in a field. OnExecute then
 * has the base class prepare that template and queues the edit UI on the WPF dispatcher. The field
 * is the only link between the two steps, so OnExecute does nothing if no template was stored.
 */
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using System;
using System.Linq;
using System.Windows;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class CreateObjectFinderTemplateCommand : NewOrEditObjectFinderTemplateBaseCommand
    {
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly Wpf.Common.Resources.Services.Working.IWorkingSource workingSource;
        /// <summary>
        /// Written by OnBeforeExecution and read by OnExecute; nothing shown clears it, so it keeps
        /// the last created template.
        /// </summary>
        private ObjectFinderTemplateInformation templateInformation;

        public CreateObjectFinderTemplateCommand(ILogService logService, IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, 
            Wpf.Common.Resources.Services.Working.IWorkingSource workingSource) :
            base(logService, visionPromptService, communicationService)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workingSource = workingSource;
        }
        /// <summary>
        /// Unlike the copy and delete commands, no selection is needed, only a connection and an
        /// idle work source.
        /// </summary>
        protected override bool OnCanExecute() => IsConnected && !workingSource.IsRunning;
        protected override bool OnBeforeExecution()
        {
            string templateName;
            if (!visionPromptService.ShowObjectFinderTemplateNameUI("", out templateName))
            {
                return false;
            }
            // check if this template name is new
            if (communicationService.ObjectFinderTemplates.Any(t => string.Compare(t.Name, templateName, true) == 0))
            {
                // The match passes true for ignoreCase, so for example "Part" collides with an
                // existing "PART" and the user is notified instead of a template being created.
                visionPromptService.NotifyDuplicateObjectFinderTemplateName(templateName);
                return false;
            }
            // create the new template
            templateInformation = new ObjectFinderTemplateInformation(templateName);
            return true;
        }
        protected override void OnExecute()
        {
            ObjectFinderTemplateInformation selection = templateInformation;
            if (selection == null) return;
            // before editing, ensure a training image is accessible for the template training
            PrepareTemplateForEdit(selection, true);
            // launch the UI on the UI thread
            Action editTemplateAction = () =>
            {
                try
                {
                    EditTemplate(selection, true);
                }
                catch (Exception ex)
                {
                   LogException(ex);
                }
            };
            // BeginInvoke returns at once, so OnExecute finishes before the editor opens; any
            // exception from EditTemplate is caught and logged inside the lambda rather than
            // reaching this method.
            Application.Current.Dispatcher.BeginInvoke(editTemplateAction, null);
        }
    }
}

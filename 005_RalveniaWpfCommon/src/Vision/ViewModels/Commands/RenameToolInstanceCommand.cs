/*
 * Renames one selected vision tool instance by writing a new value into its property called
 * "name". The command is enabled only when exactly one instance is selected, the client is
 * connected and the work source is idle. OnExecute finds the tool type matching the instance's
 * TypeName and shows the name prompt for that type. It rejects a name already used by any
 * instance, ignoring case, and then assigns the string to the property. Every step that finds
 * nothing returns without a message, apart from the duplicate notice.
 */
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;
using System.Linq;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class RenameToolInstanceCommand : CommandBase
    {

        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workSource;
        private readonly Func<VisionToolInstance[]> toolInstancesFunction;

        public bool IsConnected => communicationService.IsConnected;
        public VisionToolInstance[] SelectedToolInstances => toolInstancesFunction.Invoke();

        public RenameToolInstanceCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource,
            Func<VisionToolInstance[]> toolInstancesFunction)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.toolInstancesFunction = toolInstancesFunction;
        }
        protected override bool OnCanExecute()
        {
            // Length is read straight from the delegate's array, so the delegate must return an
            // array, empty when nothing is selected; exactly one element enables the command.
            return IsConnected && !workSource.IsRunning && SelectedToolInstances.Length == 1;
        }

        protected override void OnExecute()
        {
            string newToolName;
            VisionToolInstance selection = SelectedToolInstances.FirstOrDefault();
            if (selection == null) return;
            // string.Compare is called without ignoreCase here, so the type lookup is case
            // sensitive, unlike the duplicate and property name checks below.
            VisionToolType type = communicationService.VisionToolTypes.FirstOrDefault(t => string.Compare(t.TypeName, selection.TypeName) == 0);
            if (type == null)
            {
                return;
            }
            if (!visionPromptService.ShowCreateVisionToolUI(type, false, out newToolName))
            {
                return;
            }
            // verify that the name is new
            if (communicationService.VisionToolInstances.Any(t => string.Compare(t.InstanceName, newToolName, true) == 0))
            {
                visionPromptService.NotifyDuplicateToolInstanceName(newToolName);
                return;
            }
            // Property names match ignoring case, so "Name" or "NAME" also qualifies; if no such
            // property exists the new name is dropped silently.
            VisionToolInstanceProperty visionToolInstanceProperty = selection.Properties.FirstOrDefault(p => string.Compare(p.PropertyName, "name", true) == 0);
            if (visionToolInstanceProperty == null)
            {
                return;
            }
            visionToolInstanceProperty.CurrentValueAsString = newToolName;
        }
    }
}

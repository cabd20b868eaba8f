/*
 * Copies one selected vision tool instance to a new instance name entered by the user. The tool's
 * type is looked up by TypeName in the engine's list of tool types and passed to the create-tool
 * prompt. CopyVisionTool is then sent with the old and new instance names once the prompt returns
 * true.
 */
using System;
using System.Linq;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class CopyToolInstanceCommand : CommandBase
    {
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workSource;
        private readonly Func<VisionToolInstance[]> toolInstancesFunction;

        public bool IsConnected { get { return communicationService.IsConnected; } }
        public VisionToolInstance[] SelectedToolInstances { get { return toolInstancesFunction(); } }

        public CopyToolInstanceCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource, Func<VisionToolInstance[]> toolInstancesFunction)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.toolInstancesFunction = toolInstancesFunction;
        }

        protected override bool OnCanExecute()
        {
            // Exactly one selection is required, so two or more selected tools disable copying,
            // and OnExecute only needs the first element.
            return IsConnected && !workSource.IsRunning && SelectedToolInstances.Length == 1;
        }

        protected override void OnExecute()
        {
            // FirstOrDefault gives null for an empty array, which ends the call quietly.
            var selectedTool = SelectedToolInstances.FirstOrDefault();
            if (selectedTool == null)
                return;

            // If the engine lists no type with this TypeName, no prompt is shown and the command
            // returns without doing anything.
            var toolType = communicationService.VisionToolTypes.FirstOrDefault(ttype => ttype.TypeName == selectedTool.TypeName);
            if (toolType == null)
                return;

            string inputValue;
            // The prompt result alone decides whether the copy is sent; the same true argument is
            // passed by CreateToolInstanceCommand.
            if (visionPromptService.ShowCreateVisionToolUI(toolType, true, out inputValue))
            {
                communicationService.CopyVisionTool(selectedTool.InstanceName, inputValue);
            }
        }
    }
}

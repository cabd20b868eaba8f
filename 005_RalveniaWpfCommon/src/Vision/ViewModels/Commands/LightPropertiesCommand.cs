/*
 * Opens the light change display for the selected vision tool instance when it is of type
 * LightControl. The selection comes from the owner's delegate on every read, so enablement and
 * execution both use the current selection.
 */
using System;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class LightPropertiesCommand : CommandBase
    {
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workSource;
        private readonly Func<VisionToolInstance> toolInstanceFunction;

        public bool IsConnected { get { return communicationService.IsConnected; } }
        public bool IsToolInstanceSelected { get { return SelectedToolInstance != null; } }
        public VisionToolInstance SelectedToolInstance { get { return toolInstanceFunction(); } }
        /// <summary>
        /// A null selection yields null, which does not equal "LightControl", so the property is
        /// false instead of throwing.
        /// </summary>
        public bool IsLightControlTool { get { return SelectedToolInstance?.TypeName == "LightControl"; } }

        public LightPropertiesCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource, Func<VisionToolInstance> toolInstanceFunction)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.toolInstanceFunction = toolInstanceFunction;
        }

        protected override bool OnCanExecute()
        {
            // Connected, a tool selected, of type LightControl, and no running work; unlike the
            // process commands here, live mode is not checked.
            return IsConnected && IsToolInstanceSelected && IsLightControlTool && !workSource.IsRunning;
        }

        protected override void OnExecute()
        {
            // Single read of the delegate; the null check covers a selection cleared after the
            // enable test.
            var toolInstance = SelectedToolInstance;
            if (toolInstance != null)
            {
                visionPromptService.ShowLightChangeDisplay(toolInstance);
            }
        }
    }
}

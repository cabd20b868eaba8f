/*
 * Enables and runs a command that opens the acquire video display for the selected vision tool
 * instance. The selection is not stored: each read of SelectedToolInstance calls the owner's
 * delegate, so OnCanExecute and OnExecute both see the current selection.
 */
using System;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class AcquirePropertiesCommand : CommandBase
    {
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workSource;
        /// <summary>
        /// Delegate supplied by the owner that returns the current tool selection, or null when
        /// nothing is selected.
        /// </summary>
        private readonly Func<VisionToolInstance> toolInstanceFunction;

        public bool IsConnected { get { return communicationService.IsConnected; } }
        public bool IsToolInstanceSelected { get { return SelectedToolInstance != null; } }
        public VisionToolInstance SelectedToolInstance { get { return toolInstanceFunction(); } }
        /// <summary>
        /// The null-conditional compare turns no selection into null, which is not equal to
        /// "Acquire", so the result is false instead of an exception.
        /// </summary>
        public bool IsAcquireTool { get { return SelectedToolInstance?.TypeName == "Acquire"; } }

        public AcquirePropertiesCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource, Func<VisionToolInstance> toolInstanceFunction)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.toolInstanceFunction = toolInstanceFunction;
        }

        protected override bool OnCanExecute()
        {
            // All four checks must hold: connected to the engine, a tool selected, that tool of
            // type Acquire, and no work running on the working source.
            return IsConnected && IsToolInstanceSelected && IsAcquireTool && !workSource.IsRunning;
        }

        protected override void OnExecute()
        {
            // Read once into a local so the delegate is not called twice; the null check covers a
            // selection cleared after the enable test passed.
            var toolInstance = SelectedToolInstance;
            if(toolInstance != null)
            {
                visionPromptService.ShowAcquireVideoDisplay(toolInstance);
            }
        }
    }
}

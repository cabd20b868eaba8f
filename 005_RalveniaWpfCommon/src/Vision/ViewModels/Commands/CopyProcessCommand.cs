/*
 * Copies the selected vision process on the engine under a new name typed by the user. OnExecute
 * asks the prompt service for the name and sends CopyVisionProcess with the source and new names
 * only when the prompt returns true.
 */
using System;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class CopyProcessCommand : CommandBase
    {
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workSource;
        private readonly Func<VisionProcessItem> processFunction;

        public bool IsConnected { get { return communicationService.IsConnected; } }
        public bool IsProcessSelected { get { return SelectedVisionProcess != null; } }
        public VisionProcessItem SelectedVisionProcess { get { return processFunction(); } }

        public CopyProcessCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource, Func<VisionProcessItem> processFunction)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.processFunction = processFunction;
        }

        protected override bool OnCanExecute()
        {
            // Connected, a process selected, no running work and not in live mode; the last two
            // are rechecked on each enable test because they change while the command stays bound.
            return IsConnected && IsProcessSelected && !workSource.IsRunning && !communicationService.IsLive;
        }

        protected override void OnExecute()
        {
            var selectedProcess = SelectedVisionProcess;
            // Rechecked because the delegate may now return null even though the enable test
            // passed earlier.
            if (selectedProcess == null)
                return;

            string inputValue;
            // inputValue is used only when the prompt returns true; a cancelled prompt sends
            // nothing to the engine.
            if(visionPromptService.ShowCreateProcessUI(out inputValue))
            {
                communicationService.CopyVisionProcess(selectedProcess.ProcessName, inputValue);
            }
        }
    }
}

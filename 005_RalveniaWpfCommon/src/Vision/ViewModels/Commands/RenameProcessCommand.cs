/*
 * Renames a vision process by copying it and then deleting the original, as a background command.
 * OnBeforeExecution asks for the new name and rejects any name already used by a process, ignoring
 * case. It stores an accepted name in a field. OnExecute reads that field together with the
 * current selection, copies the selected process to the new name and waits until the engine client
 * no longer reports running. It then deletes the original and waits again. Enabling also requires
 * that the client is not live.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;
using System.Linq;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class RenameProcessCommand : BackgroundCommandBase
    {

        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workSource;
        private readonly Func<VisionProcessItem> processFunction;
        /// <summary>
        /// Shared between the two execution steps; OnExecute returns early when it is null or
        /// empty.
        /// </summary>
        private string newProcessName;

        public bool IsConnected => communicationService.IsConnected;
        public bool IsProcessSelected => SelectedVisionProcess != null;
        public VisionProcessItem SelectedVisionProcess => processFunction.Invoke();

        public RenameProcessCommand(ILogService logService, IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource, 
            Func<VisionProcessItem> processFunction) : base (logService)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.processFunction = processFunction;
        }
        protected override bool OnCanExecute()
        {
            VisionProcessItem selection = SelectedVisionProcess;
            return IsConnected && selection != null && !workSource.IsRunning && !communicationService.IsLive; 
        }
        protected override bool OnBeforeExecution()
        {
            // get name for new process from UI
            if (!visionPromptService.ShowCreateProcessUI(out newProcessName))
            {
                return false;
            }
            
            // validate name that it's actually new
            if (communicationService.VisionProcesses.Any(p => string.Compare(p.ProcessName, newProcessName, true) == 0))
            {
                visionPromptService.NotifyDuplicateProcessName(newProcessName);
                return false;
            }
            return true;
        }
        protected override void OnExecute()
        {
            // The selection is read again here rather than kept from OnBeforeExecution, and its
            // ProcessName is used for both the copy source and the later delete. The delete
            // follows the first Wait, so the original is only removed after the copy wait has
            // returned; both waits use the same 10000 limit.
            VisionProcessItem selection = SelectedVisionProcess;
            string newName = newProcessName;
            // A selection that vanished since the enable check, or an empty name, leaves both
            // processes untouched.
            if (selection == null || string.IsNullOrEmpty(newName)) return;
            // copy to new name
            communicationService.CopyVisionProcess(selection.ProcessName, newName);
            // wait for the copy
            Wait(() => { return !communicationService.IsRunning; }, 10000);
            // delete the original
            communicationService.DeleteVisionProcess(selection.ProcessName);
            // wait for delete
            Wait(() => { return !communicationService.IsRunning; }, 10000);
        }
    }
}

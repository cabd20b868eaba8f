/*
 * Deletes either a whole vision process or a single tool step from a process, depending on what is
 * selected. A selected process is deleted on the engine after confirmation. A selected process
 * tool is removed by sending the process's remaining tool instance names back with UpdateProcess,
 * so the engine's step list is replaced by the shortened one.
 */
using System;
using System.Linq;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class DeleteProcessCommand : CommandBase
    {
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workSource;
        private readonly Func<VisionProcessItem> processFunction;
        private readonly Func<VisionProcessToolInstanceItem> toolInstanceFunction;

        public bool IsConnected { get { return communicationService.IsConnected; } }
        public bool IsProcessSelected { get { return SelectedVisionProcess != null; } }
        public bool IsProcessToolSelected { get { return SelectedVisionProcessToolInstance != null; } }
        public VisionProcessToolInstanceItem SelectedVisionProcessToolInstance { get { return toolInstanceFunction(); } }
        public VisionProcessItem SelectedVisionProcess { get { return processFunction(); } }

        public DeleteProcessCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource, Func<VisionProcessItem> processFunction, Func<VisionProcessToolInstanceItem> toolInstanceFunction)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.processFunction = processFunction;
            this.toolInstanceFunction = toolInstanceFunction;
        }

        protected override bool OnCanExecute()
        {
            // Each delegate is read once into locals so the enable test uses one consistent
            // snapshot of both selections.
            VisionProcessItem selectedProcess = SelectedVisionProcess;
            VisionProcessToolInstanceItem selectedProcessTool = SelectedVisionProcessToolInstance;
            // Either selection is enough; live mode or running work disables deletion.
            return IsConnected && (selectedProcess != null || selectedProcessTool != null) && !workSource.IsRunning && !communicationService.IsLive;
        }

        protected override void OnExecute()
        {
            VisionProcessItem selectedProcess = SelectedVisionProcess;
            // The two branches run independently: if a process and a process tool are both
            // selected, the user is asked twice and each confirmed action is sent.
            if (selectedProcess != null)
            {
                if (visionPromptService.ConfirmVisionProcessDelete(selectedProcess.ProcessName))
                {
                    communicationService.DeleteVisionProcess(selectedProcess.ProcessName);
                }
            }

            VisionProcessToolInstanceItem tool = SelectedVisionProcessToolInstance;
            if(tool != null)
            {
                // The confirmation shows the underlying tool's instance name rather than the
                // process name.
                if (visionPromptService.ConfirmVisionProcessToolDelete(tool.VisionTool.InstanceName))
                {
                    // Filters by reference, so only this exact item is dropped and another step
                    // with the same instance name stays. Example: steps A, B, C with B selected
                    // sends A, C in that order.
                    var toolInstanceNames = tool.Process.VisionTools.Where(t => t != tool).Select(t => t.VisionTool.InstanceName).ToArray();
                    communicationService.UpdateProcess(tool.Process.ProcessName, toolInstanceNames);
                }
            }
        }
    }
}

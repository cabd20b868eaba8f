/*
 * Deletes one or more selected vision tool instances on the engine, built on
 * BackgroundCommandBase. OnBeforeExecution asks for confirmation: a single-tool prompt naming the
 * instance, or an all-tools prompt when several are selected. OnExecute then sends one
 * DeleteVisionTool per instance. After each send it waits for communicationService.IsRunning to
 * turn false, so the deletes go out one after another.
 */
using System;
using System.Linq;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class DeleteToolInstanceCommand : BackgroundCommandBase
    {
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workSource;
        private readonly Func<VisionToolInstance[]> toolInstancesFunction;

        public bool IsConnected { get { return communicationService.IsConnected; } }
        public VisionToolInstance[] SelectedToolInstances { get { return toolInstancesFunction(); } }

        public DeleteToolInstanceCommand(ILogService logService, IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource, Func<VisionToolInstance[]> toolInstancesFunction) : base(logService)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.toolInstancesFunction = toolInstancesFunction;
        }

        protected override bool OnCanExecute()
        {
            // Needs at least one selected instance; OnBeforeExecution repeats the empty check
            // before prompting.
            return IsConnected && !workSource.IsRunning && SelectedToolInstances.Length != 0;
        }

        protected override bool OnBeforeExecution()
        {
            var toolInstances = SelectedToolInstances;
            if (toolInstances.Length == 0)
                return false;

            // One selection gets a prompt with its name; two or more share the single all-tools
            // prompt.
            if (toolInstances.Length == 1)
            {
                var toolInstance = toolInstances.First();
                return visionPromptService.ConfirmVisionToolDelete(toolInstance.InstanceName);
            }

            return visionPromptService.ConfirmAllVisionToolDelete();
        }

        protected override void OnExecute()
        {
            // The delegate is read again here, so this is the selection at execution time.
            var toolInstances = SelectedToolInstances;
            foreach (var toolInstance in toolInstances)
            {
                communicationService.DeleteVisionTool(toolInstance.InstanceName);
                // Waits through the base Wait helper with 10000 as its limit; its return value is
                // not checked, so the loop moves on to the next instance once it returns.
                base.Wait(() => !communicationService.IsRunning, 10000);
            }
        }
    }
}

using System;
using System.Linq;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    /// <summary>
    /// Moves the selected process tool one place earlier in its process and sends the new order.
    /// </summary>
    public class UpToolProcessCommand : CommandBase
    {
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workSource;
        private readonly Func<VisionProcessItem> processFunction;
        private readonly Func<VisionProcessToolInstanceItem> toolInstanceFunction;

        public bool IsConnected { get { return communicationService.IsConnected; } }
        public bool IsProcessSelected { get { return SelectedVisionProcess != null; } }
        public bool IsProcessToolSelected { get { return SelectedVisionProcessToolInstance != null; } }
        public VisionProcessItem SelectedVisionProcess { get { return processFunction(); } }
        public VisionProcessToolInstanceItem SelectedVisionProcessToolInstance { get { return toolInstanceFunction(); } }

        public UpToolProcessCommand(IVisionEngineClientService communicationService, IWorkingSource workSource, Func<VisionProcessItem> processFunction, Func<VisionProcessToolInstanceItem> toolInstanceFunction)
        {
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.processFunction = processFunction;
            this.toolInstanceFunction = toolInstanceFunction;
        }

        protected override bool OnCanExecute()
        {
            // IsProcessToolSelected is checked before IsFirst so that a null selection
            // short-circuits. The first tool cannot move up, and nothing moves while live.
            return IsConnected && !workSource.IsRunning && IsProcessToolSelected &&
                !SelectedVisionProcessToolInstance.IsFirst && !communicationService.IsLive;
        }

        protected override void OnExecute()
        {
            var processTool = SelectedVisionProcessToolInstance;
            if (processTool != null)
            {
                var process = processTool.Process;
                // The order changes locally first. The server then receives the whole new order,
                // not just the move. For example, with tools A, B, C and C selected, it receives
                // A, C, B.
                process.MoveToolInstanceUp(processTool);

                // The names must be read after the move, so that they carry the new order.
                var toolInstanceNames = process.VisionTools.Select(vt => vt.VisionTool.InstanceName).ToArray();
                communicationService.UpdateProcess(process.ProcessName, toolInstanceNames);
            }
        }
    }
}

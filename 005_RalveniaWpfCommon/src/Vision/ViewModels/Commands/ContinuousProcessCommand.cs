/*
 * Starts continuous processing of a vision process on the engine, sending only its name. The
 * target is the selected process, or, when no process is selected, the process that owns the
 * selected process tool instance. Both selections come from delegates supplied by the owner and
 * are read fresh on each use.
 */
using System;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class ContinuousProcessCommand : CommandBase
    {
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workSource;
        private readonly Func<VisionProcessItem> processFunction;
        private readonly Func<VisionProcessToolInstanceItem> processToolFunction;

        public bool IsConnected { get { return communicationService.IsConnected; } }
        public VisionProcessItem SelectedProcess { get { return processFunction(); } }
        public VisionProcessToolInstanceItem SelectedTool { get { return processToolFunction(); } }

        public ContinuousProcessCommand(IVisionEngineClientService communicationService, IWorkingSource workSource, Func<VisionProcessItem> processFunction, Func<VisionProcessToolInstanceItem> processToolFunction)
        {
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.processFunction = processFunction;
            this.processToolFunction = processToolFunction;
        }

        protected override bool OnCanExecute()
        {
            if (!IsConnected || workSource.IsRunning)
                return false;

            // Either selection is enough; with both null there is nothing to run.
            if (SelectedProcess == null && SelectedTool == null)
                return false;

            // Disabled while the engine is in live mode; connection, running work and selection
            // are checked first.
            return !communicationService.IsLive;
        }

        protected override void OnExecute()
        {
            var process = SelectedProcess;
            if (process == null)
            {
                // Falls back to the owner of the selected step, so selecting a tool inside a
                // process is enough to run that process; if both are null nothing is sent.
                process = SelectedTool?.Process;
            }
            if(process != null)
            {
                communicationService.ContinuousProcess(process.ProcessName);
            }
        }
    }
}

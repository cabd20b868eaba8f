namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    using System;
    using Ralvenia.Common.Communication.Vision.VisionEngineComm;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Working;

    /// <summary>
    /// Represents the run process command.
    /// </summary>
    /// <seealso cref="Ralvenia.Common.Core.Util.CommandBase" />
    public class RunProcessCommand : CommandBase
    {
        /// <summary>
        /// The communication service.
        /// </summary>
        private readonly IVisionEngineClientService communicationService;

        /// <summary>
        /// The source of whether the software is busy running.
        /// </summary>
        private readonly IWorkingSource workSource;

        /// <summary>
        /// The delegate that is used to get the checked process.
        /// </summary>
        private readonly Func<VisionProcessItem> processFunction;

        /// <summary>
        /// The delegate that is used to get the checked tool instance.
        /// </summary>
        private readonly Func<VisionProcessToolInstanceItem> processToolFunction;

        /// <summary>
        /// Encapsulates whether the client is connected to the server.
        /// </summary>
        public bool IsConnected => this.communicationService.IsConnected;

        /// <summary>
        /// Gets a value indicating whether a process is selected.
        /// </summary>
        public bool IsProcessSelected => this.SelectedVisionProcess != null;

        /// <summary>
        /// Gets the selected process.
        /// </summary>
        public VisionProcessItem SelectedVisionProcess => this.processFunction();

        /// <summary>
        /// Gets the selected tool instance.
        /// </summary>
        public VisionProcessToolInstanceItem SelectedTool => this.processToolFunction();

        /// <summary>
        /// Initializes a new instance of the <see cref="RunProcessCommand"/> class.
        /// </summary>
        /// <param name="communicationService">The communication service.</param>
        /// <param name="workSource">The source of whether the software is busy running.</param>
        /// <param name="processFunction">The function that is used to get the process.</param>
        /// <param name="processToolFunction">The function that is used to get the tool.</param>
        public RunProcessCommand(IVisionEngineClientService communicationService, IWorkingSource workSource, Func<VisionProcessItem> processFunction, Func<VisionProcessToolInstanceItem> processToolFunction)
        {
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.processFunction = processFunction;
            this.processToolFunction = processToolFunction;
        }

        /// <summary>
        /// Returns a value indicating whether this command can be executed.
        /// </summary>
        protected override bool OnCanExecute()
        {
            // Enabled when either a process or a tool inside a process is selected; live video
            // also disables it.
            return this.IsConnected && ((this.SelectedVisionProcess != null) || (this.SelectedTool != null)) && (this.workSource.IsRunning == false) && (this.communicationService.IsLive == false);
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void OnExecute()
        {
            // A directly selected process takes priority over the selected tool's parent process.
            var process = this.SelectedVisionProcess;
            if (process == null)
            {
                // Falls back to the process that owns the selected tool.
                process = this.SelectedTool?.Process;
            }

            if (process != null)
            {
                // Processes are run by name, so the engine resolves which process runs.
                this.communicationService.RunVisionProcess(process.ProcessName);
            }
        }
    }
}

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    using Ralvenia.Common.Communication.Vision.VisionEngineComm;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Prompt;
    using Ralvenia.Wpf.Common.Resources.Services.Working;

    /// <summary>
    /// Represents the new process command.
    /// </summary>
    /// <seealso cref="Ralvenia.Common.Core.Util.CommandBase" />
    public class NewProcessCommand : CommandBase
    {
        /// <summary>
        /// The vision prompt service.
        /// </summary>
        private readonly IVisionPromptService visionPromptService;

        /// <summary>
        /// The communication service.
        /// </summary>
        private readonly IVisionEngineClientService communicationService;

        /// <summary>
        /// The source of whether the software is busy running.
        /// </summary>
        private readonly IWorkingSource workSource;

        /// <summary>
        /// Encapsulates whether the client is connected to the server.
        /// </summary>
        public bool IsConnected => this.communicationService.IsConnected;

        /// <summary>
        /// Initializes a new instance of the <see cref="NewProcessCommand"/> class.
        /// </summary>
        /// <param name="visionPromptService">The vision prompt service.</param>
        /// <param name="communicationService">The communication service.</param>
        /// <param name="workSource">The source of whether busy running.</param>
        public NewProcessCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workSource = workSource;
        }

        /// <summary>
        /// Returns a value indicating whether this command can be executed.
        /// </summary>
        protected override bool OnCanExecute()
        {
            // Unlike most commands here, this one is also disabled while live video runs.
            return this.IsConnected && (this.communicationService.IsLive == false) && (this.workSource.IsRunning == false);
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void OnExecute()
        {
            var name = string.Empty;
            // The engine is asked to create a process only when the dialog returns true; the name
            // is whatever the dialog put in the out argument.
            if (this.visionPromptService.ShowCreateProcessUI(out name))
            {
                this.communicationService.CreateVisionProcess(name);
            }
        }
    }
}

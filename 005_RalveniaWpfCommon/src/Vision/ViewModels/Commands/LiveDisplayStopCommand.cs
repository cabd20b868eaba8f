namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    using Ralvenia.Common.Communication.Vision.VisionEngineComm;
    using Ralvenia.Common.Core.Util;

    /// <summary>
    /// Represents the live display stop command.
    /// </summary>
    /// <seealso cref="Ralvenia.Common.Core.Util.CommandBase" />
    public class LiveDisplayStopCommand : CommandBase
    {
        /// <summary>
        /// The communication service.
        /// </summary>
        private readonly IVisionEngineClientService communicationService;

        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        public bool IsConnected => this.communicationService.IsConnected;

        /// <summary>
        /// Initializes a new instance of the <see cref="LiveDisplayStopCommand"/> class.
        /// </summary>
        /// <param name="communicationService">The communication service.</param>
        public LiveDisplayStopCommand(IVisionEngineClientService communicationService)
        {
            this.communicationService = communicationService;
        }

        /// <summary>
        /// Returns a value indicating whether this command can be executed.
        /// </summary>
        protected override bool OnCanExecute()
        {
            // Enabled only while live, which is the opposite of the start command, so at most one
            // of the two is enabled for a connected client.
            return this.IsConnected && this.communicationService.IsLive;
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void OnExecute()
        {
            this.communicationService.StopLiveVideo();
        }
    }
}

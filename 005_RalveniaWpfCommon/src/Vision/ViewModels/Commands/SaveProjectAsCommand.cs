namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    using Ralvenia.Common.Communication.Vision.VisionEngineComm;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Prompt;
    using Ralvenia.Wpf.Common.Resources.Services.Working;

    /// <summary>
    /// Represents the save project as command.
    /// </summary>
    /// <seealso cref="Ralvenia.Common.Core.Util.CommandBase" />
    public class SaveProjectAsCommand : CommandBase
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
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        public bool IsConnected => this.communicationService.IsConnected;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="SaveProjectAsCommand" /> class.
        /// </summary>
        /// <param name="visionPromptService">The vision prompt service.</param>
        /// <param name="communicationService">The communication service.</param>
        /// <param name="workSource">The source of whether the software is busy running.</param>
        public SaveProjectAsCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource)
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
            return this.IsConnected && (this.workSource.IsRunning == false);
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void OnExecute()
        {
            // Starts from an empty name rather than the active one, so the operator always types a
            // new name.
            var name = string.Empty;

            // The existing project names are passed so the dialog can check the chosen name
            // against them.
            var obtained = this.visionPromptService.ShowGetProjectNameUI(this.communicationService.AvailableProjects, ref name);

            if (obtained)
            {
                this.communicationService.SaveProjectAs(name);
            }
        }
    }
}

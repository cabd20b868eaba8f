namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    using Ralvenia.Common.Communication.Vision.VisionEngineComm;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Prompt;
    using Ralvenia.Wpf.Common.Resources.Services.Working;

    /// <summary>
    /// Represents the save project command.
    /// </summary>
    /// <seealso cref="Ralvenia.Common.Core.Util.CommandBase" />
    public class SaveProjectCommand : CommandBase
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
        /// Gets a value indicating whether a vision project is loaded.
        /// </summary>
        public bool IsProjectLoaded => !string.IsNullOrEmpty(this.communicationService.ActiveProjectName);

        /// <summary>
        /// Initializes a new instance of the <see cref="SaveProjectCommand"/> class.
        /// </summary>
        /// <param name="visionPromptService">The vision prompt service.</param>
        /// <param name="communicationService">The communication service.</param>
        /// <param name="workSource">The source of whether the software is busy running.</param>
        public SaveProjectCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource)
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
            // Enabled even with no project loaded; the project check happens on execute.
            return this.IsConnected && (this.workSource.IsRunning == false);
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void OnExecute()
        {
            // Rechecked because the connection can drop between can-execute and execute.
            if (this.IsConnected == false)
            {
                return;
            }

            // With no active project name there is nothing to save over, so the save-as path asks
            // for a name instead.
            if (this.IsProjectLoaded)
            {
                this.communicationService.SaveProject();
            }
            else
            {
                this.SaveAs();
            }
        }

        /// <summary>
        /// The helper method to perform the save as operation.
        /// </summary>
        private void SaveAs()
        {
            // Nothing has changed, so no name is asked for and nothing is saved.
            if (this.communicationService.IsActiveProjectModified == false)
            {
                return;
            }

            var name = string.Empty;

            var obtained = this.visionPromptService.ShowGetProjectNameUI(this.communicationService.AvailableProjects, ref name);

            if (obtained)
            {
                this.communicationService.SaveProjectAs(name);
            }
        }
    }
}

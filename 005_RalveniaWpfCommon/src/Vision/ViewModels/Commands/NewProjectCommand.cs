namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    using System;
    using Ralvenia.Common.Communication.Vision.VisionEngineComm;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Prompt;
    using Ralvenia.Wpf.Common.Resources.Services.Working;

    /// <summary>
    /// Represents the new project command.
    /// </summary>
    /// <seealso cref="Ralvenia.Common.Core.Util.CommandBase" />
    public class NewProjectCommand : CommandBase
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
        /// The helper method to clear UI selections.
        /// </summary>
        private readonly Action clearSelectionsHelper;

        /// <summary>
        /// Encapsulates whether the client is connected to the server.
        /// </summary>
        public bool IsConnected => this.communicationService.IsConnected;

        /// <summary>
        /// Gets a value indicating whether a vision project is loaded.
        /// </summary>
        public bool IsProjectLoaded => !string.IsNullOrEmpty(this.communicationService.ActiveProjectName);

        /// <summary>
        /// Initializes a new instance of the <see cref="NewProjectCommand" /> class.
        /// </summary>
        /// <param name="visionPromptService">The vision prompt service.</param>
        /// <param name="communicationService">The communication service.</param>
        /// <param name="workSource">The source of whether busy running.</param>
        /// <param name="clearSelectionsHelper">The helper method to clear UI selections.</param>
        public NewProjectCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource, Action clearSelectionsHelper)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.clearSelectionsHelper = clearSelectionsHelper;
        }

        /// <summary>
        /// Returns a value indicating whether this command can be executed.
        /// </summary>
        protected override bool OnCanExecute()
        {
            // Needs a non-empty active project name, so with no project loaded there is nothing to
            // clear and the command stays disabled.
            return this.IsConnected && this.IsProjectLoaded && (this.workSource.IsRunning == false);
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void OnExecute()
        {
            // Unmodified projects are cleared straight away without asking to save.
            if (this.communicationService.IsActiveProjectModified)
            {
                this.visionPromptService.AskVisionProjectSave(this.communicationService.ActiveProjectName, out bool saveFirst, out bool cancel);

                // Cancel leaves the project loaded and selections unchanged.
                if (cancel)
                {
                    return;
                }

                if (saveFirst)
                {
                    this.communicationService.SaveProject();
                }
            }

            // Selections are cleared before the engine project so the UI does not hold items of
            // the cleared project.
            this.clearSelectionsHelper();
            this.communicationService.ClearProject();
        }
    }
}

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    using System;
    using Ralvenia.Common.Communication.Vision.VisionEngineComm;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Prompt;
    using Ralvenia.Wpf.Common.Resources.Services.Working;

    /// <summary>
    /// Represents the load project command.
    /// </summary>
    /// <seealso cref="Ralvenia.Common.Core.Util.CommandBase" />
    public class LoadProjectCommand : CommandBase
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
        /// Initializes a new instance of the <see cref="LoadProjectCommand" /> class.
        /// </summary>
        /// <param name="visionPromptService">The vision prompt service.</param>
        /// <param name="communicationService">The communication service.</param>
        /// <param name="workSource">The source of whether busy running.</param>
        /// <param name="clearSelectionsHelper">The helper method to clear UI selections.</param>
        public LoadProjectCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource, Action clearSelectionsHelper)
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
            return this.IsConnected && (this.workSource.IsRunning == false);
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void OnExecute()
        {
            // Seeds the dialog with the active project name; the dialog can replace it through the
            // ref argument.
            var name = this.communicationService.ActiveProjectName;

            var loadProject = this.visionPromptService.ShowLoadProjectUI(this.communicationService.AvailableProjects, ref name);

            if (loadProject)
            {
                // The save prompt comes after the project is chosen, so cancelling the load dialog
                // never asks about unsaved changes.
                if (this.communicationService.IsActiveProjectModified)
                {
                    this.visionPromptService.AskVisionProjectSave(this.communicationService.ActiveProjectName, out bool saveFirst, out bool cancel);

                    // Cancel aborts the whole load and leaves the current project and selections
                    // untouched.
                    if (cancel)
                    {
                        return;
                    }

                    if (saveFirst)
                    {
                        this.communicationService.SaveProject();
                    }
                }

                // Selections are cleared before loading so the UI does not keep references to
                // items of the project being replaced.
                this.clearSelectionsHelper();
                this.communicationService.LoadProject(name);
            }
        }
    }
}

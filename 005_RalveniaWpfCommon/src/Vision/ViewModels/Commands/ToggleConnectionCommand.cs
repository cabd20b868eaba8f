namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    using System;
    using Ralvenia.Common.Communication.Vision.VisionEngineComm;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Prompt;
    using Ralvenia.Wpf.Common.Resources.Services.Working;

    /// <summary>
    /// Connects to the vision server at the current address, or disconnects when connected.
    /// </summary>
    /// <seealso cref="Ralvenia.Common.Core.Util.CommandBase" />
    public class ToggleConnectionCommand : CommandBase
    {
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workSource;
        private readonly Func<string> addressFunction;

        public bool IsConnected => this.communicationService.IsConnected;

        public ToggleConnectionCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource, Func<string> addressFunction)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.addressFunction = addressFunction;
        }

        /// <summary>
        /// Disconnecting is always allowed while idle; connecting needs an address.
        /// </summary>
        protected override bool OnCanExecute()
        {
            return (this.workSource.IsRunning == false) && (this.IsConnected || !string.IsNullOrEmpty(this.addressFunction()));
        }

        protected override void OnExecute()
        {
            if (this.IsConnected)
            {
                // Unsaved project changes are offered for saving first, as when loading a project.
                if (this.communicationService.IsActiveProjectModified)
                {
                    // Cancelling leaves the connection open and the project unsaved.
                    this.visionPromptService.AskVisionProjectSave(this.communicationService.ActiveProjectName, out bool saveFirst, out bool cancel);
                    if (cancel)
                    {
                        return;
                    }

                    if (saveFirst)
                    {
                        this.communicationService.SaveProject();
                        // The wait's result is not checked. Disconnect follows once the service
                        // stops running or the limit of 10000 is reached, whether or not the save
                        // finished.
                        this.Wait(() => !this.communicationService.IsRunning, 10000);
                    }
                }

                this.communicationService.Disconnect();
            }
            else
            {
                // The address is read again here. CanExecute only showed it was non-empty at that
                // earlier moment.
                this.communicationService.Connect(this.addressFunction());
            }
        }
    }
}

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    using System;
    using Ralvenia.Common.Communication.Vision.VisionEngineComm;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Prompt;
    using Ralvenia.Wpf.Common.Resources.Services.Working;

    /// <summary>
    /// Represents the pixel window color train command.
    /// </summary>
    /// <seealso cref="Ralvenia.Common.Core.Util.CommandBase" />
    public class PixelWindowColorTrainCommand : CommandBase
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
        /// The delegate function to get the selected tool instance.
        /// </summary>
        private readonly Func<VisionToolInstance> toolInstanceFunction;

        /// <summary>
        /// Gets a value indicating whether the client is connected to the server.
        /// </summary>
        public bool IsConnected => this.communicationService.IsConnected;

        /// <summary>
        /// Gets a value indicating whether a tool instance is selected.
        /// </summary>
        public bool IsToolInstanceSelected => this.SelectedToolInstance != null;

        /// <summary>
        /// Gets the selected tool instance.
        /// </summary>
        public VisionToolInstance SelectedToolInstance => this.toolInstanceFunction();

        /// <summary>
        /// Gets a value indicating whether the tool is a PixelWindowColor tool.
        /// </summary>
        public bool IsPixelWindowColorTool => this.SelectedToolInstance?.TypeName == "PixelWindowColor";

        /// <summary>
        /// Initializes a new instance of the <see cref="PixelWindowColorTrainCommand" /> class.
        /// </summary>
        /// <param name="visionPromptService">The vision prompt service.</param>
        /// <param name="communicationService">The communication service.</param>
        /// <param name="workSource">The source of whether the software is busy running.</param>
        /// <param name="toolInstanceFunction">The delegate function to get the selected tool instance.</param>
        public PixelWindowColorTrainCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource, Func<VisionToolInstance> toolInstanceFunction)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.toolInstanceFunction = toolInstanceFunction;
        }

        /// <summary>
        /// Returns a value indicating whether this command can be executed.
        /// </summary>
        protected override bool OnCanExecute()
        {
            // Restricted to tools whose type name is exactly "PixelWindowColor"; the comparison is
            // case-sensitive.
            return this.IsConnected && this.IsToolInstanceSelected && this.IsPixelWindowColorTool && (this.workSource.IsRunning == false);
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void OnExecute()
        {
            // Read once so the null check and the train call use the same instance.
            var toolInstance = this.SelectedToolInstance;

            if (toolInstance == null)
            {
                return;
            }

            // Training runs only after the operator confirms it.
            if (this.visionPromptService.ConfirmVisionPixelWindowColorTrain())
            {
                this.communicationService.TrainPixelWindowColor(toolInstance);
            }
        }
    }
}

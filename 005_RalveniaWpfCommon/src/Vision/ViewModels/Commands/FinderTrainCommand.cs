using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using System;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    /// <summary>
    /// A command to start the Finder Template training process.
    /// </summary>
    public class FinderTrainCommand : CommandBase
    {
        #region Fields

        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly Func<VisionToolInstance> toolInstanceFunction;

        #endregion

        #region Properties

        /// <summary>
        /// True if connected to a robot, false if not connected or not in online mode
        /// </summary>
        public bool IsConnected => communicationService.IsConnected;

        /// <summary>
        /// True if a tool instance has been selected, false if not
        /// </summary>
        public bool IsToolInstanceSelected => SelectedToolInstance != null;

        /// <summary>
        /// This is read through the function on every access, so each property that uses it may see
        /// a different instance; OnExecute copies it once into a local.
        /// </summary>
        public VisionToolInstance SelectedToolInstance => toolInstanceFunction();

        /// <summary>
        /// True if the selected tool instance is a Finder analysis tool
        /// </summary>
        public bool IsFinderTool => SelectedToolInstance?.TypeName == "Finder";

        #endregion

        #region Methods

        /// <summary>
        /// Initialize an instance of the <see cref="FinderTrainCommand"/> class
        /// </summary>
        /// <param name="visionPromptService">Used to show the template training UI</param>
        /// <param name="communicationService">Used to show the template training UI</param>
        /// <param name="toolInstanceFunction">Function to get latest tool instance</param>
        public FinderTrainCommand(
            IVisionPromptService visionPromptService,
            IVisionEngineClientService communicationService,
            Func<VisionToolInstance> toolInstanceFunction)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.toolInstanceFunction = toolInstanceFunction;
        }

        /// <summary>
        /// Execute the command: Train the finder tool
        /// </summary>
        protected override void OnExecute()
        {
            // The value is captured once so the checks, training and marker redraw all use the
            // same instance even if the selection changes meanwhile.
            VisionToolInstance toolInstance = SelectedToolInstance;
            if (toolInstance != null)
            {
                // CameraNumber is treated as 1-based, so camera 1 maps to index 0. A number of 0
                // or above the camera count throws here.
                RemoteCamera camera = communicationService.Cameras[toolInstance.CameraNumber - 1];
                visionPromptService.ShowTemplateTrainingUI(toolInstance, camera);
                // Overlays are cleared only after the training UI returns, and then the tool's
                // markers are redrawn, so the display shows the tool's current markers rather than
                // leftovers from training.
                camera.ClearOverlays();
                toolInstance.AddMarkersToDisplay(camera);
            }
        }

        /// <summary>
        /// Determine if license and connection requirements for this command are met
        /// </summary>
        /// <returns>True if command can execute, false if not</returns>
        protected override bool OnCanExecute()
            => IsConnected && IsToolInstanceSelected && IsFinderTool;

        #endregion
    }
}

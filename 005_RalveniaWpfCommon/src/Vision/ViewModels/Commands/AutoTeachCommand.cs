using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using System;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    /// <summary>
    /// A command to start the AutoTeach process.
    /// </summary>
    public class AutoTeachCommand : CommandBase
    {
        #region Fields

        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly Func<RemoteCamera[]> camerasFunction;

        #endregion

        #region Properties

        /// <summary>
        /// True if connected to a robot, false if not connected or not in online mode
        /// </summary>
        public bool IsConnected => communicationService.IsConnected;

        #endregion

        #region Methods

        /// <summary>
        /// Initialize an instance of the <see cref="AutoTeachCommand"/> class
        /// </summary>
        /// <param name="visionPromptService">Used to select a camera</param>
        /// <param name="communicationService">Used to get cameras and show process as non-modal</param>
        /// <param name="camerasFunction">Function to get latest cameras list</param>
        public AutoTeachCommand(
            IVisionPromptService visionPromptService,
            IVisionEngineClientService communicationService,
            Func<RemoteCamera[]> camerasFunction)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.camerasFunction = camerasFunction;
        }

        /// <summary>
        /// Execute the command: Train pallet location visually
        /// </summary>
        protected override void OnExecute()
        {
            // The same parameters object is both input and output: Success is written back to it
            // so the caller can read the result after Execute returns.
            AutoTeachCommandParameters parameters = CommandParameter as AutoTeachCommandParameters;
            if (parameters == null)
            {
                // A missing or wrong-typed parameter ends the command quietly rather than
                // throwing, and Success keeps its old value.
                return;
            }

            // Select a camera
            RemoteCamera[] cameras = camerasFunction();
            // The camera list is fetched at execute time, so cameras added or removed since
            // construction are offered. If the selection is cancelled, Success is not written.
            if (visionPromptService.ShowCameraSelectionUI(cameras, out RemoteCamera camera))
            {
                // Launch the AutoTeach process
                parameters.Success = visionPromptService.ShowVisionAutoTeachProcess(camera, parameters.PalletLocation, parameters.ProjectData);
            }
        }

        /// <summary>
        /// Determine if license and connection requirements for this command are met
        /// </summary>
        /// <returns>True if command can execute, false if not</returns>
        protected override bool OnCanExecute()
        {
            // A parameter of the wrong type disables the command, which matches the quiet return
            // in OnExecute.
            AutoTeachCommandParameters parameters = CommandParameter as AutoTeachCommandParameters;
            return IsConnected
                && parameters != null;
        }

        #endregion
    }
}

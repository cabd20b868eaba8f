namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    using System;
    using Ralvenia.Common.Communication.Vision.VisionEngineComm;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Working;

    /// <summary>
    /// Represents the live display command.
    /// </summary>
    /// <seealso cref="Ralvenia.Common.Core.Util.CommandBase" />
    public class LiveDisplayCommand : CommandBase
    {
        /// <summary>
        /// The communication service.
        /// </summary>
        private readonly IVisionEngineClientService communicationService;

        /// <summary>
        /// The source of whether the software is busy running.
        /// </summary>
        private readonly IWorkingSource workSource;

        /// <summary>
        /// The delegate that is used to get the selected camera.
        /// </summary>
        private readonly Func<RemoteCamera> cameraFunction;

        /// <summary>
        /// Encapsulates whether the client is connected to the server.
        /// </summary>
        public bool IsConnected => this.communicationService.IsConnected;

        /// <summary>
        /// Gets the selected camera.
        /// </summary>
        public RemoteCamera SelectedCamera => this.cameraFunction();
        
        /// <summary>
        /// Initializes a new instance of the <see cref="LiveDisplayCommand"/> class.
        /// </summary>
        /// <param name="communicationService">The communication service.</param>
        /// <param name="workSource">The source of whether the software is busy running.</param>
        /// <param name="cameraFunction">The function that is used to get the camera.</param>
        public LiveDisplayCommand(IVisionEngineClientService communicationService, IWorkingSource workSource, Func<RemoteCamera> cameraFunction)
        {
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.cameraFunction = cameraFunction;
        }

        /// <summary>
        /// Returns a value indicating whether this command can be executed.
        /// </summary>
        protected override bool OnCanExecute()
        {
            // Disabled while already live, so a second start cannot be issued; the stop command
            // uses the opposite condition.
            return this.IsConnected && this.workSource.IsRunning == false && (this.SelectedCamera != null) && (this.communicationService.IsLive == false);
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void OnExecute()
        {
            // The selection delegate is read once so the null check and the call use the same
            // camera even if the selection changes in between.
            var camera = this.SelectedCamera;

            if (camera != null)
            {
                this.communicationService.LiveVideo(camera.CameraNumber);
            }
        }
    }
}

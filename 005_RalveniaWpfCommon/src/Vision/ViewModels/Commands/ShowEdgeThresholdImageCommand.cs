namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    using System;
    using System.Linq;
    using Ralvenia.Common.Communication.Vision.VisionEngineComm;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Working;

    /// <summary>
    /// Represents the show edge threshold image command.
    /// </summary>
    /// <seealso cref="Ralvenia.Common.Core.Util.CommandBase" />
    public class ShowEdgeThresholdImageCommand : CommandBase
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
        /// Gets the threshold property.
        /// </summary>
        public VisionToolInstanceProperty ThresholdProperty => this.SelectedToolInstance?.Properties.FirstOrDefault(p => p.PropertyName == "edgethreshold");

        /// <summary>
        /// Initializes a new instance of the <see cref="ShowEdgeThresholdImageCommand" /> class.
        /// </summary>
        /// <param name="communicationService">The communication service.</param>
        /// <param name="workSource">The source of whether the software is busy running.</param>
        /// <param name="toolInstanceFunction">The delegate function to get the selected tool instance.</param>
        public ShowEdgeThresholdImageCommand(IVisionEngineClientService communicationService, IWorkingSource workSource, Func<VisionToolInstance> toolInstanceFunction)
        {
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.toolInstanceFunction = toolInstanceFunction;
        }

        /// <summary>
        /// Returns a value indicating whether this command can be executed.
        /// </summary>
        protected override bool OnCanExecute()
        {
            // Enabled only for tools with a property named exactly "edgethreshold".
            return this.IsConnected && this.IsToolInstanceSelected && (this.workSource.IsRunning == false) && (this.ThresholdProperty != null);
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void OnExecute()
        {
            var threshold = this.ThresholdProperty;
            var instance = this.SelectedToolInstance;

            // Both are read again because the selection can change after can-execute.
            if (threshold != null && instance != null)
            {
                // Camera numbers are 1-based; a number outside 1 to the camera count throws.
                var camera = this.communicationService.Cameras[instance.CameraNumber - 1];
                // The threshold is sent as an integer together with the instance name.
                this.communicationService.EdgeThresholdImage(camera, threshold.CurrentValueAsInt32, instance.InstanceName);
            }
        }
    }
}

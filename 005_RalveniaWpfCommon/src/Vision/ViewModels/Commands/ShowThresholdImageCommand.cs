namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    using System;
    using System.Linq;
    using Ralvenia.Common.Communication.Vision.VisionEngineComm;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Working;

    /// <summary>
    /// Shows the camera image thresholded with the selected tool's "threshold" property.
    /// </summary>
    /// <seealso cref="Ralvenia.Common.Core.Util.CommandBase" />
    public class ShowThresholdImageCommand : CommandBase
    {
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workSource;
        private readonly Func<VisionToolInstance> toolInstanceFunction;

        public bool IsConnected => this.communicationService.IsConnected;

        public bool IsToolInstanceSelected => this.SelectedToolInstance != null;

        /// <summary>
        /// The function runs on every access. Each property below therefore reflects the tool
        /// selected at that moment, not at construction.
        /// </summary>
        public VisionToolInstance SelectedToolInstance => this.toolInstanceFunction();

        /// <summary>
        /// Gets the threshold property, or null when the selected tool has none.
        /// </summary>
        public VisionToolInstanceProperty ThresholdProperty => this.SelectedToolInstance?.Properties.FirstOrDefault(p => p.PropertyName == "threshold");

        /// <summary>
        /// Gets the tool's "invert" property, or null when the tool has none.
        /// </summary>
        public VisionToolInstanceProperty InvertProperty => this.SelectedToolInstance?.Properties.FirstOrDefault(p => p.PropertyName == "invert");

        public ShowThresholdImageCommand(IVisionEngineClientService communicationService, IWorkingSource workSource, Func<VisionToolInstance> toolInstanceFunction)
        {
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.toolInstanceFunction = toolInstanceFunction;
        }

        protected override bool OnCanExecute()
        {
            // The command needs a "threshold" property. The "invert" property is optional.
            return this.IsConnected && this.IsToolInstanceSelected && (this.workSource.IsRunning == false) && (this.ThresholdProperty != null);
        }

        protected override void OnExecute()
        {
            // Both values are read once and checked again, because the selection can change
            // between CanExecute and Execute.
            var threshold = this.ThresholdProperty;
            var instance = this.SelectedToolInstance;

            if (threshold != null && instance != null)
            {
                // Camera numbers are 1-based.
                var camera = this.communicationService.Cameras[instance.CameraNumber - 1];
                // A tool without an "invert" property is treated as not inverted.
                bool invert = this.InvertProperty?.CurrentValueAsBoolean ?? false;
                this.communicationService.ThresholdImage(camera, threshold.CurrentValueAsInt32, invert, instance.InstanceName);
            }
        }
    }
}

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    using System;
    using System.Linq;
    using Ralvenia.Common.Communication.Vision.VisionEngineComm;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Prompt;
    using Ralvenia.Wpf.Common.Resources.Services.Working;

    /// <summary>
    /// Computes an automatic threshold over the whole camera image and stores it in the selected
    /// tool's "threshold" property, after the operator confirms.
    /// </summary>
    /// <seealso cref="Ralvenia.Common.Core.Util.CommandBase" />
    public class ThresholdToolInstanceCommand : CommandBase
    {
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workSource;
        private readonly Func<VisionToolInstance> toolInstanceFunction;

        public bool IsConnected => this.communicationService.IsConnected;

        public VisionToolInstance SelectedToolInstance => this.toolInstanceFunction();

        /// <summary>
        /// The property is looked up again on each access, from whatever tool is selected at that
        /// moment.
        /// </summary>
        public VisionToolInstanceProperty ThresholdProperty => this.SelectedToolInstance?.Properties.FirstOrDefault(p => p.PropertyName == "threshold");

        public ThresholdToolInstanceCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource, Func<VisionToolInstance> toolInstanceFunction)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.toolInstanceFunction = toolInstanceFunction;
        }

        protected override bool OnCanExecute()
        {
            return this.IsConnected && (this.SelectedToolInstance != null) && (this.workSource.IsRunning == false) && (this.ThresholdProperty != null);
        }

        protected override void OnExecute()
        {
            var instance = this.SelectedToolInstance;
            var threshold = this.ThresholdProperty;
            // The selection can change between CanExecute and Execute, so both values are checked
            // again here.
            if (instance == null || threshold == null)
            {
                return;
            }

            if (this.visionPromptService.ConfirmVisionThresholdOnImage())
            {
                // The region is the whole frame: centred, unrotated, full height and width.
                var camera = this.communicationService.Cameras[instance.CameraNumber - 1];
                // The arguments are centre x, centre y, angle, then height before width. For a 640
                // by 480 frame this passes 320, 240, 0, 480, 640.
                this.communicationService.RunAutoThreshold(camera, camera.FrameWidth / 2.0, camera.FrameHeight / 2.0, 0.0,
                    camera.FrameHeight, camera.FrameWidth,
                    value =>
                    {
                        // The callback writes into the property captured at execution and sends it
                        // for that instance. A later change of selection does not redirect the
                        // result.
                        threshold.CurrentValueAsInt32 = value;
                        this.communicationService.UpdateProperty(instance, threshold);
                    });
            }
        }
    }
}

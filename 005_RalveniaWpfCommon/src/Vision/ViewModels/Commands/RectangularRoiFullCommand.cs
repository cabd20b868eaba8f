namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    using System;
    using Ralvenia.Common.Communication.Vision.VisionEngineComm;
    using Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Working;

    /// <summary>
    /// Represents the rectangular roi command.
    /// </summary>
    /// <seealso cref="Ralvenia.Common.Core.Util.CommandBase" />
    public class RectangularRoiFullCommand : CommandBase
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
        /// Initializes a new instance of the <see cref="RectangularRoiFullCommand" /> class.
        /// </summary>
        /// <param name="communicationService">The communication service.</param>
        /// <param name="workSource">The source of whether the software is busy running.</param>
        /// <param name="toolInstanceFunction">The delegate function to get the selected tool instance.</param>
        public RectangularRoiFullCommand(IVisionEngineClientService communicationService, IWorkingSource workSource, Func<VisionToolInstance> toolInstanceFunction)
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
            // Checked first so the property lookup below is skipped while busy.
            if (this.workSource.IsRunning)
            {
                return false;
            }

            var toolInstance = this.SelectedToolInstance;
            if (toolInstance == null || (this.IsConnected == false))
            {
                return false;
            }

            // Disabled when the tool lacks the rectangular ROI properties.
            if (RectangularRoiMarker.GetRectangularRoiProperties(toolInstance, out VisionToolInstanceProperty x, out VisionToolInstanceProperty y, out VisionToolInstanceProperty rotationAngle, out VisionToolInstanceProperty width, out VisionToolInstanceProperty height, out VisionToolInstanceProperty shape) == false)
            {
                return false;
            }

            // A non-empty shape value disables the command, so only tools with no shape value or
            // an empty one get a full-frame ROI.
            if ((shape != null) && (string.IsNullOrEmpty(shape.CurrentValueAsString) == false))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void OnExecute()
        {
            var toolInstance = this.SelectedToolInstance;
            if (toolInstance == null)
            {
                return;
            }

            if (RectangularRoiMarker.GetRectangularRoiProperties(toolInstance, out VisionToolInstanceProperty x, out VisionToolInstanceProperty y, out VisionToolInstanceProperty rotationAngle, out VisionToolInstanceProperty width, out VisionToolInstanceProperty height, out VisionToolInstanceProperty shape) == false)
            {
                return;
            }

            if ((shape != null) && (string.IsNullOrEmpty(shape.CurrentValueAsString) == false))
            {
                return;
            }

            // Repeats the can-execute checks because the selection may have changed since the
            // button was enabled.
            this.GetCameraRegion(toolInstance, out double cameraX, out double cameraY, out double cameraWidth, out double cameraHeight);
            x.CurrentValueAsSingle = (float)cameraX;
            y.CurrentValueAsSingle = (float)cameraY;
            // Rotation is optional; when present it is reset to 0 so the ROI is axis-aligned with
            // the frame.
            if (rotationAngle != null)
            {
                rotationAngle.CurrentValueAsSingle = 0;
            }
            width.CurrentValueAsSingle = (float)cameraWidth;
            height.CurrentValueAsSingle = (float)cameraHeight;
        }

        private void GetCameraRegion(VisionToolInstance visionToolInstance, out double x, out double y, out double width, out double height)
        {
            // Camera numbers are 1-based here, so camera 1 maps to index 0; a number of 0 or above
            // the array length throws.
            var camera = this.communicationService.Cameras[visionToolInstance.CameraNumber - 1];

            // Integer halves when the frame sizes are integers, e.g. a 1280 x 1024 frame gives a
            // centre of 640, 512.
            var centerX = camera.FrameWidth / 2;
            var centerY = camera.FrameHeight / 2;

            camera.ConvertToMM(centerX, centerY, out x, out y);
            camera.ConvertToMM(0, 0, out double startX, out double startY);

            // Width is twice the centre-to-origin distance less 1; e.g. a centre 32 mm from the
            // origin in X gives 2 * 32 - 1 = 63.
            width = 2 * Math.Abs(startX - x) - 1;
            height = 2 * Math.Abs(startY - y) - 1;
        }
    }
}

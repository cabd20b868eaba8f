namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    using System;
    using System.Linq;
    using Ralvenia.Common.Communication.Vision.VisionEngineComm;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Prompt;
    using Ralvenia.Wpf.Common.Resources.Services.Working;

    /// <summary>
    /// Represents the show camera change command.
    /// </summary>
    /// <seealso cref="Ralvenia.Common.Core.Util.CommandBase" />
    public class ShowCameraChangeCommand : CommandBase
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
        /// Gets the camera number property that can be changed.
        /// </summary>
        public VisionToolInstanceProperty CameraProperty => this.SelectedToolInstance?.Properties.FirstOrDefault(p => p.PropertyName == "cameranumber");

        /// <summary>
        /// Initializes a new instance of the <see cref="ShowCameraChangeCommand" /> class.
        /// </summary>
        /// <param name="visionPromptService">The vision prompt service.</param>
        /// <param name="communicationService">The communication service.</param>
        /// <param name="workSource">The source of whether the software is busy running.</param>
        /// <param name="toolInstanceFunction">The delegate function to get the selected tool instance.</param>
        public ShowCameraChangeCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource, Func<VisionToolInstance> toolInstanceFunction)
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
            // Counts distinct camera numbers used by all tool instances, not only the selected
            // one, despite the variable name.
            var camerasCount = this.communicationService.VisionToolInstances.Select(vt => vt.CameraNumber).Distinct().ToArray();
            // Enabled when there is more than one camera or the tools already use more than one
            // camera number; the property is matched by the exact name "cameranumber".
            return this.IsConnected && this.IsToolInstanceSelected && (this.CameraProperty != null) && (this.workSource.IsRunning == false) && ((this.communicationService.Cameras.Length > 1) || (camerasCount.Length > 1));
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void OnExecute()
        {
            var visionToolInstance = this.SelectedToolInstance;

            if (visionToolInstance == null)
            {
                return;
            }

            // The dialog reports both whether to change and the chosen camera; the camera value is
            // used only when change is true.
            this.visionPromptService.ShowSelectCameraDisplay(visionToolInstance, out bool change, out int camera);

            if (change)
            {
                this.communicationService.ChangeCameraNumber(visionToolInstance, camera);
            }
        }
    }
}

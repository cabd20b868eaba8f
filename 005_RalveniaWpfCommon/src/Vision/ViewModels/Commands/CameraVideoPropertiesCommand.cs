/*
 * Opens the camera video change display for the camera returned by the owner's delegate. It is
 * enabled only while connected and idle, with a camera selected, and when the engine lists at
 * least one tool instance of type Acquire or LightControl.
 */
using System;
using System.Linq;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class CameraVideoPropertiesCommand : CommandBase
    {
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workSource;
        private readonly Func<RemoteCamera> cameraInstanceFunction;

        public bool IsConnected { get { return communicationService.IsConnected; } }

        public CameraVideoPropertiesCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource, Func<RemoteCamera> cameraInstanceFunction)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.cameraInstanceFunction = cameraInstanceFunction;
        }

        protected override bool OnCanExecute()
        {
            if (!IsConnected || workSource.IsRunning)
                return false;

            if (cameraInstanceFunction() == null)
                return false;

            // Checks every tool instance the engine reports, not only those tied to the selected
            // camera; an empty list leaves the command disabled.
            return communicationService.VisionToolInstances.Any(vt => vt.TypeName == "Acquire" || vt.TypeName == "LightControl");
        }

        protected override void OnExecute()
        {
            // The delegate is called again here rather than reusing the enable test's result, so a
            // null camera is checked once more before the display opens.
            var camera = cameraInstanceFunction();
            if(camera != null)
            {
                visionPromptService.ShowCameraVideoChangeDisplay(camera);
            }
        }
    }
}

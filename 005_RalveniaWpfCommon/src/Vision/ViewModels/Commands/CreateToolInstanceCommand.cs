/*
 * Creates a new vision tool instance of a given tool type on the selected camera. Unlike the other
 * commands here it takes the tool type from the command parameter, so it overrides Execute
 * directly. Execute checks the parameter and camera, then routes any exception from the prompt or
 * the engine call to OnErrorDetected.
 */
using System;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class CreateToolInstanceCommand : CommandBase
    {
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workSource;
        /// <summary>
        /// Returns the currently selected camera, or null when none is selected.
        /// </summary>
        private readonly Func<RemoteCamera> cameraFunction;

        public bool IsConnected { get { return communicationService.IsConnected; } }
        public RemoteCamera SelectedCamera { get { return cameraFunction(); } }

        public CreateToolInstanceCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource, Func<RemoteCamera> cameraFunction)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.cameraFunction = cameraFunction;
        }

        protected override bool OnCanExecute()
        {
            // The parameter is not looked at here; Execute returns without effect when it is not a
            // VisionToolType.
            return IsConnected && !workSource.IsRunning && SelectedCamera != null;
        }

        public override void Execute(object parameter)
        {
            // The as cast yields null for a missing or wrongly typed parameter, which ends the
            // call before any prompt.
            var toolType = parameter as VisionToolType;
            if (toolType == null)
                return;
            var selectedCamera = SelectedCamera;
            // Camera is read once and checked again, since the selection may have changed since
            // the enable test.
            if (selectedCamera == null)
                return;

            try
            {
                OnExecute(toolType, selectedCamera);
            }
            catch(Exception ex)
            {
                OnErrorDetected(ex);
            }
        }

        /// <summary>
        /// Private overload, separate from the base's parameterless OnExecute; it sends
        /// CreateVisionTool with the type name, the camera number and the entered instance name,
        /// but only when the prompt returns true.
        /// </summary>
        private void OnExecute(VisionToolType visionToolType, RemoteCamera camera)
        {
            string inputValue;
            if (visionPromptService.ShowCreateVisionToolUI(visionToolType, true, out inputValue))
            {
                communicationService.CreateVisionTool(visionToolType.TypeName, camera.CameraNumber, inputValue);
            }
        }
    }
}

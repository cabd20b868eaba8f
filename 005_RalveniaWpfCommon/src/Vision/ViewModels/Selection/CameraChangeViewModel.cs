using System;
using System.Linq;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Selection
{
    /// <summary>
    /// Picks the camera a vision tool works on; the tool's current camera is selected at the
    /// start and accepting is possible only for another camera.
    /// </summary>
    public class CameraChangeViewModel : ViewModelBase
    {
        private RemoteCamera selectedCamera;

        public VisionToolInstance VisionTool { get; private set; }

        public RemoteCamera[] Cameras { get; private set; }

        public RemoteCamera SelectedCamera
        {
            get => selectedCamera;
            set
            {
                if (UpdateValue(value, ref selectedCamera))
                    AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>Called with true on accept and false on cancel.</summary>
        public Action<bool> Close { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        public CameraChangeViewModel(ILanguageService languageService, ILogService logService,
            IVisionEngineClientService communicationService, VisionToolInstance visionTool)
            : base(languageService, logService)
        {
            VisionTool = visionTool;
            Cameras = communicationService.Cameras ?? new RemoteCamera[0];
            AcceptCommand = new DelegateCommand(() => Close?.Invoke(true),
                () => SelectedCamera != null && SelectedCamera.CameraNumber != VisionTool.CameraNumber);
            CancelCommand = new DelegateCommand(() => Close?.Invoke(false));
            selectedCamera = Cameras.FirstOrDefault(c => c.CameraNumber == visionTool.CameraNumber);
        }
    }
}

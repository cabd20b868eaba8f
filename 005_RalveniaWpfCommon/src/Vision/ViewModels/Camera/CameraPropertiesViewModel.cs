using System;
using System.Linq;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Camera
{
    /// <summary>
    /// Edits the alias, number and resolution of the cameras a scan found. The edits go into the
    /// given camera objects; the caller sends them to the server after an accept.
    /// </summary>
    public class CameraPropertiesViewModel : ViewModelBase
    {
        private ScanCamera selectedCamera;

        public ScanCamera[] Cameras { get; private set; }

        public ScanCamera SelectedCamera
        {
            get => selectedCamera;
            set => UpdateValue(value, ref selectedCamera);
        }

        /// <summary>Called with true on accept and false on cancel.</summary>
        public Action<bool> SelectionMode { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        public CameraPropertiesViewModel(ILanguageService languageService, ILogService logService, ScanCamera[] cameras)
            : base(languageService, logService)
        {
            Cameras = cameras ?? new ScanCamera[0];
            selectedCamera = Cameras.FirstOrDefault();
            AcceptCommand = new DelegateCommand(() => SelectionMode?.Invoke(true));
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false));
        }
    }
}

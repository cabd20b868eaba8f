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
    /// Picks one of the given cameras; the first camera is selected at the start.
    /// </summary>
    public class SelectCameraViewModel : ViewModelBase
    {
        private RemoteCamera selectedCamera;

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
        public Action<bool> SelectionMode { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        public SelectCameraViewModel(ILanguageService languageService, ILogService logService, RemoteCamera[] cameras)
            : base(languageService, logService)
        {
            // A null camera array is treated as empty.
            Cameras = cameras ?? new RemoteCamera[0];
            // With no SelectionMode set, accept and cancel do nothing.
            AcceptCommand = new DelegateCommand(() => SelectionMode?.Invoke(true), () => SelectedCamera != null);
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false));
            // With no cameras nothing is selected and Accept stays disabled until a camera is
            // picked.
            selectedCamera = Cameras.FirstOrDefault();
        }
    }
}

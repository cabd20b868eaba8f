using System;
using System.Linq;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Acquire
{
    /// <summary>
    /// Shared part of the video and light dialogs: shows the ranged, writable properties of the
    /// given tools as sliders and runs live video on their camera while the dialog is open. Each
    /// change is sent to the server at once.
    /// </summary>
    public abstract class VideoToolPropertiesViewModel : ViewModelBase
    {
        private readonly IVisionEngineClientService communicationService;
        private readonly VisionToolInstance[] tools;
        private readonly int cameraNumber;

        public ExtendedObservableCollection<VideoProperty> VideoProperties { get; private set; }

        /// <summary>Called to close the window.</summary>
        public Action Close { get; set; }

        public DelegateCommand CloseCommand { get; private set; }

        protected VideoToolPropertiesViewModel(ILanguageService languageService, ILogService logService,
            IVisionEngineClientService communicationService, int cameraNumber, VisionToolInstance[] tools)
            : base(languageService, logService)
        {
            this.communicationService = communicationService;
            this.cameraNumber = cameraNumber;
            this.tools = tools;
            VideoProperties = new ExtendedObservableCollection<VideoProperty>(tools.SelectMany(t => t.Properties)
                .Where(p => p.IsRangeDefined && !p.IsReadOnly)
                .Select(p => new VideoProperty(languageService, logService, p, OnPropertyUpdated)));
            CloseCommand = new DelegateCommand(() => Close?.Invoke());

            communicationService.LiveVideo(cameraNumber);
        }

        private void OnPropertyUpdated(VideoProperty videoProperty)
        {
            var tool = tools.First(t => t.Properties.Contains(videoProperty.Property));
            // Auto mode is sent as the literal "Auto" in place of a number.
            videoProperty.Property.CurrentValueAsString = videoProperty.IsAutoSet
                ? VideoProperty.AutoValue
                : StringUtils.ToString(videoProperty.CurrentValue);
            communicationService.UpdateProperty(tool, videoProperty.Property);
        }

        protected override void Dispose(bool disposing)
        {
            if (communicationService.IsLive)
                communicationService.StopLiveVideo();
            base.Dispose(disposing);
        }
    }
}

using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Acquire
{
    /// <summary>
    /// Video settings of one Acquire tool, adjusted against live video of its camera.
    /// </summary>
    public class AcquireVideoViewModel : VideoToolPropertiesViewModel
    {
        public VisionToolInstance VisionToolInstance { get; private set; }

        /// <summary>
        /// The base gets this tool's camera number and a list holding only this tool. The view
        /// model therefore adjusts only that tool's camera.
        /// </summary>
        public AcquireVideoViewModel(ILanguageService languageService, ILogService logService,
            IVisionEngineClientService communicationService, VisionToolInstance visionToolInstance)
            : base(languageService, logService, communicationService, visionToolInstance.CameraNumber, new[] { visionToolInstance })
        {
            VisionToolInstance = visionToolInstance;
        }
    }
}

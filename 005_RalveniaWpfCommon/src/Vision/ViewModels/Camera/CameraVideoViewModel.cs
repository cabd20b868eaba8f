using System.Linq;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Vision.ViewModels.Acquire;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Camera
{
    /// <summary>
    /// Video and light settings of a camera: the settings of every Acquire and LightControl tool
    /// on that camera, adjusted against its live video.
    /// </summary>
    public class CameraVideoViewModel : VideoToolPropertiesViewModel
    {
        public RemoteCamera Camera { get; private set; }

        public CameraVideoViewModel(ILanguageService languageService, ILogService logService,
            IVisionEngineClientService communicationService, RemoteCamera camera)
            : base(languageService, logService, communicationService, camera.CameraNumber,
                communicationService.VisionToolInstances
                    .Where(t => t.CameraNumber == camera.CameraNumber && (t.TypeName == "Acquire" || t.TypeName == "LightControl"))
                    .ToArray())
        {
            Camera = camera;
        }
    }
}

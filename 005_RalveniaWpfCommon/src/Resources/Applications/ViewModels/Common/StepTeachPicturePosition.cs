/*
 * Teaches the position from which a picture is taken. It stores that position in
 * VisionProperties.PicturePosition through the base step's delegates and uses its own view
 * template. On top of the base behaviour it shows live video. Selection fetches the camera from
 * the supplied function and starts the vision engine's live stream for that camera number. Leaving
 * the step stops the stream and clears Camera.
 */
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Communication.Vision;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using System;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common
{
    internal class StepTeachPicturePosition : StepStaticPositionTeach
    {
        private readonly IVisionEngineClientService visionEngineClientService;
        /// <summary>
        /// Invoked on each selection, so the camera can differ between visits.
        /// </summary>
        private readonly Func<RemoteCamera> cameraFunction;
        private RemoteCamera camera;

        public RemoteCamera Camera
        {
            get => camera;
            // The private setter means only selection and deselection change the bound camera.
            private set => UpdateValue(value, ref camera);
        }

        public StepTeachPicturePosition(ILanguageService languageService, ILogService logService,
            INotificationService notificationService, IVisionEngineClientService visionEngineClientService,
            IRobotProcessDriver robotProcessDriver, VisionProperties properties,
            Func<RemoteCamera> cameraFunction, bool isPick) :
            base(languageService, logService, notificationService, robotProcessDriver,
                () => properties.PicturePosition, t => { properties.PicturePosition = t; },
                "StepPictureStaticPositionTeachTemplate")
        {
            this.visionEngineClientService = visionEngineClientService;
            this.cameraFunction = cameraFunction;

            if (isPick)
            {
                Title = Translate("CALVOBEX_Step_TeachPicturePosition_Pick_Title");
                TableOfContentsTitle = Translate("CALVOBEX_Step_TeachPicturePosition_Pick_TableOfContents_Title");
                Instructions = Translate("CALVOBEX_Step_TeachPicturePosition_Pick_Instructions");
                Details = Translate("CALVOBEX_Step_TeachPicturePosition_Pick_Details");
            }
            else
            {
                Title = Translate("CALVOBEX_Step_TeachPicturePosition_Place_Title");
                TableOfContentsTitle = Translate("CALVOBEX_Step_TeachPicturePosition_Place_TableOfContents_Title");
                Instructions = Translate("CALVOBEX_Step_TeachPicturePosition_Place_Instructions");
                Details = Translate("CALVOBEX_Step_TeachPicturePosition_Place_Details");
            }
        }

        protected override void OnSelected()
        {
            // The function must return a non-null camera, because its CameraNumber is read right
            // after.
            Camera = cameraFunction();
            visionEngineClientService.LiveVideo(camera.CameraNumber);
            base.OnSelected();
        }

        protected override void OnUnselected()
        {
            // Stops the stream first, then clears Camera so the view drops its reference.
            visionEngineClientService.StopLiveVideo();
            Camera = null;
            base.OnUnselected();
        }
    }
}

/*
 * Provides a classifier training wizard step where the user marks the region of interest on the
 * camera image. On selection it subscribes to the engine client's image and result events, creates
 * the rectangle marker once from the model's stored region, shows the image with the marker
 * overlay and takes a picture if the camera has no image yet. Edits to the marker are copied back
 * to the model's RoiX, RoiY, RoiWidth and RoiHeight through the marker's PropertyChanged event.
 * Image and result events only queue work through BeginInvoke. An image refresh adds the marker
 * again, while results first remove this step's overlays and then add it back. Leaving the step
 * removes the overlays and unsubscribes.
 */
using Ralvenia.Common.Communication.Processes.Vision.Classification;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;
using System.ComponentModel;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Classifier.Steps
{
    /// <summary>
    /// Takes a picture and has the opportunity to select ROI
    /// </summary>
    internal class StepSelectRegionOfInterest : StepBase
    {
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IVisionEngineClientService communicationService;
        private readonly ClassifierTrainProcess classifierTrainProcess;
        /// <summary>
        /// Created on the first selection and kept afterwards, so later selections reuse the same
        /// marker and its single PropertyChanged subscription.
        /// </summary>
        private RectangularRegionMarker rectangularRegionMarker;

        public StepSelectRegionOfInterest(ILanguageService languageService, ILogService logService, IVisionEngineClientService communicationService, ClassifierTrainProcess classifierTrainProcess) :
            base (languageService, logService, "StepSelectRegionOfInterestTemplate")
        {
            this.languageService = languageService;
            this.logService = logService;
            this.communicationService = communicationService;
            this.classifierTrainProcess = classifierTrainProcess;

            IsPreviousAvailable = true;
            IsNextAvailable = true;
            Title = Translate("PV_Step_StepSelectRegionOfInterest_Title");
            TableOfContentsTitle = Translate("PV_Step_StepSelectRegionOfInterest_TableOfContents_Title");
            Instructions = Translate("PV_Step_StepSelectRegionOfInterest_Instructions");
            Details = Translate("PV_Step_StepSelectRegionOfInterest_Details");
        }

        protected override void OnSelected()
        {
            communicationService.ImageUpdated += CommunicationService_ImageUpdated;
            communicationService.ResultsDetected += CommunicationService_ResultsDetected;
            CheckROIHandle();
            UpdateImageInUI();
            CheckPicture();
            base.OnSelected();
        }

        protected override void OnUnselected()
        {
            // Overlays are removed by the nameof(StepSelectRegionOfInterest) string, the same
            // string the marker receives as its last constructor argument, so overlays added under
            // other names stay on the camera.
            classifierTrainProcess.Settings.Camera.RemoveOverlays(nameof(StepSelectRegionOfInterest));
            communicationService.ImageUpdated -= CommunicationService_ImageUpdated;
            communicationService.ResultsDetected -= CommunicationService_ResultsDetected;
            base.OnUnselected();
        }

        private void CheckPicture()
        {
            // An image array of length 0 means no picture yet; an existing image is kept rather
            // than retaken.
            if (classifierTrainProcess.Settings.Camera.CameraImage.Length == 0)
            {
                classifierTrainProcess.TakePictureCommand.Execute();
            }
        }

        private void CheckROIHandle()
        {
            if (rectangularRegionMarker != null)
            {
                return;
            }
            ClassifierModelInformation classifierModel = classifierTrainProcess.Settings.ModelInformation;
            // The marker starts at the model's saved region, so a region chosen earlier reappears
            // when the step is shown.
            rectangularRegionMarker = new RectangularRegionMarker(languageService, logService, classifierModel.RoiX, classifierModel.RoiY,
                classifierModel.RoiWidth, classifierModel.RoiHeight, 0, 0, 0, false, nameof(StepSelectRegionOfInterest));
            rectangularRegionMarker.PropertyChanged += RectangularRegionMarker_PropertyChanged;
        }

        private void RectangularRegionMarker_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ClassifierModelInformation classifierModel = classifierTrainProcess.Settings.ModelInformation;
            // Each property change copies all four values, whatever property changed; Origin
            // supplies both X and Y.
            classifierModel.RoiX = rectangularRegionMarker.Origin.X;
            classifierModel.RoiY = rectangularRegionMarker.Origin.Y;
            classifierModel.RoiWidth = rectangularRegionMarker.Width;
            classifierModel.RoiHeight = rectangularRegionMarker.Height;
        }

        protected override void Dispose(bool disposing)
        {
            // Removing a handler that is not attached does nothing for .NET events, so this is
            // harmless after OnUnselected and still detaches a step that is disposed while
            // selected.
            communicationService.ImageUpdated -= CommunicationService_ImageUpdated;
            communicationService.ResultsDetected -= CommunicationService_ResultsDetected;
            base.Dispose(disposing);
        }

        private void UpdateImageInUI()
        {
            // update the image that is viewable in the UI
            RemoteCamera camera = classifierTrainProcess.Settings.Camera;
            // NotifyImageUpdated refreshes the view first, then the marker is added; unlike
            // UpdateOverlay, this path adds the marker without first removing this step's
            // overlays.
            camera.NotifyImageUpdated();
            // update the overlays
            camera.AddOverlayMarker(RemoteCameraMarkerMode.Permanent, rectangularRegionMarker);
        }

        private void UpdateOverlay()
        {
            RemoteCamera camera = classifierTrainProcess.Settings.Camera;
            // remove all overlays
            camera.RemoveOverlays(nameof(StepSelectRegionOfInterest));
            // add the region of interest marker again
            camera.AddOverlayMarker(RemoteCameraMarkerMode.Permanent, rectangularRegionMarker);
        }

        private void CommunicationService_ImageUpdated(object sender, ImageUpdatedArguments args)
        {
            // Both event handlers ignore their arguments and only queue the UI work with
            // BeginInvoke.
            BeginInvoke(() => UpdateImageInUI());
        }

        private void CommunicationService_ResultsDetected(object sender, ResultsDetectedArguments e)
        {
            BeginInvoke(() => UpdateOverlay());
        }
    }
}

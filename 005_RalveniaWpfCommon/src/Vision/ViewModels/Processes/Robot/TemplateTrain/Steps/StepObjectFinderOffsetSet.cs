/*
 * Lets the user place the template offset by moving an axis marker on the camera image, and writes
 * the result into the template information. The marker is created once, on first selection, at the
 * pose origin * Offset. Each time the step is selected, the marker is drawn as an overlay tagged
 * with this step's name, and those overlays are removed when the step is left. Each marker change
 * recomputes Offset as (-origin) * marker pose. Next and Previous follow the running state of
 * UpdateOffsetCommand and the OffsetSet flag.
 */
using System.ComponentModel;
using Ralvenia.Common.Communication.Processes.Vision.ObjectFinding;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.TemplateTrain.Steps
{
	internal class StepObjectFinderOffsetSet : StepBase
	{
		public StepObjectFinderOffsetSet(ILanguageService languageService, ILogService logService, ObjectFinderTrainProcess trainProcess)
			: base(languageService, logService, nameof(StepObjectFinderOffsetSet) + "Template")
		{
			this.languageService = languageService;
			this.logService = logService;
			IsPreviousAvailable = true;
			this.trainProcess = trainProcess;

			Title = Translate("PV_Step_StepObjectFinderOffsetSet_Title");
			TableOfContentsTitle = Translate("PV_Step_StepObjectFinderOffsetSet_TableOfContents_Title");
			Instructions = Translate("PV_Step_StepObjectFinderOffsetSet_Instructions");
			Details = Translate("PV_Step_StepObjectFinderOffsetSet_Details");

			// Both the process and its UpdateOffsetCommand feed this handler, which reacts only to
			// IsComplete and IsRunning.
			this.trainProcess.PropertyChanged += TrainProcess_PropertyChanged;
			this.trainProcess.UpdateOffsetCommand.PropertyChanged += TrainProcess_PropertyChanged;
		}

		protected override void Dispose(bool disposing)
		{
			trainProcess.PropertyChanged -= TrainProcess_PropertyChanged;
			base.Dispose(disposing);
		}

		protected override void OnSelected()
		{
			CheckAxisMarker();
			UpdateOverlay();
			base.OnSelected();
		}

		protected override void OnUnselected()
		{
			trainProcess.Settings.Camera.RemoveOverlays(nameof(StepObjectFinderOffsetSet));
			base.OnUnselected();
		}

		/// <summary>
		/// Returns at once if the marker already exists, so later selections keep the user's
		/// placement. Otherwise it places the marker at the X, Y and Roll of origin * Offset.
		/// </summary>
		private void CheckAxisMarker()
		{
			if (axisMarker != null)
			{
				return;
			}

			GplTransform origin = trainProcess.Settings.TemplateInformation.TemplateOrigin;
			GplTransform offset = trainProcess.Settings.TemplateInformation.Offset;
			GplTransform view = origin * offset;

			axisMarker = new AxisReferenceMarker(languageService, logService, nameof(StepObjectFinderOffsetSet), view.X, view.Y, view.Roll, 200.0, DisplayColor.Green);
			axisMarker.PropertyChanged += AxisMarker_PropertyChanged;
		}

		/// <summary>
		/// Removing the overlays tagged with this step first keeps a reselection from drawing the
		/// marker twice.
		/// </summary>
		private void UpdateOverlay()
		{
			RemoteCamera camera = trainProcess.Settings.Camera;
			camera.RemoveOverlays(nameof(StepObjectFinderOffsetSet));
			camera.AddOverlayMarker(RemoteCameraMarkerMode.OBJECTFINDER, axisMarker);
		}

		/// <summary>
		/// Next needs an idle command and OffsetSet true, while Previous needs an idle command and
		/// OffsetSet false. Once the offset is set, Next is enabled and Previous is disabled. While
		/// the command runs, both are disabled.
		/// </summary>
		private void UpdateStates()
		{
			IsNextAvailable = !trainProcess.UpdateOffsetCommand.IsRunning && trainProcess.Settings.OffsetSet;
			IsPreviousAvailable = !trainProcess.UpdateOffsetCommand.IsRunning && !trainProcess.Settings.OffsetSet;
		}

		private void TrainProcess_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(trainProcess.IsComplete) || e.PropertyName == nameof(trainProcess.IsRunning))
			{
				BeginInvoke(() =>
				{
					UpdateStates();
				});
			}
		}

		/// <summary>
		/// The marker pose uses the marker's origin X, Y and its angle, with the other three
		/// components zero. The new Offset is stored on TemplateInformation, which the wizard's
		/// saved settings hold.
		/// </summary>
		private void AxisMarker_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			ObjectFinderTemplateInformation information = trainProcess.Settings.TemplateInformation;
			GplTransform origin = trainProcess.Settings.TemplateInformation.TemplateOrigin;
			GplTransform view = new GplTransform(axisMarker.Origin.X, axisMarker.Origin.Y, 0.0, 0.0, 0.0, axisMarker.Angle);
			information.Offset = (-origin) * view;
		}

		private readonly ILanguageService languageService;
		private readonly ILogService logService;
		private readonly ObjectFinderTrainProcess trainProcess;
		private AxisReferenceMarker axisMarker;
	}
}
